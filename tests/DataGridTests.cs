/*
 * Drives the setup grid of a freshly built main window as a user would, through the Gui helpers
 * that call the grid's non-public mouse and key handlers and read its private fields by name.
 * Renaming fields such as panelGridCells, columnHeaderCells, chart3d or the toolbar buttons
 * therefore breaks these tests. xUnit builds a new instance for each test, so every test gets its
 * own shown window and disposes it afterwards. Cells are addressed as Point(column, row) and as
 * Cell(column, row), with the row growing downward.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using JalbevelSurfaceChartControl;
using MAF_FusionIII;
using ValroVio;
using Xunit;

namespace MafFusion.Tests
{
    /// <summary>The setup table, JalbevelDataGrid, as the program's window hosts it.</summary>
    public class DataGridTests : IDisposable
    {
        /// <summary>
        /// Gui.NewMain gives the window a documents folder under a new temporary path, so each
        /// instance starts from the grid's defaults rather than from another test's saved state.
        /// </summary>
        readonly FormMain main = Gui.NewMain();
        readonly JalbevelDataGrid grid;

        public DataGridTests()
        {
            // The window is shown and messages pumped before any test runs so that the grid is
            // laid out and its cells have hit areas to click.
            main.Show();
            grid = main.SetupGrid;
            Application.DoEvents();
        }

        public void Dispose()
        {
            main.Dispose();
        }

        /// <summary>
        /// Columns are indexed first and rows second, the same order as the X and Y of the Point
        /// passed to SetCellValue; for example, Cell(2, 3) is the cell that SetCellValue(new
        /// Point(2, 3), ...) sets.
        /// </summary>
        NumericCell Cell(int column, int row)
        {
            return grid.GridColumns[column].NumericCellList[row];
        }

        void ClickCell(int column, int row, MouseButtons button = MouseButtons.Left, int clicks = 1)
        {
            // The click goes to the cells sub-panel rather than to the grid, at the centre of the
            // cell's hit area, which is given in that panel's coordinates.
            Gui.Click(Gui.Field<GridSubPanel>(grid, "panelGridCells"), Gui.Centre(Cell(column, row).MouseHitArea), button, clicks);
        }

        [Fact]
        public void CellsAreSetByCodeAndByTypingAndRaiseTheirEvent()
        {
            List<decimal> changes = new List<decimal>();
            // The handler records each value the grid reports, so the list shows how many times
            // the event fired as well as the values.
            grid.OnGridCellSetValue += (s, e) => changes.Add(e.DataCell.CellValue);
            grid.SetCellValue(new Point(2, 3), 5m);
            // Setting the same value a second time must not raise the event again: the expected
            // list is { 5, 4 }, holding one 5 from these two calls and one 4 from the typed edit.
            grid.SetCellValue(new Point(2, 3), 5m);
            Assert.Equal(5m, grid.GetCellValue(new Point(2, 3)));

            // A double click opens the cell for editing, the typed characters build the text, and
            // Return commits it as a single event.
            ClickCell(1, 1, clicks: 2);
            Gui.Type(grid, "4");
            Gui.Key(grid, Keys.Return);
            Assert.Equal(4m, grid.GetCellValue(new Point(1, 1)));
            Assert.Equal(new[] { 5m, 4m }, changes);

            // The typed point is the decimal mark where the culture's is a comma.
            Gui.InCulture("de-DE", () =>
            {
                // Under de-DE the culture's decimal mark is a comma, yet "3.0" must still be read
                // as 3, not rejected or read as 30.
                ClickCell(1, 1, clicks: 2);
                Gui.Type(grid, "3.0");
                Gui.Key(grid, Keys.Return);
            });
            Assert.Equal(3m, grid.GetCellValue(new Point(1, 1)));
        }

        [Fact]
        public void AHeaderEditRaisesItsEventAndHeadersOutOfOrderAreFlagged()
        {
            List<decimal> columns = new List<decimal>();
            // A header edit raises its own column-header event with the new value, not the cell
            // event.
            grid.OnGridColumnHeaderCellSetValue += (s, e) => columns.Add(e.ColumnHeaderValue);
            List<NumericCell> headers = Gui.Field<List<NumericCell>>(grid, "columnHeaderCells");
            Gui.Click(Gui.Field<GridSubPanel>(grid, "panelGridColumnHeader"), Gui.Centre(headers[1].MouseHitArea), clicks: 2);
            Gui.Type(grid, "15000");
            Gui.Key(grid, Keys.Return);
            Assert.Equal(new[] { 15000m }, columns);
            Assert.Equal(15000m, grid.GetColumnHeaderCellValue(1));
            // Headers start at their indices, so after 15000 is written into header 1 it is larger
            // than header 2's value. Either cell of that pair may carry the sort error, so the
            // assertion accepts both.
            Assert.True(headers[1].CellSortError || headers[2].CellSortError);
        }

        [Fact]
        public void CopyPasteThenOneUndoPerKeyPress()
        {
            // Cell (0, 0) is copied once and pasted twice, into (4, 4) and then into (5, 5).
            grid.SetCellValue(new Point(0, 0), 3m);
            ClickCell(0, 0);
            Gui.Key(grid, Keys.Control | Keys.C);
            ClickCell(4, 4);
            Gui.Key(grid, Keys.Control | Keys.V);
            Assert.Equal(3m, grid.GetCellValue(new Point(4, 4)));
            ClickCell(5, 5);
            Gui.Key(grid, Keys.Control | Keys.V);
            Assert.Equal(3m, grid.GetCellValue(new Point(5, 5)));

            // One Ctrl+Z takes back the last paste only.
            Gui.Key(grid, Keys.Control | Keys.Z);
            // Each paste is its own undo step: the undo returns (5, 5) to its starting 0 while (4,
            // 4) keeps the earlier paste's 3.
            Assert.Equal(0m, grid.GetCellValue(new Point(5, 5)));
            Assert.Equal(3m, grid.GetCellValue(new Point(4, 4)));
        }

        [Fact]
        public void OneArrowKeyMovesTheSelectionOneCell()
        {
            ClickCell(2, 2);
            Gui.Key(grid, Keys.Down);
            // Down moves the selection from row 2 to row 3, and Tab then moves it from column 2 to
            // column 3 in the same row.
            Assert.Same(Cell(2, 3), grid.SelectedCell);
            Gui.Key(grid, Keys.Tab);
            Assert.Same(Cell(3, 3), grid.SelectedCell);
        }

        [Fact]
        public void ColumnsAreInsertedAndDeleted()
        {
            int columns = grid.Columns;
            grid.SetCellValue(new Point(3, 0), 8m);
            // Inserting two columns at index 1 pushes the value at column 3 along to column 5, and
            // deleting those two restores both the count and its position.
            grid.ColumnInsert(1, 2);
            Assert.Equal(columns + 2, grid.Columns);
            Assert.Equal(8m, grid.GetCellValue(new Point(5, 0)));
            grid.ColumnDelete(1, 2);
            Assert.Equal(columns, grid.Columns);
            Assert.Equal(8m, grid.GetCellValue(new Point(3, 0)));
        }

        [Fact]
        public void The3dButtonShowsTheTableAsASurface()
        {
            grid.SetCellValue(new Point(1, 2), 9m);
            JalbevelSurfaceChart chart = Gui.Field<JalbevelSurfaceChart>(grid, "chart3d");
            // The button toggles the surface chart: the first click shows it, and the second click
            // hides it again.
            Gui.Field<ToolStripButton>(grid, "buttonShowChart3d").PerformClick();
            Application.DoEvents();
            Assert.True(chart.Visible);
            // The chart's data points carry the cell values as Z, so the 9 written into cell (1,
            // 2) must appear among them.
            Assert.Contains(chart.C3DataSeries.PointArray.Cast<Point3>(), p => p.Z == 9f);

            using (Bitmap bitmap = Gui.Draw(chart))
            {
                // The pixel at (1, 1) is taken as the background, and every second pixel in both
                // directions is sampled. More than 100 differing samples shows that a surface was
                // actually drawn, not just an empty control.
                Color background = bitmap.GetPixel(1, 1);
                int drawn = 0;
                for (int x = 0; x < bitmap.Width; x += 2)
                    for (int y = 0; y < bitmap.Height; y += 2)
                        if (bitmap.GetPixel(x, y) != background) drawn++;
                Assert.True(drawn > 100, drawn.ToString());
            }
            Gui.Field<ToolStripButton>(grid, "buttonShowChart3d").PerformClick();
            Assert.False(chart.Visible);
        }

        [Fact]
        public void TheInformationButtonOpensTheManualAndItsPagesTurn()
        {
            Gui.Field<ToolStripButton>(grid, "buttonInformation").PerformClick();
            // Single() requires the button to have opened exactly one help window.
            FormHelp help = Application.OpenForms.OfType<FormHelp>().Single();
            Application.DoEvents();
            Control viewer = Gui.Find<Control>(help, "pdfDocumentViewer1");
            // Each page is rendered and encoded as a Base64 PNG so that two renderings can be
            // compared as plain strings.
            Func<string> page = () =>
            {
                using (Bitmap bitmap = Gui.Draw(viewer))
                {
                    using (MemoryStream stream = new MemoryStream())
                    {
                        bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                        return Convert.ToBase64String(stream.ToArray());
                    }
                }
            };
            ToolStrip bar = Gui.Find<ToolStrip>(help, "toolStrip1");
            Action down = () => bar.Items["toolStripButtonDownPage"].PerformClick();
            Action up = () => bar.Items["toolStripButtonUpPage"].PerformClick();
            string first = page();
            down();
            string second = page();
            Assert.NotEqual(first, second);
            up();
            Assert.Equal(first, page());
            // A second Up on the first page must leave that page in place rather than move or
            // blank it.
            up();
            Assert.Equal(first, page());
            bar.Items["toolStripButtonClose"].PerformClick();
            // Closing may either dispose the help window or only hide it, and both outcomes are
            // accepted.
            Assert.True(help.IsDisposed || !help.Visible);
        }

        [Fact]
        public void TheConfigurationIsSavedAndLoaded()
        {
            // A fresh temporary folder keeps the saved configuration apart from other runs. It is
            // deleted at the end, but only if every assertion before it passes.
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            grid.CellSize = new Size(70, 30);
            grid.ScaledBackColor = true;
            grid.SaveGridConfiguration(folder, "grid");
            grid.CellSize = new Size(50, 20);
            grid.ScaledBackColor = false;
            // The values are changed between saving and loading so that the load is shown to
            // restore the saved ones, 70 by 30 and scaled colours on.
            grid.LoadGridConfiguration(folder, "grid");
            Assert.Equal(new Size(70, 30), grid.CellSize);
            Assert.True(grid.ScaledBackColor);
            Directory.Delete(folder, true);
        }

        [Fact]
        public void MathsActOnTheSelectionMadeWithShiftArrows()
        {
            ClickCell(1, 1);
            // Shift+Right and then Shift+Down grow the selection from (1, 1) into the 2 by 2 block
            // (1, 1), (2, 1), (1, 2), (2, 2).
            Gui.Key(grid, Keys.Shift | Keys.Right);
            Gui.Key(grid, Keys.Shift | Keys.Down);
            Assert.Equal(4, grid.SelectedCells.Count);
            Gui.Field<NumericUpDown>(grid, "numericUpDownGridMath").Value = 3;
            Gui.Field<Button>(grid, "buttonAdd").PerformClick();
            // Starting from 0, Add with 3 gives 3 and Ctrl+U raises that to 4. Subtract with 3
            // then leaves 1, and Equal sets each selected cell to 3, while (3, 3), outside the
            // block, stays 0.
            Gui.Key(grid, Keys.Control | Keys.U);
            Assert.Equal(4m, grid.GetCellValue(new Point(2, 2)));
            Gui.Field<Button>(grid, "buttonSubtract").PerformClick();
            Assert.Equal(1m, grid.GetCellValue(new Point(1, 2)));
            Gui.Field<Button>(grid, "buttonEqual").PerformClick();
            Assert.Equal(3m, grid.GetCellValue(new Point(1, 1)));
            Assert.Equal(0m, grid.GetCellValue(new Point(3, 3)));
        }

        [Fact]
        public void AColumnHeaderSelectsItsColumnAndTheCornerTheWholeGrid()
        {
            List<NumericCell> headers = Gui.Field<List<NumericCell>>(grid, "columnHeaderCells");
            // A click on column header 2 selects every row of that column only.
            Gui.Click(Gui.Field<GridSubPanel>(grid, "panelGridColumnHeader"), Gui.Centre(headers[2].MouseHitArea));
            Assert.Equal(grid.Rows, grid.SelectedCells.Count);
            Assert.True(grid.SelectedCells.All(c => c.Column == 2));
            GridSubPanel corner = Gui.Field<GridSubPanel>(grid, "panelGridHeader");
            // The corner panel above the row headers selects every cell, Rows times Columns.
            Gui.Click(corner, new Point(corner.Width / 2, corner.Height / 2));
            Assert.Equal(grid.Rows * grid.Columns, grid.SelectedCells.Count);
        }

        [Fact]
        public void CtrlArrowsResizeTheCellsOneStepAPress()
        {
            Size size = grid.CellSize;
            ClickCell(0, 0);
            // Each Ctrl+arrow press changes the cell size by one pixel: Right widens it and Down
            // makes it taller.
            Gui.Key(grid, Keys.Control | Keys.Right);
            Gui.Key(grid, Keys.Control | Keys.Down);
            Assert.Equal(new Size(size.Width + 1, size.Height + 1), grid.CellSize);
        }
    }
}
