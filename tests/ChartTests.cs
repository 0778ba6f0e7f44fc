/*
 * These tests drive a DataChart inside FormMain through its zoom button, keys, context menu,
 * scroll bar and mouse handlers, then read the chart's plot fields and chart objects. The
 * constructor builds the same scene for every test. It shows the window, selects the chart's tab,
 * adds two 1001-point series over 0 to 10 s (a ramp y = x and a sine) and sets the X maximum to
 * 10. Dispose releases the window. The last test switches to the FenvaRix tab and checks pixels of
 * the curve it paints.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DataChartControl;
using MAF_FusionIII;
using Xunit;

namespace MafFusion.Tests
{
    /// <summary>DataChart and FenvaRix as the program's window hosts them.</summary>
    public class ChartTests : IDisposable
    {
        /// <summary>
        /// xUnit constructs a new instance for each test, so every test gets its own main window
        /// and charts.
        /// </summary>
        readonly FormMain main = Gui.NewMain();
        readonly DataChart chart;
        readonly ChartObject first, second;

        public ChartTests()
        {
            main.Show();
            chart = main.DataChart;
            // The chart's parent is cast to TabPage; selecting that page puts the chart on screen
            // before the series are added.
            main.Tabs.SelectedTab = (TabPage)chart.Parent;
            // Samples every 0.01 s over 10 s: a ramp and a wave.
            first = AddChart("Ramp", i => i * 0.01f);
            second = AddChart("Wave", i => (float)Math.Sin(i * 0.01));
            chart.SetMaxAxisX(10f);
            // Lets queued window messages run before a test reads any plot field.
            Application.DoEvents();
        }

        /// <summary>
        /// Adds the points (i * 0.01, y(i)) for i from 0 to 1000 inclusive, so 1001 samples end
        /// exactly at 10 s. For example, the ramp at i = 250 gives (2.5, 2.5). The ChartObject is
        /// returned so tests can read its cursor value and selection.
        /// </summary>
        ChartObject AddChart(string name, Func<int, float> y)
        {
            ChartObject added = chart.AddChart(name);
            DataSeries series = new DataSeries();
            for (int i = 0; i <= 1000; i++) series.PointList.Add(new PointF(i * 0.01f, y(i)));
            added.ChartData.DataSeriesList.Add(series);
            return added;
        }

        public void Dispose()
        {
            main.Dispose();
        }

        /// <summary>
        /// Reads a float field of the chart by name, such as plotMinX, so the visible X range is
        /// checked directly rather than through pixels.
        /// </summary>
        float Plot(string name)
        {
            return Gui.Field<float>(chart, name);
        }

        [Fact]
        public void ZoomNarrowsAroundTheCursorAndWidensAgain()
        {
            // One zoom-in is expected to shrink the span to 75 %, e.g. 10 s to 7.5 s. The O key
            // then widens it by 1.25 but not past the starting span: min(10, 9.375) = 9.375.
            float range = Plot("plotMaxX") - Plot("plotMinX");
            Gui.Field<Button>(chart, "buttonZoomIn").PerformClick();
            float zoomed = Plot("plotMaxX") - Plot("plotMinX");
            Assert.Equal(range * 0.75f, zoomed, 2);
            Assert.InRange(chart.CursorPosition, Plot("plotMinX"), Plot("plotMaxX"));
            // One O key press zooms out once.
            Gui.Key(chart, Keys.O);
            Assert.Equal(Math.Min(range, zoomed * 1.25f), Plot("plotMaxX") - Plot("plotMinX"), 2);
        }

        [Fact]
        public void OneArrowKeyMovesTheCursorOneStepAndTheValueFollows()
        {
            // Six zoom-ins leave 0.75^6 ≈ 0.178 of the span, about 1.78 s.
            for (int i = 0; i < 6; i++) Gui.Field<Button>(chart, "buttonZoomIn").PerformClick();
            float before = chart.CursorPosition;
            Gui.Key(chart, Keys.Right);
            float step = chart.CursorPosition - before;
            Assert.True(step > 0);
            Gui.Key(chart, Keys.Right);
            // A second press must move the cursor by the same step as the first, to 3 decimals.
            Assert.Equal(before + 2 * step, chart.CursorPosition, 3);
            // The cursor values are read after a repaint. The ramp's value equals the cursor time,
            // and the wave's value is sin(time), both to 1 decimal.
            chart.Refresh();
            Assert.Equal(chart.CursorPosition, first.CursorDataValue, 1);
            Assert.Equal(Math.Sin(chart.CursorPosition), second.CursorDataValue, 1);
        }

        [Fact]
        public void StartAndEndMarkersGiveTheMinimumAndMaximumOfTheRun()
        {
            // Selecting the ramp makes the minimum and maximum refer to its values. The expected
            // maximum, 3.99, is the ramp one sample (0.01 s) before the 4 s end marker.
            first.Selected = true;
            foreach (string time in new[] { "2", "4" })
            {
                // The dialog's answer is registered before the menu click opens FormTimeEntry. The
                // first pass sets the start time to 2 and the second sets the end time to 4.
                Gui.WhenShown<FormTimeEntry>(f =>
                {
                    Gui.Find<TextBox>(f, "textBoxTime").Text = time;
                    f.AcceptButton.PerformClick();
                });
                Gui.Field<ToolStripMenuItem>(chart, time == "2" ? "contextMenuStripItemSetStartTime" : "contextMenuStripItemSetEndTime").PerformClick();
            }
            chart.Refresh();
            Assert.Equal(2f, Plot("minimumValue"), 2);
            Assert.Equal(3.99f, Plot("maximumValue"), 2);

            // An end before the start is refused and clears the end marker.
            Gui.WhenShown<FormTimeEntry>(f =>
            {
                Gui.Find<TextBox>(f, "textBoxTime").Text = "1";
                f.AcceptButton.PerformClick();
            });
            // The refusal shows a message box, which is answered OK ahead of the click that raises
            // it.
            Gui.AnswerMessageBox("OK");
            Gui.Field<ToolStripMenuItem>(chart, "contextMenuStripItemSetEndTime").PerformClick();
            Assert.False(Gui.Field<bool>(chart, "showEndTime"));
        }

        [Fact]
        public void TheChartConfigurationRoundTripsAndOptionsCancelKeepsTheLine()
        {
            // Colour and thickness are set before GetChartConfig so the saved configs carry them.
            // Thickness is then changed to 1 so that SetChartConfig has to restore 3.
            first.ChartData.DataSeriesList[0].LineStyle.LineColor = Color.Red;
            first.ChartData.DataSeriesList[0].LineStyle.Thickness = 3f;
            List<ChartConfig> saved = chart.GetChartConfig().ToList();
            Assert.Equal(new[] { "Ramp", "Wave" }, saved.Select(c => c.ChartName));

            first.ChartData.DataSeriesList[0].LineStyle.Thickness = 1f;
            chart.SetChartConfig(saved);
            Assert.Equal(3f, first.ChartData.DataSeriesList[0].LineStyle.Thickness);

            // The options dialog for the ramp sets thickness 7 and is cancelled. The line must
            // keep thickness 3 and its red colour.
            Gui.WhenShown<FormChartOptions>(f =>
            {
                Gui.Find<NumericUpDown>(f, "numericThickness").Value = 7;
                f.CancelButton.PerformClick();
            });
            Gui.Call(chart, "ChartOptions", first);
            Assert.Equal(3f, first.ChartData.DataSeriesList[0].LineStyle.Thickness);
            Assert.Equal(Color.Red, first.ChartData.DataSeriesList[0].LineStyle.LineColor);
        }

        [Fact]
        public void TheScrollBarMovesTheZoomedWindow()
        {
            // After one zoom the window is 7.5 s wide. The scroll bar's minimum must show from 0 s
            // and its maximum must end at 10 s.
            Gui.Field<Button>(chart, "buttonZoomIn").PerformClick();
            HScrollBar bar = Gui.Field<HScrollBar>(chart, "hScrollBar");
            bar.Value = bar.Minimum;
            chart.Refresh();
            Assert.Equal(0f, Plot("plotMinX"), 2);
            bar.Value = bar.Maximum;
            chart.Refresh();
            Assert.Equal(10f, Plot("plotMaxX"), 2);
        }

        [Fact]
        public void ATitleClickDisablesAndEnablesItsChartAndTheBorderResizesTheTitleArea()
        {
            // A paint first sets the title hit rectangles whose centres are clicked. The first
            // click on Wave's title disables it and the second enables it again. That chart ends
            // selected and Ramp does not.
            chart.Refresh();
            Gui.Click(chart, Gui.Centre(second.RectTitleHitTest));
            Assert.False(second.ChartEnabled);
            Gui.Click(chart, Gui.Centre(second.RectTitleHitTest));
            Assert.True(second.ChartEnabled);
            Assert.True(second.Selected);
            Assert.False(first.Selected);

            // Dragging the ramp's height border 20 pixels down through the mouse handlers must
            // grow the title area by exactly 20.
            int height = chart.HeightTitleArea;
            Point border = Gui.Centre(first.RectChartHeightTest);
            Gui.Call(chart, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, border.X, border.Y, 0));
            Gui.Call(chart, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, border.X, border.Y + 20, 0));
            Gui.Call(chart, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, border.X, border.Y + 20, 0));
            Assert.Equal(height + 20, chart.HeightTitleArea);

            // A chart added with no series yet paints, listed and then selected.
            ChartObject empty = chart.AddChart("Empty");
            // The empty chart is painted once so its title rectangle exists before the two clicks,
            // which disable and then enable it.
            Gui.Draw(chart).Dispose();
            Gui.Click(chart, Gui.Centre(empty.RectTitleHitTest));
            Gui.Click(chart, Gui.Centre(empty.RectTitleHitTest));
            Assert.True(empty.Selected);
            Gui.Draw(chart).Dispose();
            // Drawn to its end: the cursor is placed last.
            Assert.NotEqual(Rectangle.Empty, empty.RectCursorHitTest);
            // Each paint releases the last paint's bitmap.
            Bitmap last = Gui.Field<Bitmap>(chart, "bmpChart");
            Gui.Draw(chart).Dispose();
            // After the next paint the earlier bitmap is disposed, so reading its Width throws
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => last.Width);
        }

        [Fact]
        public void FenvaRixDrawsASeriesInsideItsAxesWithTheYDecimals()
        {
            // Axes run from 0 to 10 in X (ticks every 2) and 0 to 5 in Y (ticks every 1). The
            // series is one red, 3-pixel line from (0,0) to (10,5).
            FenvaRix.FenvaRix curve = main.Curve;
            main.Tabs.SelectedTab = (TabPage)curve.Parent;
            curve.AxisMinX = 0; curve.AxisMaxX = 10; curve.AxisTickX = 2;
            curve.AxisMinY = 0; curve.AxisMaxY = 5; curve.AxisTickY = 1;
            DataSeries series = new DataSeries();
            series.LineStyle.LineColor = Color.Red;
            series.LineStyle.Thickness = 3;
            series.PointList.AddRange(new[] { new PointF(0, 0), new PointF(10, 5) });
            curve.Chart.ChartData.DataSeriesList.Add(series);
            Application.DoEvents();

            // The Y labels are the dark pixels left of the plot: more digits, more ink.
            Func<Bitmap, int> labelInk = b =>
            {
                int ink = 0;
                // Counts pixels darker than brightness 0.3 in every row of the columns left of
                // GridLeftMargin.
                for (int x = 0; x < curve.GridLeftMargin; x++)
                    for (int y = 0; y < b.Height; y++)
                        if (b.GetPixel(x, y).GetBrightness() < 0.3f) ink++;
                return ink;
            };
            // With 0 decimals the six Y labels read 0 to 5. With 3 decimals each gains ".000", so
            // over 20 more dark pixels are expected.
            curve.DecimalPlaceAxisY = 0;
            int plainInk;
            using (Bitmap plain = Gui.Draw(curve)) plainInk = labelInk(plain);
            curve.DecimalPlaceAxisY = 3;
            using (Bitmap bitmap = Gui.Draw(curve))
            {
                Assert.True(labelInk(bitmap) > plainInk + 20, labelInk(bitmap) + " vs " + plainInk);
                // A pixel counts as red when R > 200 and both G and B < 60. The diagonal line must
                // give more than 100 such pixels.
                int red = 0;
                for (int x = 0; x < bitmap.Width; x++)
                    for (int y = 0; y < bitmap.Height; y++)
                    {
                        Color c = bitmap.GetPixel(x, y);
                        if (c.R > 200 && c.G < 60 && c.B < 60) red++;
                    }
                Assert.True(red > 100, red.ToString());
            }

            // The last tick of 0 to 1 in tenths is drawn below the axis's right end.
            curve.AxisMaxX = 1; curve.AxisTickX = 0.1f;
            using (Bitmap bitmap = Gui.Draw(curve))
            {
                // The pixel three below the graph area's bottom-right corner must be dark, meaning
                // a tick is drawn at x = 1.
                Rectangle area = Gui.Field<Rectangle>(curve, "rectGraphArea");
                Assert.True(bitmap.GetPixel(area.Right, area.Bottom + 3).GetBrightness() < 0.3f);

                // Far from zero, where adding a tick no longer changes a float, the axis still ends.
                curve.AxisMaxX = 600000.5f; curve.AxisMinX = 600000; curve.AxisTickX = 0.01f;
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    // DrawChart runs on a separate task. If it never returns, the test fails after
                    // 5 s instead of hanging.
                    Assert.True(System.Threading.Tasks.Task.Run(() => Gui.Call(curve, "DrawChart", g)).Wait(5000));
                }
            }
        }
    }
}
