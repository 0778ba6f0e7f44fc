/*
 * Pins down one grid rule per test, on both grids of a fresh main window: the setup grid
 * (JalbevelDataGrid) and the table grid (JalbevelGrid), each hosted on a tab page. Tests on the
 * table grid first select its tab page, found as its parent, before clicking or painting it, so
 * that it is shown and laid out. Colour checks use Inside, which reads a pixel 3 pixels in from a
 * cell's top-left corner, so the cell's fill is read rather than its border. Private panels and
 * fields are reached by name through the Gui helpers.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CalleLin;
using JalbevelSurfaceChartControl;
using MAF_FusionIII;
using ValroVio;
using Xunit;

namespace MafFusion.Tests
{
    /// <summary>The grids' rules that gave wrong results: one test each.</summary>
    public class GridRuleTests : IDisposable
    {
        /// <summary>
        /// Each test gets its own window, because xUnit makes a new instance for every test.
        /// </summary>
        readonly FormMain main = Gui.NewMain();

        public GridRuleTests()
        {
            main.Show();
            Application.DoEvents();
        }

        public void Dispose()
        {
            main.Dispose();
        }

        /// <summary>
        /// The 3-pixel offset steps past the cell's border into its fill; cells narrower than that
        /// would make this read a neighbour instead.
        /// </summary>
        static Color Inside(Bitmap bitmap, Rectangle cell)
        {
            return bitmap.GetPixel(cell.X + 3, cell.Y + 3);
        }

        // ValroVio

        [Fact]
        public void NewHeadersKeepTheirValuesAndAscend()
        {
            JalbevelDataGrid grid = main.SetupGrid;
            // A new grid numbers its column and row headers 0, 1, 2 and so on, matching their
            // indices.
            for (int i = 0; i < grid.Columns; i++) Assert.Equal(i, grid.GetColumnHeaderCellValue(i));
            for (int i = 0; i < grid.Rows; i++) Assert.Equal(i, grid.GetRowHeaderCellValue(i));
            grid.Refresh();
            // Because the default headers ascend, repainting must leave no column header flagged
            // as out of order.
            Assert.DoesNotContain(Gui.Field<List<NumericCell>>(grid, "columnHeaderCells"), c => c.CellSortError);
        }

        [Fact]
        public void ScaledColoursFollowTheGridsLimitsInOldAndNewCells()
        {
            JalbevelDataGrid grid = main.SetupGrid;
            grid.ScaledBackColor = true;
            // With scaled colours, a cell's fill depends on its value within the limits, so two
            // cells holding 50 under the same maximum of 100 must be filled alike.
            grid.CellMaximumValue = 100;
            // The column inserted at 1 is a new cell, while column 0 is an original one; equal
            // fills show that the new cell took the grid's maximum too.
            grid.ColumnInsert(1, 1);
            grid.SetCellValue(new Point(0, 0), 50m);
            grid.SetCellValue(new Point(1, 0), 50m);
            GridSubPanel cells = Gui.Field<GridSubPanel>(grid, "panelGridCells");
            cells.Refresh();
            using (Bitmap bitmap = Gui.Draw(cells))
            {
                Assert.Equal(Inside(bitmap, grid.GridColumns[1].NumericCellList[0].MouseHitArea),
                    Inside(bitmap, grid.GridColumns[0].NumericCellList[0].MouseHitArea));
            }
            // Cells made as the grid grows take its limits too.
            grid.Columns = 12;
            grid.Rows = 12;
            Assert.Equal(100m, grid.GridColumns[11].NumericCellList[0].ScaledMaximum);
            Assert.Equal(100m, grid.GridColumns[0].NumericCellList[11].ScaledMaximum);
        }

        [Fact]
        public void ARightClickKeepsTheKeyboardSelectionPoint()
        {
            JalbevelDataGrid grid = main.SetupGrid;
            GridSubPanel cells = Gui.Field<GridSubPanel>(grid, "panelGridCells");
            Gui.Click(cells, Gui.Centre(grid.GridColumns[2].NumericCellList[2].MouseHitArea));
            // A right click on (5, 5) must not move the keyboard's selection point, so Down from
            // the left-clicked (2, 2) lands on (2, 3).
            Gui.Click(cells, Gui.Centre(grid.GridColumns[5].NumericCellList[5].MouseHitArea), MouseButtons.Right);
            Gui.Key(grid, Keys.Down);
            Assert.Same(grid.GridColumns[2].NumericCellList[3], grid.SelectedCell);
        }

        [Fact]
        public void APlainArrowWithNoKeyboardEndStepsFromTheSelectedCell()
        {
            JalbevelDataGrid grid = main.SetupGrid;
            GridSubPanel cells = Gui.Field<GridSubPanel>(grid, "panelGridCells");
            Gui.Click(cells, Gui.Centre(grid.GridColumns[2].NumericCellList[2].MouseHitArea));
            // Escape followed by a click on the corner panel leaves no keyboard end. A plain Down
            // then steps from the selected cell and lands on column 0, row 1.
            Gui.Key(grid, Keys.Escape);
            Gui.Click(Gui.Field<GridSubPanel>(grid, "panelGridHeader"), new Point(2, 2));
            Gui.Key(grid, Keys.Down);
            Assert.Same(grid.GridColumns[0].NumericCellList[1], grid.SelectedCell);

            // The second grid: a right click clears its keyboard end.
            JalbevelGrid tables = main.TableGrid;
            main.Tabs.SelectedTab = (TabPage)tables.Parent;
            GridSubPanel tableCells = Gui.Field<GridSubPanel>(tables, "panelGridCells");
            tableCells.Refresh();
            Gui.Click(tableCells, Gui.Centre(tables.GridColumns[1].NumericCellList[2].MouseHitArea));
            // On the table grid, a right click on the same cell must clear the keyboard end, so
            // Down steps from (1, 2) to (1, 3).
            Gui.Click(tableCells, Gui.Centre(tables.GridColumns[1].NumericCellList[2].MouseHitArea), MouseButtons.Right);
            Gui.Key(tables, Keys.Down);
            Assert.Same(tables.GridColumns[1].NumericCellList[3], tables.SelectedCell);
        }

        [Fact]
        public void TheCursorBlinkRunsOnTheWindowsThread()
        {
            int ui = System.Threading.Thread.CurrentThread.ManagedThreadId;
            foreach (Control grid in new Control[] { main.SetupGrid, main.TableGrid })
            {
                main.Tabs.SelectedTab = (TabPage)grid.Parent;
                int ticked = 0;
                // A System.Timers.Timer raises Elapsed on a pool thread unless its
                // SynchronizingObject is set, so a matching thread id shows that the blink is
                // delivered on the window's thread.
                Gui.Field<System.Timers.Timer>(grid, "cursorTimer").Elapsed += (s, e) => ticked = System.Threading.Thread.CurrentThread.ManagedThreadId;
                // Messages are pumped for up to two seconds. If no tick comes, ticked stays 0 and
                // the assertion below fails.
                Gui.Pump(() => ticked != 0, 2000);
                Assert.Equal(ui, ticked);
            }
        }

        [Fact]
        public void The3dChartHasOneVertexPerCellAtItsHeaders()
        {
            JalbevelDataGrid grid = main.SetupGrid;
            grid.SetCellValue(new Point(9, 9), 5m);
            grid.Chart3dVisible = true;
            Point3[,] points = Gui.Field<JalbevelSurfaceChart>(grid, "chart3d").C3DataSeries.PointArray;
            // The point array has one vertex per cell, sized Columns by Rows.
            Assert.Equal(grid.Columns, points.GetLength(0));
            Assert.Equal(grid.Rows, points.GetLength(1));
            // The default headers number 0 to 9, so the vertex for cell (9, 9) sits at X 9 and Y
            // 9, with the cell value 5 as its height.
            Assert.Equal(new[] { 9f, 9f, 5f }, new[] { points[9, 9].X, points[9, 9].Y, points[9, 9].Z });
        }

        [Fact]
        public void InsertDuplicateAndDeleteRefuseThePositionPastTheEnd()
        {
            JalbevelDataGrid grid = main.SetupGrid;
            // Each operation is given a position equal to the current count, one past the last
            // index. Each must be refused, so the grid stays 10 by 10.
            grid.RowInsert(grid.Rows, 1);
            grid.RowDuplicate(grid.Rows, 1);
            grid.ColumnInsert(grid.Columns, 1);
            grid.ColumnDuplicate(grid.Columns, 1);
            grid.ColumnDelete(grid.Columns, 1);
            Assert.Equal(10, grid.Rows);
            Assert.Equal(10, grid.Columns);
        }

        [Fact]
        public void ACellWithEqualColourBoundsDoesNotStopTheOthersPainting()
        {
            JalbevelDataGrid grid = main.SetupGrid;
            grid.ScaledBackColor = true;
            NumericCell flat = grid.GridColumns[0].NumericCellList[0];
            // Equal lower and upper limits leave this cell no range to scale over. The other cells
            // must still paint, so (9, 9) gets a colour other than the plain back colour.
            flat.ScaledMinimum = flat.ScaledMaximum = 5;
            GridSubPanel cells = Gui.Field<GridSubPanel>(grid, "panelGridCells");
            using (Bitmap bitmap = Gui.Draw(cells))
            {
                Assert.NotEqual(grid.CellBackcolor.ToArgb(), Inside(bitmap, grid.GridColumns[9].NumericCellList[9].MouseHitArea).ToArgb());
            }

            // The second grid: a column whose limits are equal.
            JalbevelGrid tables = main.TableGrid;
            tables.CellCheckMinMax = true;
            // The table grid's column 1 is given a format whose limits are equal, with min/max
            // checking on. Repainting must still reach later cells, so the check event fires for
            // (3, 9).
            tables.GridColumns[1].ColumnFormat = new GridColumnFormat("Flat", 100, true, 2, 2, false, 0);
            List<GridCell> checkedCells = new List<GridCell>();
            tables.GridMinMaxCheck += (s, e) => checkedCells.Add(e.DataCell);
            main.Tabs.SelectedTab = (TabPage)tables.Parent;
            Gui.Field<GridSubPanel>(tables, "panelGridCells").Refresh();
            Assert.Contains(tables.GridColumns[3].NumericCellList[9], checkedCells);
        }

        // CalleLin

        [Fact]
        public void ADuplicatedColumnKeepsItsFormat()
        {
            JalbevelGrid grid = main.TableGrid;
            // Duplicating column 3 puts the copy at index 3, and the copy must keep the title and
            // the three decimal places of the column it came from.
            grid.ColumnDuplicate(3, 1);
            Assert.Equal("MAF Output Voltage", grid.GridColumns[3].ColumnFormat.Title);
            Assert.Equal(3, grid.GridColumns[3].ColumnFormat.DecimalPlaces);
        }

        [Fact]
        public void DraggingRightAcrossColumnHeadersSelectsOnlyTheRange()
        {
            JalbevelGrid grid = main.TableGrid;
            main.Tabs.SelectedTab = (TabPage)grid.Parent;
            GridSubPanel headers = Gui.Field<GridSubPanel>(grid, "panelGridColumnHeader");
            headers.Refresh();
            List<GridCell> cells = Gui.Field<List<GridCell>>(grid, "columnHeaderCells");
            Func<int, MouseEventArgs> at = i => new MouseEventArgs(MouseButtons.Left, 1, Gui.Centre(cells[i].MouseHitArea).X, Gui.Centre(cells[i].MouseHitArea).Y, 0);
            // The drag starts on header 2, passes left over header 0 and then ends on header 3.
            // Only the final range, 2 to 3, may stay selected, not the columns crossed on the way.
            Gui.Call(headers, "OnMouseDown", at(2));
            Gui.Call(headers, "OnMouseMove", at(0));
            Gui.Call(headers, "OnMouseMove", at(3));
            Gui.Call(headers, "OnMouseUp", at(3));
            // The expected sequence has four entries, so this also requires the table grid to have
            // exactly four columns.
            Assert.Equal(new[] { false, false, true, true }, grid.GridColumns.Select(c => c.NumericCellList[0].Selected));
        }

        [Fact]
        public void ValuesSetByTheHostRepaintTheCellsAndHeaders()
        {
            JalbevelGrid grid = main.TableGrid;
            main.Tabs.SelectedTab = (TabPage)grid.Parent;
            Application.DoEvents();
            Dictionary<string, int> paints = new Dictionary<string, int>();
            foreach (string panel in new[] { "panelGridCells", "panelGridRowHeader", "panelGridColumnHeader" })
            {
                paints[panel] = 0;
                string name = panel;
                // Each handler counts the paints of its own panel; name is copied per pass so that
                // each handler updates its own entry.
                Gui.Field<GridSubPanel>(grid, panel).GridSubPanelOnPaint += (s, e) => paints[name]++;
            }
            grid.SetCellValue(new Point(1, 1), 2m);
            grid.SetRowHeaderCellValue(1, 7m);
            grid.SetColumnHeaderCellValue(1, 7m);
            // Values set from code must repaint all three panels. Pump waits up to two seconds for
            // each panel to have painted at least once.
            Gui.Pump(() => paints.Values.All(n => n > 0), 2000);
            Assert.All(paints.Values, n => Assert.True(n > 0));
        }

        [Fact]
        public void ColumnHeadersInErrorUseTheColumnHeaderFormat()
        {
            JalbevelGrid grid = main.TableGrid;
            main.Tabs.SelectedTab = (TabPage)grid.Parent;
            // Column formats are turned off so that the headers are drawn with the grid's
            // column-header settings.
            foreach (GridCellColumn column in grid.GridColumns) column.ColumnFormat.EnableColumnFormat = false;
            grid.ColumnHeaderCheckAscending = true;
            // Row headers get no decimals, so only the column-header setting differs between the
            // two measurements.
            grid.RowHeaderDecimalPlaces = 0;
            grid.SetColumnHeaderCellValue(0, 5m);
            // Header 0 set to 5 and header 1 set to 1 break the ascending order, so one of them is
            // flagged in error.
            grid.SetColumnHeaderCellValue(1, 1m);
            GridSubPanel headers = Gui.Field<GridSubPanel>(grid, "panelGridColumnHeader");
            Func<int> ink = () =>
            {
                headers.Refresh();
                // ink counts the pixels that differ from the fill inside the error header, 2
                // pixels in from each edge, as a measure of how much text is drawn.
                GridCell error = Gui.Field<List<GridCell>>(grid, "columnHeaderCells").First(c => c.CellSortError);
                using (Bitmap bitmap = Gui.Draw(headers))
                {
                    Rectangle r = error.MouseHitArea;
                    Color background = Inside(bitmap, r);
                    int count = 0;
                    for (int x = r.Left + 2; x < r.Right - 2; x++)
                        for (int y = r.Top + 2; y < r.Bottom - 2; y++)
                            if (bitmap.GetPixel(x, y) != background) count++;
                    return count;
                }
            };
            grid.ColumnHeaderDecimalPlaces = 0;
            int plain = ink();
            grid.ColumnHeaderDecimalPlaces = 3;
            // At 3 decimals the header reads like "1.000" instead of "1". More than 10 extra
            // pixels shows that the header in error follows the column-header decimal setting.
            Assert.True(ink() > plain + 10);
        }
    }
}
