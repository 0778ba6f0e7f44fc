/*
 * Tests the JalbevelGrid that FormMain shows on one of its tab pages. xUnit constructs the class
 * anew for each test and calls Dispose after it, so each test gets a fresh main window. The
 * constructor shows the window, selects the grid's tab and pumps messages before any test clicks
 * the grid. Tests use the public cell calls, simulated clicks on cell hit areas and key presses
 * through Gui helpers, and watch OnGridChange and GridMinMaxCheck. Cells are addressed as
 * Point(column, row).
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using CalleLin;
using MAF_FusionIII;
using ValroVio;
using Xunit;

namespace MafFusion.Tests
{
    /// <summary>The second grid, CalleLin's JalbevelGrid, as the program's window hosts it.</summary>
    public class TableGridTests : IDisposable
    {
        readonly FormMain main = Gui.NewMain();
        readonly JalbevelGrid grid;

        public TableGridTests()
        {
            main.Show();
            grid = main.TableGrid;
            // The cast requires the grid to sit directly on a tab page; selecting that tab brings
            // the grid on screen.
            main.Tabs.SelectedTab = (TabPage)grid.Parent;
            Application.DoEvents();
        }

        public void Dispose()
        {
            main.Dispose();
        }

        void ClickCell(int column, int row)
        {
            // Refreshing first means the hit area comes from a current paint; the click goes to
            // the private cell panel at the centre of that area.
            grid.Refresh();
            Gui.Click(Gui.Field<GridSubPanel>(grid, "panelGridCells"), Gui.Centre(grid.GridColumns[column].NumericCellList[row].MouseHitArea));
        }

        [Fact]
        public void CellsAreSetAndReadAndRaiseOnGridChange()
        {
            int changes = 0;
            grid.OnGridChange += (s, e) => changes++;
            grid.Rows = 6;
            grid.SetCellValue(new Point(1, 5), 2m);
            Assert.Equal(2m, grid.GetCellValue(new Point(1, 5)));
            // Only one change is counted after both setting Rows and setting the cell, so exactly
            // one of these two calls raised OnGridChange.
            Assert.Equal(1, changes);

            // Typed, with a point for the decimal mark where the culture's is a comma.
            ClickCell(1, 2);
            // de-DE uses a comma as its decimal mark, yet the typed "2.5" must still be read as
            // 2.5.
            Gui.InCulture("de-DE", () =>
            {
                Gui.Type(grid, "2.5");
                Gui.Key(grid, Keys.Return);
            });
            Assert.Equal(2.5m, grid.GetCellValue(new Point(1, 2)));
        }

        [Fact]
        public void TheMathsBarAddsToTheSelection()
        {
            ClickCell(2, 1);
            // The 5 is added to the selected cell (2,1), which starts at 0, while its neighbour
            // (2,2) must stay at 0.
            Gui.Field<NumericUpDown>(grid, "numericUpDownGridMath").Value = 5;
            Gui.Field<Button>(grid, "buttonAdd").PerformClick();
            Assert.Equal(5m, grid.GetCellValue(new Point(2, 1)));
            Assert.Equal(0m, grid.GetCellValue(new Point(2, 2)));
        }

        [Fact]
        public void CopyPasteThenOneUndoPerKeyPress()
        {
            grid.SetCellValue(new Point(0, 0), 3m);
            ClickCell(0, 0);
            Gui.Key(grid, Keys.Control | Keys.C);
            // Each paste tells the host, as typing does: the Curve tab follows OnGridChange.
            int changes = 0;
            grid.OnGridChange += (s, e) => changes++;
            ClickCell(1, 2);
            Gui.Key(grid, Keys.Control | Keys.V);
            ClickCell(2, 2);
            Gui.Key(grid, Keys.Control | Keys.V);
            Assert.Equal(3m, grid.GetCellValue(new Point(1, 2)));
            Assert.Equal(3m, grid.GetCellValue(new Point(2, 2)));
            Assert.Equal(2, changes);

            // One Ctrl+Z undoes only the second paste: (2,2) goes back to 0 and (1,2) keeps its 3.
            Gui.Key(grid, Keys.Control | Keys.Z);
            Assert.Equal(0m, grid.GetCellValue(new Point(2, 2)));
            Assert.Equal(3m, grid.GetCellValue(new Point(1, 2)));
        }

        [Fact]
        public void OneArrowKeyMovesTheSelectionOneCell()
        {
            ClickCell(1, 1);
            Gui.Key(grid, Keys.Down);
            // Assert.Same requires the selection to be the very cell object in the column's list,
            // not an equal copy.
            Assert.Same(grid.GridColumns[1].NumericCellList[2], grid.SelectedCell);
            Gui.Key(grid, Keys.Right);
            Assert.Same(grid.GridColumns[2].NumericCellList[2], grid.SelectedCell);
        }

        [Fact]
        public void RowsAreInsertedAndDeleted()
        {
            int rows = grid.Rows;
            grid.SetCellValue(new Point(0, 3), 4m);
            // The test expects two rows to be inserted at index 1, which moves the value at row 3
            // down to row 5; deleting those same two rows brings it back to row 3.
            grid.RowInsert(1, 2);
            Assert.Equal(rows + 2, grid.Rows);
            Assert.Equal(4m, grid.GetCellValue(new Point(0, 5)));
            grid.RowDelete(1, 2);
            Assert.Equal(rows, grid.Rows);
            Assert.Equal(4m, grid.GetCellValue(new Point(0, 3)));
        }

        [Fact]
        public void AColumnFormatsLimitsClampAValue()
        {
            // The assertion below expects this format to bound column 3 at 5; with CellCheckMinMax
            // on, the 9 is clamped once a paint and a message pump have run.
            grid.GridColumns[3].ColumnFormat = new GridColumnFormat("Volts", 100, false, 0, 5, false, 2);
            grid.CellCheckMinMax = true;
            grid.SetCellValue(new Point(3, 0), 9m);
            grid.Refresh();
            Application.DoEvents();
            Assert.Equal(5m, grid.GetCellValue(new Point(3, 0)));
        }

        [Fact]
        public void TheGridGoesToCsvAndBack()
        {
            grid.SetCellValue(new Point(0, 0), 1.5m);
            grid.SetCellValue(new Point(3, 1), 7m);
            string csv = grid.GridToCsv();
            grid.SetCellValue(new Point(0, 0), 0m);
            grid.SetCellValue(new Point(3, 1), 0m);
            Assert.True(grid.CsvDataToGrid(csv, 4, 4));
            Assert.Equal(1.5m, grid.GetCellValue(new Point(0, 0)));
            Assert.Equal(7m, grid.GetCellValue(new Point(3, 1)));
            // A line with too many fields is refused.
            Gui.AnswerMessageBox("OK");
            // Adding a field after 1.5 gives that CSV line one field too many, and the error box
            // it raises is answered with OK.
            Assert.False(grid.CsvDataToGrid(csv.Replace("1.5,", "1.5,1,"), 4, 4));
            // Text with no numeric rows is refused by its row count, and the loaded values stay.
            List<string> captions = new List<string>();
            Gui.AnswerMessageBox("OK", captions);
            // Both lines are text, so no numeric rows are found and the load is refused before any
            // cell changes.
            Assert.False(grid.CsvDataToGrid("a,b\nc,d", 4, 4));
            Assert.Equal(new[] { "Data format error..." }, captions);
            Assert.Equal(1.5m, grid.GetCellValue(new Point(0, 0)));
        }

        [Fact]
        public void GridMinMaxCheckIsRaisedWithTheCellAndItsHeaders()
        {
            grid.SetColumnHeaderCellValue(2, 20m);
            grid.SetRowHeaderCellValue(3, 30m);
            grid.SetCellValue(new Point(2, 3), 6m);
            List<GridMinMaxCheckArgs> checks = new List<GridMinMaxCheckArgs>();
            grid.GridMinMaxCheck += (s, e) => checks.Add(e);
            grid.CellCheckMinMax = true;
            // The events are gathered over a paint and a message pump, and the one for cell (2,3)
            // must carry its column header 20 and its row header 30.
            grid.Refresh();
            Application.DoEvents();
            GridMinMaxCheckArgs check = checks.Find(c => c.DataCell == grid.GridColumns[2].NumericCellList[3]);
            Assert.NotNull(check);
            Assert.Equal(20m, check.ColumnHeaderCellValue);
            Assert.Equal(30m, check.RowHeaderValue);
        }
    }
}
