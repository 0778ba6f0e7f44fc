/*
 * Manages the numeric data behind the grid control: a list of row header cells, a list of column
 * header cells, and one NumericCellColumn per column whose NumericCellList holds that column's
 * cells in row order. Structural edits (insert, duplicate, delete) first take an undo snapshot
 * with SetUndoList, then change the lists in step, renumber each cell's stored Row or Column,
 * clear the selection and repaint. Header and cell values go through setters that may clamp them
 * to configured limits. The export methods scale a value by its decimal places and return it as
 * fixed-size integer bytes. Clipboard copy writes the selected cells as tab-separated text, and
 * paste parses CSV clipboard data and writes it into the grid starting at the selected cell.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.IO;
using System.Drawing.Printing;
using JalbevelSurfaceChartControl;
using BinarySerializationDeepCopy;

namespace ValroVio
{
    public partial class JalbevelDataGrid : Control
    {
        /// <summary>
        /// Inserts up to numberToInsert zero-valued rows in front of the existing row at
        /// rowPosition, so that row and every row below it move down. rowPosition must name an
        /// existing row, so this method cannot append after the last row. Example: 10 rows,
        /// maximumNumberOfRows 12, insert 5 at row 3 gives only 2 new rows at indexes 3 and 4, and
        /// the old row 3 becomes row 5.
        /// </summary>
        public void RowInsert(int rowPosition, int numberToInsert)
        {
            if (rowPosition < 0 || rowPosition >= rowHeaderCells.Count)
            {
                return;
            }

            if (numberToInsert <= 0)
            {
                return;
            }

            // The snapshot is taken once, before any change, so one undo reverts the whole
            // multi-row insert.
            SetUndoList();

            for (int n = 0; n < numberToInsert; n++)
            {
                // Stops partway once the row limit is reached, so fewer rows than requested may be
                // added without any error.
                if (rowHeaderCells.Count >= maximumNumberOfRows)
                {
                    break;
                }

                NumericCell cell = rowHeaderCells[rowPosition];

                NumericCell rowNew = new NumericCell(NumericCellType.RowHeaderCell, rowHeaderReadOnly, 0, rowPosition, 0);

                // Every pass inserts at the same index, so each new row goes above the one added
                // in the previous pass.
                rowHeaderCells.Insert(rowPosition, rowNew);

                SetRowHeaderCellValue(rowPosition, 0);

                // Each column gets a matching cell at the same index, which keeps every
                // NumericCellList the same length as rowHeaderCells.
                for (int col = 0; col < columnHeaderCells.Count; col++)
                {
                    NumericCell newCell = new NumericCell(NumericCellType.GridCell, false, 0, rowPosition, col, cellMinimumValue, cellMaximumValue);

                    gridColumns[col].NumericCellList.Insert(rowPosition, newCell);

                    SetCellValue(new Point(col, rowPosition), 0);
                }

                rows++;

                // The inserted cells were built with Row = rowPosition, and the rows below have
                // shifted, so every Row index is rewritten from its list position.
                ResetRowCellPosition();
            }

            DeselectEntireGrid();

            InvalidateAllPanels();
        }

        /// <summary>
        /// Inserts up to numberToDuplicate copies of the row at rowPosition, header and grid cells
        /// alike, directly in front of it. After the first pass the copy sits at rowPosition, so
        /// later passes clone that copy; all copies carry the same values.
        /// </summary>
        public void RowDuplicate(int rowPosition, int numberToDuplicate)
        {
            if (rowPosition < 0 || rowPosition >= rowHeaderCells.Count)
            {
                return;
            }

            if (numberToDuplicate <= 0)
            {
                return;
            }

            SetUndoList();

            for (int n = 0; n < numberToDuplicate; n++)
            {
                if (rowHeaderCells.Count >= maximumNumberOfRows)
                {
                    break;
                }

                NumericCell cell = rowHeaderCells[rowPosition];

                NumericCell rowNew = rowHeaderCells[rowPosition].Clone();

                rowHeaderCells.Insert(rowPosition, rowNew);

                // Passing the header value through the setter applies the row header clamp when it
                // is enabled, so a copied value outside the current limits is pulled back into
                // range.
                SetRowHeaderCellValue(rowPosition, rowNew.CellValue);

                for (int col = 0; col < columnHeaderCells.Count; col++)
                {
                    // The clone is taken before the insert, while rowPosition still points at the
                    // source row of this pass.
                    NumericCell newCell = gridColumns[col].NumericCellList[rowPosition].Clone();

                    gridColumns[col].NumericCellList.Insert(rowPosition, newCell);

                    SetCellValue(new Point(col, rowPosition), newCell.CellValue);
                }

                rows++;

                ResetRowCellPosition();
            }

            DeselectEntireGrid();

            InvalidateAllPanels();
        }

        /// <summary>
        /// Sets the Row property of each header and grid cell to its current list index. Row-based
        /// operations that look up cells by their stored Row and Column depend on this after any
        /// insert or removal.
        /// </summary>
        private void ResetRowCellPosition()
        {
            for (int col = 0; col < columnHeaderCells.Count; col++)
            {
                for (int row = 0; row < rowHeaderCells.Count; row++)
                {
                    rowHeaderCells[row].Row = row;

                    gridColumns[col].NumericCellList[row].Row = row;
                }
            }
        }

        /// <summary>
        /// Returns 0 when the index is past the end or there are no row headers. That makes an
        /// out-of-range read look the same as a stored zero.
        /// </summary>
        public decimal GetRowHeaderCellValue(int rowIndex)
        {

            if (rowHeaderCells.Count == 0)
            {
                return 0;
            }
            if (rowIndex >= rowHeaderCells.Count)
            {
                return 0;
            }

            return rowHeaderCells[rowIndex].CellValue;
        }

        /// <summary>
        /// Stores a row header value, clamped to rowHeaderMinimumValue..rowHeaderMaximumValue when
        /// rowHeaderCheckMinMax is on. Example: with limits 0..100, a value of 150 is stored as
        /// 100. An index past the end is ignored without an error.
        /// </summary>
        public void SetRowHeaderCellValue(int rowIndex, decimal val)
        {
            if (rowHeaderCells.Count == 0)
            {
                return;
            }
            if (rowIndex >= rowHeaderCells.Count)
            {
                return;
            }

            if (rowHeaderCheckMinMax == true)
            {
                if (val < rowHeaderMinimumValue)
                {
                    val = rowHeaderMinimumValue;
                }
                else if (val > rowHeaderMaximumValue)
                {
                    val = rowHeaderMaximumValue;
                }
            }

            rowHeaderCells[rowIndex].CellValue = val;

            InvalidateAllPanels();
        }

        /// <summary>
        /// Sets the target column count and resizes the data to it through InitializeGridData.
        /// Columns are added or removed only at the right-hand end, and the remaining columns keep
        /// their cells.
        /// </summary>
        [Category("Columns")]
        [Description("Sets number of columns in grid, all grid data is cleared when changed")]
        public int Columns
        {
            get
            {
                return columns;
            }
            set
            {
                columns = value;

                // Values of zero or below become 1 before the minimum and maximum limits are
                // applied, so the minimum can raise the result further. Example: value 0 with
                // minimum 3 gives 1, then 3.
                if (columns <= 0)
                {
                    columns = 1;
                }

                if (columns < minimumNumberOfColumns)
                {
                    columns = minimumNumberOfColumns;

                }
                else if (columns > maximumNumberOfColumns)
                {
                    columns = maximumNumberOfColumns;
                }

                InitializeGridData();

                InvalidateAllPanels();
            }
        }

        [Category("Columns")]
        [Description("Minimum number of columns in grid")]
        public int MinimumNumberOfColumns
        {
            get
            {
                return minimumNumberOfColumns;
            }
            // Raising the minimum above the current count grows the grid at once. Lowering it
            // changes nothing until columns are next deleted.
            set
            {
                minimumNumberOfColumns = value;

                if (minimumNumberOfColumns <= 0)
                {
                    minimumNumberOfColumns = 1;

                }

                if (columns < minimumNumberOfColumns)
                {
                    columns = minimumNumberOfColumns;

                    InitializeGridData();

                    InvalidateAllPanels();
                }
            }
        }

        [Category("Columns")]
        [Description("Maximum number of columns in grid")]
        public int MaximumNumberOfColumns
        {
            get
            {
                return maximumNumberOfColumns;
            }
            // Lowering the maximum below the current count drops the extra right-hand columns
            // immediately through InitializeGridData.
            set
            {
                maximumNumberOfColumns = value;

                if (maximumNumberOfColumns <= 0)
                {
                    maximumNumberOfColumns = 1;
                }

                if (columns > maximumNumberOfColumns)
                {
                    columns = maximumNumberOfColumns;

                    InitializeGridData();

                    InvalidateAllPanels();
                }
            }
        }

        [Category("Columns")]
        [Description("Grid column title")]
        public string ColumnHeaderTitle
        {
            get
            {
                return columnHeaderTitle;
            }
            set
            {
                columnHeaderTitle = value;

                InvalidateAllPanels();
            }
        }

        [Category("Columns")]
        [Description("Grid column title font")]
        public Font ColumnTitleFont
        {
            get
            {
                return columnTitleFont;
            }
            set
            {
                columnTitleFont = value;

                InvalidateAllPanels();
            }
        }

        [Category("Columns")]
        [Description("Make grid columns header cells read only")]
        public bool ColumnHeaderReadOnly
        {
            get
            {
                return columnHeaderReadOnly;
            }
            // Pushes the flag to every existing column header cell. Headers created later read
            // columnHeaderReadOnly when they are constructed.
            set
            {
                columnHeaderReadOnly = value;

                foreach (NumericCell cell in columnHeaderCells)
                {
                    cell.ReadOnly = columnHeaderReadOnly;
                }

                InvalidateAllPanels();
            }
        }

        /// <summary>
        /// Appends one column at the right-hand end. The header gets value val (clamped by
        /// SetColumnHeaderCellValue), and the new column gets one zero cell per existing row.
        /// Nothing is added once maximumNumberOfColumns is reached. InitializeGridData passes the
        /// column index as val, so new headers are numbered 0, 1, 2 and so on before clamping.
        /// </summary>
        private void ColumnAddInternal(decimal val)
        {
            if (columnHeaderCells.Count >= maximumNumberOfColumns)
            {
                return;
            }

            int col = columnHeaderCells.Count;

            NumericCell cell = new NumericCell(NumericCellType.ColumnHeaderCell, columnHeaderReadOnly, val, 0, col);

            columnHeaderCells.Add(cell);

            SetColumnHeaderCellValue(col, val);

            NumericCellColumn newCol = new NumericCellColumn();

            gridColumns.Add(newCol);

            for (int row = 0; row < rowHeaderCells.Count; row++)
            {
                NumericCell newCell = new NumericCell(NumericCellType.GridCell, false, 0, row, col, cellMinimumValue, cellMaximumValue);

                gridColumns[col].NumericCellList.Add(newCell);

                SetCellValue(new Point(col, row), 0);
            }
        }

        /// <summary>
        /// Removes up to numberToRemove columns, always at columnPosition, so columns to the right
        /// shift left into that slot on each pass. Removal stops when the count reaches
        /// minimumNumberOfColumns. Example: 5 columns, minimum 3, remove 4 gives 2 removed.
        /// </summary>
        public void ColumnDelete(int columnPosition, int numberToRemove)
        {
            if (columnPosition < 0 || columnPosition >= columnHeaderCells.Count)
            {
                return;
            }

            if (numberToRemove <= 0)
            {
                return;
            }

            SetUndoList();

            for (int n = 0; n < numberToRemove; n++)
            {
                if (columnHeaderCells.Count <= minimumNumberOfColumns)
                {
                    break;
                }

                NumericCell cell = columnHeaderCells[columnPosition];

                columnHeaderCells.RemoveAt(columnPosition);

                // The header and its data column are removed together so that index i in
                // columnHeaderCells keeps matching gridColumns[i].
                gridColumns.RemoveAt(columnPosition);

                columns--;

                ResetColumnCellPosition();
            }

            DeselectEntireGrid();

            InvalidateAllPanels();

        }

        /// <summary>
        /// Inserts zero-valued columns in front of the column at columnPosition, following the same
        /// pattern and limits as RowInsert. Each new column is filled with one cell per row in row
        /// order, so Add builds it top to bottom.
        /// </summary>
        public void ColumnInsert(int columnPosition, int numberToInsert)
        {
            if (columnPosition < 0 || columnPosition >= columnHeaderCells.Count)
            {
                return;
            }

            if (numberToInsert <= 0)
            {
                return;
            }

            SetUndoList();

            for (int n = 0; n < numberToInsert; n++)
            {
                if (columnHeaderCells.Count >= maximumNumberOfColumns)
                {
                    break;
                }

                NumericCell cell = columnHeaderCells[columnPosition];

                NumericCell colNew = new NumericCell(NumericCellType.ColumnHeaderCell, columnHeaderReadOnly, 0, 0, columnPosition);

                columnHeaderCells.Insert(columnPosition, colNew);

                SetColumnHeaderCellValue(columnPosition, 0);

                NumericCellColumn newCol = new NumericCellColumn();

                gridColumns.Insert(columnPosition, newCol);

                for (int row = 0; row < rowHeaderCells.Count; row++)
                {
                    NumericCell newCell = new NumericCell(NumericCellType.GridCell, false, 0, row, columnPosition, cellMinimumValue, cellMaximumValue);

                    gridColumns[columnPosition].NumericCellList.Add(newCell);

                    SetCellValue(new Point(columnPosition, row), 0);
                }

                columns++;

                ResetColumnCellPosition();
            }

            DeselectEntireGrid();

            InvalidateAllPanels();
        }

        /// <summary>
        /// Inserts up to numberToDuplicate copies of the column at columnPosition in front of it. A
        /// placeholder header is inserted first and is then replaced by a clone of the original
        /// header, which now sits at columnPosition + 1.
        /// </summary>
        public void ColumnDuplicate(int columnPosition, int numberToDuplicate)
        {
            if (columnPosition < 0 || columnPosition >= columnHeaderCells.Count)
            {
                return;
            }

            if (numberToDuplicate <= 0)
            {
                return;
            }

            SetUndoList();

            for (int n = 0; n < numberToDuplicate; n++)
            {
                if (columnHeaderCells.Count >= maximumNumberOfColumns)
                {
                    break;
                }

                NumericCell cell = columnHeaderCells[columnPosition];

                NumericCell colNew = new NumericCell(NumericCellType.ColumnHeaderCell, columnHeaderReadOnly, 0, 0, columnPosition);

                columnHeaderCells.Insert(columnPosition, colNew);

                SetColumnHeaderCellValue(columnPosition, colNew.CellValue);

                // After the insert above, the source header is at columnPosition + 1. Overwriting
                // the placeholder gives the copy the source header's value and settings.
                columnHeaderCells[columnPosition] = columnHeaderCells[columnPosition + 1].Clone();

                NumericCellColumn newCol = new NumericCellColumn();

                gridColumns.Insert(columnPosition, newCol);

                for (int row = 0; row < rowHeaderCells.Count; row++)
                {
                    // The source column has moved to columnPosition + 1 because of the gridColumns
                    // insert just above, so its cells are cloned from there.
                    NumericCell newCell = gridColumns[columnPosition + 1].NumericCellList[row].Clone();

                    gridColumns[columnPosition].NumericCellList.Add(newCell);

                    SetCellValue(new Point(columnPosition, row), newCell.CellValue);
                }

                columns++;

                ResetColumnCellPosition();
            }

            DeselectEntireGrid();

            InvalidateAllPanels();
        }

        /// <summary>
        /// Sets the Column property of each header and grid cell to its current list index, in the
        /// same way ResetRowCellPosition does for rows.
        /// </summary>
        private void ResetColumnCellPosition()
        {
            for (int col = 0; col < columnHeaderCells.Count; col++)
            {
                columnHeaderCells[col].Column = col;

                for (int row = 0; row < rowHeaderCells.Count; row++)
                {
                    gridColumns[col].NumericCellList[row].Column = col;
                }
            }
        }

        /// <summary>
        /// Returns 0 for an index past the end or when there are no column headers, in the same way
        /// as GetRowHeaderCellValue.
        /// </summary>
        public decimal GetColumnHeaderCellValue(int colIndex)
        {

            if (columnHeaderCells.Count == 0)
            {
                return 0;
            }
            if (colIndex >= columnHeaderCells.Count)
            {
                return 0;
            }

            return columnHeaderCells[colIndex].CellValue;
        }

        /// <summary>
        /// Stores a column header value, clamped to
        /// columnHeaderMinimumValue..columnHeaderMaximumValue when columnHeaderCheckMinMax is on.
        /// An index past the end is ignored.
        /// </summary>
        public void SetColumnHeaderCellValue(int colIndex, decimal val)
        {

            if (columnHeaderCells.Count == 0)
            {
                return;
            }
            if (colIndex >= columnHeaderCells.Count)
            {
                return;
            }

            if (columnHeaderCheckMinMax == true)
            {
                if (val < columnHeaderMinimumValue)
                {
                    val = columnHeaderMinimumValue;
                }
                else if (val > columnHeaderMaximumValue)
                {
                    val = columnHeaderMaximumValue;
                }
            }

            columnHeaderCells[colIndex].CellValue = val;

            InvalidateAllPanels();
        }

        /// <summary>
        /// Marks row headers that break strictly increasing order. For each adjacent pair whose
        /// earlier value is not less than the later one, the earlier cell gets CellSortError.
        /// Example: values 1, 3, 3, 5 flag only row 1. The last header is never flagged itself.
        /// </summary>
        private void CheckRowHeaderData()
        {
            decimal lastVal = 0;
            decimal thisVal = 0;

            for (int row = 0; row < rowHeaderCells.Count; row++)
            {
                // The flag is cleared as the loop reaches each cell. A flag set on row - 1 is
                // therefore never cleared again, because that cell has already been passed.
                rowHeaderCells[row].CellSortError = false;

                if (row == 0)
                {
                    lastVal = rowHeaderCells[row].CellValue;
                }
                else if (row < rowHeaderCells.Count - 1)
                {
                    thisVal = rowHeaderCells[row].CellValue;

                    if (lastVal >= thisVal)
                    {
                        rowHeaderCells[row - 1].CellSortError = true;
                    }

                    lastVal = thisVal;
                }
                else if (row == rowHeaderCells.Count - 1)
                {
                    thisVal = rowHeaderCells[row].CellValue;

                    if (lastVal >= thisVal)
                    {
                        rowHeaderCells[row - 1].CellSortError = true;
                    }
                }
            }
        }

        /// <summary>
        /// Applies the same strictly increasing check to column headers. The earlier cell of any
        /// pair out of order is flagged, and the last header is never flagged itself.
        /// </summary>
        private void CheckColumnHeaderData()
        {
            decimal lastVal = 0;
            decimal thisVal = 0;

            for (int col = 0; col < columnHeaderCells.Count; col++)
            {
                columnHeaderCells[col].CellSortError = false;

                if (col == 0)
                {
                    lastVal = columnHeaderCells[col].CellValue;
                }
                else if (col < columnHeaderCells.Count - 1)
                {
                    thisVal = columnHeaderCells[col].CellValue;

                    if (lastVal >= thisVal)
                    {
                        columnHeaderCells[col - 1].CellSortError = true;
                    }

                    lastVal = thisVal;
                }
                else if (col == columnHeaderCells.Count - 1)
                {
                    thisVal = columnHeaderCells[col].CellValue;

                    if (lastVal >= thisVal)
                    {
                        columnHeaderCells[col - 1].CellSortError = true;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the live list, not a copy, so callers that change it change the grid data
        /// directly.
        /// </summary>
        public List<NumericCellColumn> GridColumns
        {
            get
            {
                return gridColumns;
            }
        }

        /// <summary>
        /// Empties the header and data lists but leaves the columns and rows counts unchanged. A
        /// later InitializeGridData would rebuild the lists to those counts.
        /// </summary>
        private void ClearAllGridData()
        {
            columnHeaderCells.Clear();
            rowHeaderCells.Clear();

            gridColumns.Clear();
        }

        /// <summary>
        /// Grows or shrinks the header and data lists to match the columns and rows fields. Columns
        /// are handled before rows, and additions and removals happen only at the end. New headers
        /// receive their index as their value.
        /// </summary>
        private void InitializeGridData()
        {
            try
            {
                if (gridColumns.Count < columns)
                {
                    for (int n = gridColumns.Count; n < columns; n++)
                    {
                        ColumnAddInternal(n);
                    }
                }
                else if (gridColumns.Count > columns)
                {
                    // Removing from the highest index down keeps each RemoveAt index valid as the
                    // lists shrink.
                    for (int n = gridColumns.Count; n > columns; n--)
                    {
                        columnHeaderCells.RemoveAt(n - 1);

                        gridColumns.RemoveAt(n - 1);
                    }
                }

                if (rowHeaderCells.Count < rows)
                {
                    for (int n = rowHeaderCells.Count; n < rows; n++)
                    {
                        RowAddInternal(n);
                    }
                }
                else if (rowHeaderCells.Count > rows)
                {
                    for (int n = rowHeaderCells.Count; n > rows; n--)
                    {
                        {
                            rowHeaderCells.RemoveAt(n - 1);

                            // A removed row must also be removed from every column so that all
                            // columns stay as long as rowHeaderCells.
                            for (int col = 0; col < columnHeaderCells.Count; col++)
                            {
                                gridColumns[col].NumericCellList.RemoveAt(n - 1);
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Writes each cell's current value back through SetCellValue at the position stored in the
        /// cell. This relies on the Row and Column values being kept current by the reset methods.
        /// </summary>
        public void RefreshGridData()
        {
            foreach (NumericCellColumn col in gridColumns)
            {
                foreach (NumericCell cell in col.NumericCellList)
                {
                    SetCellValue(new Point(cell.Column, cell.Row), cell.CellValue);
                }
            }
        }

        /// <summary>
        /// Returns the cell value converted straight to one byte. Unlike the wider variants, no
        /// decimal-place scaling is applied. The fraction is truncated, and a value outside 0..255
        /// makes the decimal conversion throw OverflowException. Returns null when the row or
        /// column is past the end.
        /// </summary>
        public byte[] ByteExportCellDataAsByteArray(int row, int col)
        {
            if (col >= gridColumns.Count)
            {
                return null;
            }

            NumericCellColumn column = gridColumns[col];

            if (row >= column.NumericCellList.Count)
            {
                return null;
            }

            decimal val = column.NumericCellList[row].CellValue;

            return new byte[] { (byte)val };
        }

        /// <summary>
        /// Scales the value by 10 to the power of cellDecimalPlaces and truncates it to Int16.
        /// Example: 12.345 with 2 places gives 1234.5, then 1234, returned as two bytes in the
        /// machine's byte order from BitConverter. A scaled value outside the Int16 range throws
        /// OverflowException.
        /// </summary>
        public byte[] Int16ExportCellDataAsByteArray(int row, int col)
        {
            if (col >= gridColumns.Count)
            {
                return null;
            }

            NumericCellColumn column = gridColumns[col];

            if (row >= column.NumericCellList.Count)
            {
                return null;
            }

            decimal val = column.NumericCellList[row].CellValue;

            decimal decPlaces = 1;

            for (int n = 0; n < cellDecimalPlaces; n++)
            {
                decPlaces *= 10;
            }

            val *= decPlaces;

            return BitConverter.GetBytes((Int16)val);
        }

        /// <summary>
        /// Uses the same scaling as the Int16 export. A negative or too-large scaled value throws
        /// OverflowException on the UInt16 conversion.
        /// </summary>
        public byte[] UInt16ExportCellDataAsByteArray(int row, int col)
        {
            if (col >= gridColumns.Count)
            {
                return null;
            }

            NumericCellColumn column = gridColumns[col];

            if (row >= column.NumericCellList.Count)
            {
                return null;
            }

            decimal val = column.NumericCellList[row].CellValue;

            decimal decPlaces = 1;

            for (int n = 0; n < cellDecimalPlaces; n++)
            {
                decPlaces *= 10;
            }

            val *= decPlaces;

            return BitConverter.GetBytes((UInt16)val);
        }

        /// <summary>
        /// Uses the same scaling as the Int16 export, producing four bytes. Example: 1.5 with 3
        /// places gives 1500.
        /// </summary>
        public byte[] Int32ExportCellDataAsByteArray(int row, int col)
        {
            if (col >= gridColumns.Count)
            {
                return null;
            }

            NumericCellColumn column = gridColumns[col];

            if (row >= column.NumericCellList.Count)
            {
                return null;
            }

            decimal val = column.NumericCellList[row].CellValue;

            decimal decPlaces = 1;

            for (int n = 0; n < cellDecimalPlaces; n++)
            {
                decPlaces *= 10;
            }

            val *= decPlaces;

            return BitConverter.GetBytes((Int32)val);
        }

        /// <summary>
        /// Uses the same scaling, producing four bytes. A negative scaled value cannot convert to
        /// UInt32 and throws OverflowException.
        /// </summary>
        public byte[] UInt32ExportCellDataAsByteArray(int row, int col)
        {
            if (col >= gridColumns.Count)
            {
                return null;
            }

            NumericCellColumn column = gridColumns[col];

            if (row >= column.NumericCellList.Count)
            {
                return null;
            }

            decimal val = column.NumericCellList[row].CellValue;

            decimal decPlaces = 1;

            for (int n = 0; n < cellDecimalPlaces; n++)
            {
                decPlaces *= 10;
            }

            val *= decPlaces;

            return BitConverter.GetBytes((UInt32)val);
        }

        /// <summary>
        /// Converts the row header value to one byte without any decimal-place scaling. The
        /// fraction is truncated. Returns null for a row past the end.
        /// </summary>
        public byte[] ByteExportRowHeaderCellDataAsByteArray(int row)
        {
            if (row >= rowHeaderCells.Count)
            {
                return null;
            }

            decimal val = rowHeaderCells[row].CellValue;

            return new byte[] { (byte)val };
        }

        /// <summary>
        /// Scales the row header value by 10 to the power of rowHeaderDecimalPlaces, which is
        /// separate from the setting used for grid cells. Example: 2.5 with 1 place gives 25.
        /// </summary>
        public byte[] Int16ExportRowHeaderCellDataAsByteArray(int row)
        {
            if (row >= rowHeaderCells.Count)
            {
                return null;
            }

            decimal val = rowHeaderCells[row].CellValue;

            decimal decPlaces = 1;

            for (int n = 0; n < rowHeaderDecimalPlaces; n++)
            {
                decPlaces *= 10;
            }

            val *= decPlaces;

            return BitConverter.GetBytes((Int16)val);
        }

        public byte[] UInt16ExportRowHeaderCellDataAsByteArray(int row)
        {
            if (row >= rowHeaderCells.Count)
            {
                return null;
            }

            decimal val = rowHeaderCells[row].CellValue;

            decimal decPlaces = 1;

            for (int n = 0; n < rowHeaderDecimalPlaces; n++)
            {
                decPlaces *= 10;
            }

            val *= decPlaces;

            return BitConverter.GetBytes((UInt16)val);
        }

        public byte[] Int32ExportRowHeaderCellDataAsByteArray(int row)
        {
            if (row >= rowHeaderCells.Count)
            {
                return null;
            }

            decimal val = rowHeaderCells[row].CellValue;

            decimal decPlaces = 1;

            for (int n = 0; n < rowHeaderDecimalPlaces; n++)
            {
                decPlaces *= 10;
            }

            val *= decPlaces;

            return BitConverter.GetBytes((Int32)val);
        }

        public byte[] UInt32ExportRowHeaderCellDataAsByteArray(int row)
        {
            if (row >= rowHeaderCells.Count)
            {
                return null;
            }

            decimal val = rowHeaderCells[row].CellValue;

            decimal decPlaces = 1;

            for (int n = 0; n < rowHeaderDecimalPlaces; n++)
            {
                decPlaces *= 10;
            }

            val *= decPlaces;

            return BitConverter.GetBytes((UInt32)val);
        }

        /// <summary>
        /// Converts the column header value to one byte without any decimal-place scaling. Returns
        /// null for a column past the end.
        /// </summary>
        public byte[] ByteExportColumnHeaderCellDataAsByteArray(int col)
        {
            if (col >= columnHeaderCells.Count)
            {
                return null;
            }

            decimal val = columnHeaderCells[col].CellValue;

            return new byte[] { (byte)val };
        }

        /// <summary>
        /// Scales the column header value by 10 to the power of columnHeaderDecimalPlaces before
        /// the Int16 conversion. Example: 0.75 with 2 places gives 75.
        /// </summary>
        public byte[] Int16ExportColumnHeaderCellDataAsByteArray(int col)
        {
            if (col >= columnHeaderCells.Count)
            {
                return null;
            }

            decimal val = columnHeaderCells[col].CellValue;

            decimal decPlaces = 1;

            for (int n = 0; n < columnHeaderDecimalPlaces; n++)
            {
                decPlaces *= 10;
            }

            val *= decPlaces;

            return BitConverter.GetBytes((Int16)val);
        }

        public byte[] UInt16ExportColumnHeaderCellDataAsByteArray(int col)
        {
            if (col >= columnHeaderCells.Count)
            {
                return null;
            }

            decimal val = columnHeaderCells[col].CellValue;

            decimal decPlaces = 1;

            for (int n = 0; n < columnHeaderDecimalPlaces; n++)
            {
                decPlaces *= 10;
            }

            val *= decPlaces;

            return BitConverter.GetBytes((UInt16)val);
        }

        public byte[] Int32ExportColumnHeaderCellDataAsByteArray(int col)
        {
            if (col >= columnHeaderCells.Count)
            {
                return null;
            }

            decimal val = columnHeaderCells[col].CellValue;

            decimal decPlaces = 1;

            for (int n = 0; n < columnHeaderDecimalPlaces; n++)
            {
                decPlaces *= 10;
            }

            val *= decPlaces;

            return BitConverter.GetBytes((Int32)val);
        }

        public byte[] UInt32ExportColumnHeaderCellDataAsByteArray(int col)
        {
            if (col >= columnHeaderCells.Count)
            {
                return null;
            }

            decimal val = columnHeaderCells[col].CellValue;

            decimal decPlaces = 1;

            for (int n = 0; n < columnHeaderDecimalPlaces; n++)
            {
                decPlaces *= 10;
            }

            val *= decPlaces;

            return BitConverter.GetBytes((UInt32)val);
        }

        /// <summary>
        /// Copies the selected cells as text with tabs between cells and a new line between rows.
        /// The row breaks depend on selectedCellList being grouped by row. Example: cells valued 1
        /// and 2 in one row and 3 in the next give "1\t2", a new line, then "3".
        /// </summary>
        private void CopySelectedCellsToClipBoard()
        {
            // Header paste stays disabled after a copy of grid cells, so the grid data just copied
            // cannot be pasted into the header rows.
            menuItemColumnHeaderPaste.Enabled = false;
            menuItemRowHeaderPaste.Enabled = false;

            if (SelectedCells.Count == 0)
            {
                System.Windows.Forms.MessageBox.Show("No table cells selected!", "Information...",
                MessageBoxButtons.OK, MessageBoxIcon.Information);

                return;
            }

            StringBuilder sb = new StringBuilder();
            string lineText = "";

            for (int n = 0; n < selectedCellList.Count; n++)
            {
                // The last cell ends the text with no trailing tab or new line.
                if (selectedCellList.Count == 1 || n == selectedCellList.Count - 1)
                {
                    lineText = selectedCellList[n].CellValue.ToString();

                    sb.Append(lineText);
                }
                else
                {
                    // A change of Row between this cell and the next is what ends a line.
                    if (selectedCellList[n].Row != selectedCellList[n + 1].Row)
                    {
                        lineText = selectedCellList[n].CellValue.ToString();
                        sb.Append(lineText);
                        sb.AppendLine();
                    }
                    else
                    {
                        lineText = selectedCellList[n].CellValue.ToString();
                        lineText += "\t";
                        sb.Append(lineText);
                    }
                }
            }

            byte[] byteArray = System.Text.Encoding.Default.GetBytes(sb.ToString());

            System.IO.MemoryStream ms = new System.IO.MemoryStream(byteArray);

            DataObject dao = new DataObject();

            // The same stream is stored under two spellings of the CSV format name, and the text
            // is also stored as plain text. Passing true to SetDataObject keeps the data on the
            // clipboard after the application exits.
            dao.SetData("CSV", ms);
            dao.SetData("Csv", ms);
            dao.SetText(sb.ToString());

            Clipboard.SetDataObject(dao, true);
        }

        /// <summary>
        /// Tries comma-separated parsing first and then tab-separated. Tab data such as "1\t2"
        /// parsed on commas yields a single field that does not parse as a decimal, so every row is
        /// dropped and the tab pass runs.
        /// </summary>
        private void PasteClipboardData()
        {
            bool ok = ParseClipboardData(',');

            if (!ok)
            {
                ok = ParseClipboardData('\t');
            }

            if (!ok)
            {
                return;
            }

            PasteDataToGrid();

            InvalidateAllPanels();
        }

        /// <summary>
        /// Reads the CSV clipboard stream as UTF-8, splits it into lines and then into fields, and
        /// keeps only rows whose first field parses as a decimal. It stores the surviving rows in
        /// parsedData and the row and column counts for PasteDataToGrid. Returns false when there
        /// is no CSV stream, when no rows survive, or on any exception.
        /// </summary>
        private bool ParseClipboardData(char seperator)
        {
            try
            {
                IDataObject iData = System.Windows.Forms.Clipboard.GetDataObject();

                System.IO.Stream stream = (System.IO.Stream)iData.GetData(DataFormats.CommaSeparatedValue);

                UTF8Encoding encoding = new UTF8Encoding();

                if (stream != null)
                {
                    StreamReader sr = new StreamReader(stream, encoding);

                    string content = sr.ReadToEnd();

                    string[] data = content.Split(new string[] { Environment.NewLine, "\r\n" }, StringSplitOptions.None);

                    parsedData = ReadCsv(data, seperator);

                    int n = 0;

                    while (n < parsedData.Count)
                    {
                        if (parsedData[n].Count > 0)
                        {
                            string str = parsedData[n][0];

                            decimal result = 0;

                            bool ok = decimal.TryParse(str, out result);

                            // After a removal, the scan starts again from the first row. Rows that
                            // passed are simply checked again, so the result matches a single
                            // filtering pass.
                            if (!ok)
                            {
                                parsedData.RemoveAt(n);
                                n = 0;
                            }
                            else
                            {
                                n++;
                            }
                        }
                        else
                        {
                            parsedData.RemoveAt(n);
                            n = 0;
                        }
                    }

                    if (parsedData.Count > 0)
                    {
                        numberOfRowsInClipboardData = parsedData.Count;

                        // The column count comes from the first row. ReadCsv has already dropped
                        // rows whose field count differs from that row.
                        List<string> items = parsedData[0];

                        numberOfColumnsInClipboardData = items.Count;
                    }
                    else
                    {
                        numberOfRowsInClipboardData = 0;
                        numberOfColumnsInClipboardData = 0;

                        return false;
                    }

                    return true;
                }
                else
                {
                    parsedData = null;

                    return false;
                }
            }
            catch
            {
                parsedData = null;

                return false;
            }
        }

        /// <summary>
        /// Writes the parsed clipboard values into the grid, column by column, starting at the
        /// selected cell. Targets past the last row or column are skipped, and fields that do not
        /// parse keep the old cell value. Example: a 3-row by 2-column paste at column 2, row 5 of
        /// a 4-column grid writes columns 2 and 3, rows 5 to 7.
        /// </summary>
        private void PasteDataToGrid()
        {
            if (parsedData == null)
            {
                System.Windows.Forms.MessageBox.Show("Error - no valid clipboard data", "Data error...",
                        MessageBoxButtons.OK, MessageBoxIcon.Error);

                return;
            }

            // The undo snapshot is taken before any cell is written, so one undo reverts the whole
            // paste.
            SetUndoList();

            try
            {
                NumericCell cell = SelectedCell;

                if (cell == null)
                {
                    return;
                }

                int nextCol = cell.Column;
                int nextRow = cell.Row;

                NumericCellColumn col = null;

                for (int n = 0; n < numberOfColumnsInClipboardData; n++)
                {
                    if (nextCol < gridColumns.Count)
                    {
                        col = gridColumns[nextCol];
                    }
                    else
                    {
                        col = null;
                    }

                    // Every clipboard column starts again at the selected cell's row.
                    nextRow = cell.Row;

                    for (int r = 0; r < numberOfRowsInClipboardData; r++)
                    {
                        if (r < parsedData.Count && n < parsedData[r].Count)
                        {
                            string str = parsedData[r][n];

                            decimal result = 0;

                            bool ok = decimal.TryParse(str, out result);

                            if (ok == true)
                            {
                                if (col != null)
                                {
                                    if (nextRow < col.NumericCellList.Count)
                                    {
                                        NumericCell nextCell = col.NumericCellList[nextRow];

                                        SetCellValue(new Point(nextCell.Column, nextCell.Row), result);
                                    }
                                }
                            }
                        }

                        nextRow++;
                    }

                    nextCol++;
                }
            }
            catch
            {
                System.Windows.Forms.MessageBox.Show("Error - pasting data from clipboard.", "Data error...",
                  MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Splits each line into fields at the separator, ignoring separators inside double quotes.
        /// Quotes are tracked by counting them, so an odd count means the position is inside a
        /// quoted field. Fields equal to the two characters backslash and zero are left out.
        /// </summary>
        private List<List<string>> ReadCsv(string[] data, char separator)
        {
            List<List<string>> table = new List<List<string>>();

            int quotes;
            int lastPos;
            int pos;
            List<string> line;
            char c;
            string str1, str2;

            foreach (string row in data)
            {
                quotes = 0;
                lastPos = 0;

                pos = 0;
                line = new List<string>();

                foreach (char ch in row)
                {
                    c = ch;

                    if (c == '"')
                    {
                        quotes++;
                    }
                    else if (c == separator && quotes % 2 == 0)
                    {
                        str1 = trimQuotes(row.Substring(lastPos, pos - lastPos));

                        if (str1 != "\\0")
                        {
                            line.Add(str1);
                        }

                        lastPos = pos + 1;
                    }

                    pos++;
                }

                // The text after the last separator becomes the final field only if it is not
                // empty. A line ending in a separator therefore gets no empty trailing field, and
                // an empty line gives an empty list.
                if (lastPos != pos)
                {
                    str2 = trimQuotes(row.Substring(lastPos, pos - lastPos));

                    if (str2 != "\\0")
                    {
                        line.Add(str2);
                    }
                }

                table.Add(line);

                // Any line whose field count differs from the first line is dropped at once.
                // Example: "1,2,3" followed by "4,5" keeps only the first. If the first line is
                // empty, every non-empty line after it is dropped.
                if (table.Count > 1)
                {
                    if (table[0].Count != table[table.Count - 1].Count)
                    {
                        table.RemoveAt(table.Count - 1);
                    }
                }
            }

            return table;
        }

        /// <summary>
        /// Strips one surrounding pair of quotes when the text starts with a quote and has more
        /// than two characters, then turns doubled quotes into single ones. Example: "a,b" inside
        /// quotes becomes a,b. Text that is exactly two quote characters goes to the last branch
        /// and becomes one quote.
        /// </summary>
        private string trimQuotes(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }
            else if (text[0] == '"' && text.Length > 2)
            {
                return text.Substring(1, text.Length - 2).Replace("\"\"", "\"");
            }
            else
            {
                return text.Replace("\"\"", "\"");
            }
        }

        private byte[] GetBytes(string str)
        {
            return System.Text.Encoding.ASCII.GetBytes(str);
        }

        private string GetString(byte[] bytes)
        {
            return System.Text.Encoding.ASCII.GetString(bytes);
        }

        /// <summary>
        /// Removes every NUL character in the decoded text, not only trailing padding.
        /// </summary>
        private string GetStringTrimZero(byte[] bytes)
        {
            string str = System.Text.Encoding.ASCII.GetString(bytes);

            str = str.Replace("\0", "");

            return str;
        }
  
        /// <summary>
        /// Pushes a snapshot of all headers and cells onto the undo stack, made with CloneUndo.
        /// undoPtr counts the filled levels and is the next slot to write. When the stack is full,
        /// the oldest level is dropped by shifting the others down. GetUndoList pops from the same
        /// slots.
        /// </summary>
        public void SetUndoList()
        {
            int nColumns = columnHeaderCells.Count;
            int nRows = rowHeaderCells.Count;

            // An empty grid, or header and data lists that do not match, cannot be snapshotted
            // consistently, so every undo level is discarded instead.
            if (nColumns <= 0 || nRows <= 0 || nColumns != gridColumns.Count)
            {
                for (int n = 0; n < numberOfUndoLevels; n++)
                {
                    columnUndoList[n].Clear();
                    rowUndoList[n].Clear();
                    gridUndoList[n].Clear();
                    undoPtr = 0;
                }

                return;
            }

            // Example: with 3 levels and undoPtr 3, levels 1 and 2 are deep-copied into 0 and 1,
            // and undoPtr drops to 2. The new snapshot goes into slot 2, and undoPtr returns to 3.
            if (undoPtr == gridUndoList.Length)
            {
                for (int n = 0; n < gridUndoList.Length - 1; n++)
                {
                    columnUndoList[n] = BinarySerializationDeepCopy.ExtObject.DeepCopy<List<NumericCell>>(columnUndoList[n + 1]);
                    rowUndoList[n] = BinarySerializationDeepCopy.ExtObject.DeepCopy<List<NumericCell>>(rowUndoList[n + 1]);
                    gridUndoList[n] = BinarySerializationDeepCopy.ExtObject.DeepCopy<List<List<NumericCell>>>(gridUndoList[n + 1]);
                }

                undoPtr--;
            }

            columnUndoList[undoPtr].Clear();
            rowUndoList[undoPtr].Clear();
            gridUndoList[undoPtr].Clear();

            // The loop variable is named col but steps over row headers.
            for (int col = 0; col < rowHeaderCells.Count; col++)
            {
                NumericCell nc = rowHeaderCells[col].CloneUndo();

                rowUndoList[undoPtr].Add(nc);
            }
  
            for (int col = 0; col < gridColumns.Count; col++)
            {
                NumericCell nc = columnHeaderCells[col].CloneUndo();

                columnUndoList[undoPtr].Add(nc);

                List<NumericCell> list = new List<NumericCell>();

                for (int row = 0; row < gridColumns[col].NumericCellList.Count; row++)
                {
                    NumericCell ncg = gridColumns[col].NumericCellList[row].CloneUndo();

                    list.Add(ncg);
                }

                gridUndoList[undoPtr].Add(list);
            }

            if (undoPtr < gridUndoList.Length)
            {
                undoPtr++;
            }

            buttonUndo.Enabled = true;
        }

        /// <summary>
        /// Restores the most recent snapshot and moves undoPtr back to that slot, so the next
        /// SetUndoList overwrites it. The restored header cells and per-column lists are the
        /// objects held in the slot, not copies. Calling it with no snapshot leaves undoPtr at 0
        /// and changes nothing.
        /// </summary>
        public void GetUndoList()
        {
            undoPtr--;

            if (undoPtr < 0)
            {
                undoPtr = 0;
                return;
            }

            columnHeaderCells.Clear();
            rowHeaderCells.Clear();

            gridColumns.Clear();

            foreach (NumericCell cell in columnUndoList[undoPtr])
            {
                columnHeaderCells.Add(cell);
            }


            foreach (NumericCell cell in rowUndoList[undoPtr])
            {
                rowHeaderCells.Add(cell);
            }

            NumericCellColumn ncc;

            for (int col = 0; col < gridUndoList[undoPtr].Count; col++)
            {
                ncc = new NumericCellColumn();

                ncc.NumericCellList = gridUndoList[undoPtr][col];

                gridColumns.Add(ncc);
            }

            // The count fields are taken from the restored lists so that later resizes and edits
            // work from the restored size.
            columns = columnHeaderCells.Count;
            rows = rowHeaderCells.Count;

            DeselectEntireGrid();

            // Disables the undo button once no earlier snapshot remains.
            if (undoPtr == 0)
            {
                buttonUndo.Enabled = false;
            }
        }

        /// <summary>
        /// Counts column headers whose Selected flag is set.
        /// </summary>
        private int GetSelectedColumnCount()
        {
            int nSelected = 0;

            for (int col = 0; col < columnHeaderCells.Count; col++)
            {
                if (columnHeaderCells[col].Selected == true)
                {
                    nSelected++;
                }
            }

            return nSelected;
        }

        /// <summary>
        /// Returns the index of the first selected column header, or -1 when none is selected.
        /// </summary>
        private int GetFirstSelectedColumn()
        {
            for (int col = 0; col < columnHeaderCells.Count; col++)
            {
                if (columnHeaderCells[col].Selected == true)
                {
                    return col;
                }
            }

            return -1;
        }
    }
}
