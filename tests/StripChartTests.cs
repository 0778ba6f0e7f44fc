/*
 * Tests the StripChart control through its public calls, its events and its rendered bitmaps, and,
 * for the cursor, through private fields and mouse handlers reached by Gui reflection helpers.
 * Each test hosts the chart inside a Gui.Host scope and feeds samples with AddPointSeries1 and
 * AddPointSeries2. It then reads the ScrollValueChanged or CursorPositionChanged events, or scans
 * the pixels of a Gui.Draw bitmap. The pixel checks rely on two colour classes: strong red for the
 * series-1 line, and mid grey with equal channels for the dashed grid and tick lines.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Xunit;

namespace MafFusion.Tests
{
    public class StripChartTests
    {
        [Fact]
        public void TheWindowFollowsTheNewestSampleAndResetClearsThem()
        {
            StripChart.StripChart chart = new StripChart.StripChart { NumberOfElements = 10 };
            List<int> scrolls = new List<int>();
            chart.ScrollValueChanged += (s, e) => scrolls.Add(e.ScrollValue);
            using (Gui.Host(chart))
            {
                // Each step of the loop adds one sample to both series, and any addition may raise
                // ScrollValueChanged; only the last value raised is checked.
                for (int i = 0; i < 15; i++)
                {
                    chart.AddPointSeries1(0, i);
                    chart.AddPointSeries2(0, 2 * i);
                }
                // 15 samples in a window of 11: the newest window starts at 4.
                Assert.Equal(4, scrolls[scrolls.Count - 1]);

                // After Reset no samples remain, so scrolling to 2 must raise no event.
                chart.Reset();
                scrolls.Clear();
                chart.ScrollStripChart(2);
                Assert.Empty(scrolls);

                // A second series shorter than the first's scrolled start still paints.
                chart.EnableSeries2 = true;
                for (int i = 0; i < 15; i++) chart.AddPointSeries1(0, i);
                chart.AddPointSeries2(0, 1);
                // Painting is the check here: the bitmap is disposed at once, and the test passes
                // if drawing 15 samples in series 1 with one in series 2 throws nothing.
                Gui.Draw(chart).Dispose();
            }
        }

        static bool IsRed(Color c)
        {
            return c.R > 200 && c.G < 90 && c.B < 90;
        }

        static bool IsGrey(Color c)
        {
            // Equal channels between 90 and 170 exclude pure white, pure black and the red line,
            // leaving only mid-grey pixels.
            return c.R == c.G && c.G == c.B && c.R > 90 && c.R < 170;
        }

        [Fact]
        public void ASampleIsDrawnAtItsValueBetweenTheAxisLimits()
        {
            StripChart.StripChart chart = new StripChart.StripChart
            {
                AxisMinimumY = 40, AxisMaximumY = 60, TickCountAxisY = 2, NumberOfElements = 10, EnableSeries2 = false
            };
            using (Gui.Host(chart))
            {
                for (int i = 0; i < 5; i++) chart.AddPointSeries1(0, 50);
                using (Bitmap bitmap = Gui.Draw(chart))
                {
                    // The dashed grey tick lines stand at 50 and 60 (right, where nothing is plotted);
                    // the red line must lie on the one at 50.
                    int x = bitmap.Width / 8, right = bitmap.Width * 3 / 4;
                    List<int> grey = new List<int>(), red = new List<int>();
                    // The bottom 40 rows are skipped so that axis labels drawn there are not
                    // counted.
                    for (int y = 0; y < bitmap.Height - 40; y++)
                    {
                        if (Enumerable.Range(right, 100).Count(i => IsGrey(bitmap.GetPixel(i, y))) > 20) grey.Add(y);
                        if (IsRed(bitmap.GetPixel(x, y))) red.Add(y);
                    }
                    Assert.NotEmpty(red);
                    // Larger y lies lower on screen, so grey.Max() is the lower tick line, the one
                    // at 50 when the ticks stand at 50 and 60. The red rows must average within
                    // two pixels of it.
                    Assert.InRange(red.Average(), grey.Max() - 2, grey.Max() + 2);
                }
            }
        }

        [Fact]
        public void ScrolledBackNothingIsDrawnRightOfTheGrid()
        {
            StripChart.StripChart chart = new StripChart.StripChart { NumberOfElements = 10, EnableSeries2 = false };
            using (Gui.Host(chart))
            {
                // With 30 samples and the scroll set to 0, the oldest window is shown while newer
                // samples exist beyond its right edge.
                for (int i = 0; i < 30; i++) chart.AddPointSeries1(0, 50);
                chart.ScrollStripChart(0);
                using (Bitmap bitmap = Gui.Draw(chart))
                {
                    int gridEnd = 0, redEnd = 0;
                    for (int x = 0; x < bitmap.Width; x++)
                    {
                        // A column counts as grid when more than 40 of its upper pixels are grey,
                        // and gridEnd ends as the rightmost such column.
                        if (Enumerable.Range(0, bitmap.Height - 40).Count(j => IsGrey(bitmap.GetPixel(x, j))) > 40) gridEnd = x;
                        for (int j = 0; j < bitmap.Height; j++) if (IsRed(bitmap.GetPixel(x, j))) redEnd = x;
                    }
                    Assert.True(redEnd > 0);
                    // The red line may reach at most two pixels past the grid's right edge.
                    Assert.InRange(redEnd, 0, gridEnd + 2);
                }
            }
        }

        [Fact]
        public void TheCursorIsDraggedAndReportsItsPosition()
        {
            StripChart.StripChart chart = new StripChart.StripChart { NumberOfElements = 10, EnableCursor = true };
            List<int> positions = new List<int>();
            chart.CursorPositionChanged += (s, e) => positions.Add(e.CursorPosition);
            using (Gui.Host(chart))
            {
                // Refresh paints first, so the private rectangles are read after a paint.
                chart.Refresh();
                RectangleF grid = Gui.Field<RectangleF>(chart, "rectangleGrid");
                // The press point is one pixel right of and ten pixels below the hit rectangle's
                // top-left corner, so it falls inside that rectangle.
                Point cursor = Point.Round(Gui.Field<RectangleF>(chart, "rectangleCursorHit").Location + new SizeF(1, 10));
                // The handlers are called directly with synthetic mouse arguments, bypassing
                // Windows message routing.
                Gui.Call(chart, "OnMouseDown", new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.Left, 1, cursor.X, cursor.Y, 0));
                // The drag ends just past 80% of the grid's width, which with NumberOfElements =
                // 10 the test expects to report as position 8.
                int x = (int)(grid.X + grid.Width * 0.8f) + 1;
                Gui.Call(chart, "OnMouseMove", new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.Left, 0, x, cursor.Y, 0));
                Gui.Call(chart, "OnMouseUp", new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.Left, 1, x, cursor.Y, 0));
                Assert.Equal(8, positions.Last());
            }
        }
    }
}
