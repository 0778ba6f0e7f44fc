/*
 * Handles selection, keyboard navigation and in-place numeric editing for the grid, plus mouse
 * handling on the corner header and column header panels. Selection lives as a Selected flag on
 * each cell. BuildSelectionList gathers those flags into selectedCellList, sorted by row then
 * column, and SelectedCell and SelectedCells read it from there. Keyboard ranges use two points:
 * cellSelectStart is the anchor and cellKeySelect is the moving end, with -1 marking a cleared
 * range after Escape. Keys reach GridKeyDown through OnKeyDown, and typed digits, '.' and '-'
 * reach AddKeyToString through OnKeyPress, which opens an edit on the first selected cell if none
 * is open. DeselectEntireGrid calls StopEditingCell, so any full deselect also commits a pending
 * edit.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace ValroVio
{
	public partial class JalbevelDataGrid : Control
	{
		/// <summary>
		/// Marks the given cell (the column header cell when called from the header panel) and
		/// every data cell of the column it names as selected, then repaints. cell.Column indexes
		/// gridColumns, so it must lie in 0..gridColumns.Count-1.
		/// </summary>
		private void SelectEntireColumn(NumericCell cell)
		{
			cell.Selected = true;
			NumericCellColumn gridCol = this.gridColumns[cell.Column];
			for (int x = 0; x < gridCol.NumericCellList.Count; ++x)
			{
				gridCol.NumericCellList[x].Selected = true;
			}
			this.InvalidateAllPanels();
		}

		/// <summary>
		/// Mirror of SelectEntireColumn: clears the flag on the given cell and on every data cell
		/// of its column, then repaints.
		/// </summary>
		private void DeselectEntireColumn(NumericCell cell)
		{
			cell.Selected = false;
			NumericCellColumn gridCol = this.gridColumns[cell.Column];
			for (int x = 0; x < gridCol.NumericCellList.Count; ++x)
			{
				gridCol.NumericCellList[x].Selected = false;
			}
			this.InvalidateAllPanels();
		}

		/// <summary>
		/// Counts only row header cells with Selected set; data cells are not looked at, so a range
		/// made with Shift+arrows counts as zero rows here.
		/// </summary>
		private int GetSelectedRowCount()
		{
			int count = 0;
			for (int x = 0; x < this.rowHeaderCells.Count; ++x)
			{
				if (this.rowHeaderCells[x].Selected)
				{
					++count;
				}
			}
			return count;
		}

		/// <summary>
		/// Returns the index in rowHeaderCells of the first selected row header, or -1 when none is
		/// selected.
		/// </summary>
		private int GetFirstSelectedRow()
		{
			for (int x = 0; x < this.rowHeaderCells.Count; ++x)
			{
				if (this.rowHeaderCells[x].Selected)
				{
					return x;
				}
			}
			return -1;
		}

		/// <summary>
		/// Selects the given cell and the cell at the same row index in every column, then
		/// repaints. Each column's NumericCellList must hold at least cell.Row + 1 entries or the
		/// indexer throws.
		/// </summary>
		private void SelectEntireRow(NumericCell cell)
		{
			cell.Selected = true;
			int rowTemp = cell.Row;
			foreach (NumericCellColumn col in this.gridColumns)
			{
				col.NumericCellList[rowTemp].Selected = true;
			}
			this.InvalidateAllPanels();
		}

		/// <summary>
		/// Clears the given cell and the cell at index cell.Row in every column, then repaints.
		/// </summary>
		private void DeselectEntireRow(NumericCell cell)
		{
			cell.Selected = false;
			int rowTemp = cell.Row;
			foreach (NumericCellColumn col in this.gridColumns)
			{
				col.NumericCellList[rowTemp].Selected = false;
			}
			this.InvalidateAllPanels();
		}


		/// <summary>
		/// Sets Selected on every header cell and every data cell. No repaint happens here; the
		/// caller invalidates the panels.
		/// </summary>
		private void SelectEntireGrid()
		{
			foreach(NumericCell chcell in this.columnHeaderCells)
			{
				chcell.Selected = true;
			}
			foreach(NumericCell rhcell in this.rowHeaderCells)
			{
				rhcell.Selected = true;
			}

			foreach(NumericCellColumn gridCol in this.gridColumns)
			{
				foreach(NumericCell cell in gridCol.NumericCellList)
				{
					cell.Selected = true;
				}
			}
		}

		/// <summary>
		/// Clears Selected on all header and data cells, then commits any open edit through
		/// StopEditingCell. Every move and range method starts with this call, so moving off an
		/// edited cell saves its text before the new cell is chosen.
		/// </summary>
		private void DeselectEntireGrid()
		{
			foreach (NumericCell chcell in this.columnHeaderCells)
			{
				chcell.Selected = false;
			}
			foreach (NumericCell rhcell in this.rowHeaderCells)
			{
				rhcell.Selected = false;
			}

			foreach (NumericCellColumn gridCol in this.gridColumns)
			{
				foreach (NumericCell cell in gridCol.NumericCellList)
				{
					cell.Selected = false;
				}
			}
			this.StopEditingCell();
		}

		/// <summary>
		/// Replaces the selection with the rectangle spanned by two corners given as (column, row).
		/// The corners are put in order first: start (3,1) and end (1,4) select columns 1 to 3 and
		/// rows 1 to 4, twelve cells. Only data cells are flagged, header cells stay cleared, and
		/// no repaint is done here.
		/// </summary>
		private void SelectCells(int startX, int startY, int endX, int endY)
		{
			this.DeselectEntireGrid();
			int xFrom = 0;
			int xTo = 0;
			if (startX == endX)
			{
				xFrom = startX;
				xTo = xFrom;
			}
			else if (startX < endX)
			{
				xFrom = startX;
				xTo = endX;
			}
			else if (startX > endX)
			{
				xFrom = endX;
				xTo = startX;
			}

			int yFrom = 0;
			int yTo = 0;
			if (startY == endY)
			{
				yFrom = startY;
				yTo = yFrom;
			}
			else if (startY < endY)
			{
				yFrom = startY;
				yTo = endY;
			}
			else if (startY > endY)
			{
				yFrom = endY;
				yTo = startY;
			}

			// Both bounds are inclusive; x indexes gridColumns and y indexes that column's cell
			// list.
			for (int x = xFrom; x <=xTo; ++x)
			{
				NumericCellColumn numcol = this.gridColumns[x];
				for (int y = yFrom; y <= yTo; ++y)
				{
					numcol.NumericCellList[y].Selected=true;
				}
			}
		}

		[Browsable(false)]
		public NumericCell SelectedCell
		{
			// Each read rebuilds the selection list with a full pass over the grid. The result is
			// the selected cell with the lowest row, leftmost within that row, or null when
			// nothing is selected.
			get
			{
				BuildSelectionList();
				if (selectedCellList.Count > 0)
				{
					selectedCell = this.selectedCellList[0];
				}
				else
				{
					selectedCell = null;
				}
				return selectedCell;
			}
		}

		[Browsable(false)]
		public List<NumericCell> SelectedCells
		{
			// Returns the field itself, which the next BuildSelectionList empties and replaces, so
			// read from it before asking for the selection again.
			get
			{
				BuildSelectionList();
				return this.selectedCellList;
			}
		}

		/// <summary>
		/// Scans every data cell column by column and keeps the selected ones, then sorts them.
		/// Header cells are never included.
		/// </summary>
		private void BuildSelectionList()
		{
			//build a list of selected cells.
			this.selectedCellList.Clear();
			for (int x = 0; x < this.gridColumns.Count; ++x)
			{
				NumericCellColumn ncolumn = this.gridColumns[x];
				for (int y = 0; y < ncolumn.NumericCellList.Count; ++y)
				{
					if (ncolumn.NumericCellList[y].Selected)
					{
						this.selectedCellList.Add(ncolumn.NumericCellList[y]);
					}
				}
			}

			// now sort the selected cell list
			List<NumericCell> sortedCellsByColumns = this.selectedCellList.OrderBy(b => b.Column).ToList();
			// OrderBy is a stable sort, so sorting by column and then by row orders the list by
			// row with ties kept in column order. Cells at (col 2,row 0), (col 0,row 1) and (col
			// 1,row 0) come out as (1,0), (2,0), (0,1).
			List<NumericCell> sortedCellsByColumnRows = sortedCellsByColumns.OrderBy(c => c.Row).ToList();
			// The field now points at a new list. The object it held before was cleared and
			// refilled above, unsorted, so a list a caller got earlier no longer matches.
			this.selectedCellList = sortedCellsByColumnRows;
		}

		/// <summary>
		/// Returns the width of the span of selected columns, not the number of selected cells.
		/// With cells selected only in columns 2 and 5 the answer is 5 - 2 + 1 = 4. An empty
		/// selection gives 0.
		/// </summary>
		public int SelectedColumns()
		{
			BuildSelectionList();
			if (this.selectedCellList.Count == 0)
				return 0;

			// for multi cell selection get the minimum and maximums
			int minX = Int32.MaxValue;
			// Starting at 0 works because column indices index lists and so are never negative.
			int maxX = 0;
			foreach (NumericCell cell in this.selectedCellList)
			{
				if (cell.Column < minX)
				{
					minX = cell.Column;
				}
				if (cell.Column > maxX)
				{
					maxX = cell.Column;
				}
			}

			return maxX - minX + 1;
		}

		/// <summary>
		/// Same span calculation over rows: rows 3 through 7 give 5, even if some rows in between
		/// hold no selected cell.
		/// </summary>
		public int SelectedRows()
		{
			BuildSelectionList();
			if (this.selectedCellList.Count == 0)
				return 0;

			// for multi cell selection get the minimum and maximums
			int minY = Int32.MaxValue;
			int maxY = 0;
			foreach (NumericCell cell in this.selectedCellList)
			{
				if (cell.Row < minY)
				{
					minY = cell.Row;
				}
				if (cell.Row > maxY)
				{
					maxY = cell.Row;
				}
			}
			return maxY - minY + 1;
		}

		/// <summary>
		/// Returns the first row header cell with Selected set, or null. A selection of data cells
		/// alone gives null.
		/// </summary>
		private NumericCell GetFirstSelectedRowHeaderCell()
		{
			foreach(NumericCell cell in this.rowHeaderCells)
			{
				if (cell.Selected)
				{
					return cell;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the first column header cell with Selected set, or null when no column header is
		/// flagged.
		/// </summary>
		private NumericCell GetFirstSelectedColumnHeaderCell()
		{
			foreach(NumericCell cell in this.columnHeaderCells)
			{
				if (cell.Selected)
				{
					return cell;
				}
			}
			return null;
		}

		/// <summary>
		/// Plain Up arrow. It returns false and changes nothing when nothing is selected or the
		/// first selected cell is already in row 0. Otherwise the selection collapses to one cell
		/// and both keyboard points are set to it. The row test uses SelectedCell, not the moving
		/// end of a range.
		/// </summary>
		private bool MoveSelectedCellUp()
		{
			if (SelectedCell != null)
			{
				// cellTemp is built from SelectedCell only to read its row and column. The cell
				// that gets selected is fetched from gridColumns in both branches, so the flag
				// lands on the grid's own object.
				NumericCell cellTemp = new NumericCell(SelectedCell);
				if (cellTemp.Row > 0)
				{
					DeselectEntireGrid();
					// When a shift-extended range exists (anchor and moving end differ, and the
					// end is not the -1 that Escape leaves), a plain arrow collapses the selection
					// onto the moving end cell instead of stepping one row.
					if (!Equals(this.cellSelectStart, this.cellKeySelect) && this.cellKeySelect.X >= 0)
					{
						cellTemp = this.gridColumns[this.cellKeySelect.X].NumericCellList[this.cellKeySelect.Y];
					}
					else
					{
						int newRow = cellTemp.Row - 1;
						cellTemp = gridColumns[cellTemp.Column].NumericCellList[newRow];
					}
					// Adding the cell directly keeps selectedCellList in step without waiting for
					// the next BuildSelectionList.
					cellTemp.Selected = true;
					this.selectedCellList.Clear();
					this.selectedCellList.Add(cellTemp);
					// Anchor and moving end now coincide, so a later Shift+arrow starts a new
					// range from this cell.
					this.cellSelectStart.X = cellTemp.Column;
					this.cellSelectStart.Y = cellTemp.Row;
					this.cellKeySelect.X = cellTemp.Column;
					this.cellKeySelect.Y = cellTemp.Row;
					Rectangle rect = cellTemp.MouseHitArea;
					// scroll the panel to keep the cell in view
					if (rect.Y < this.gridPanel.ClientRectangle.Y + -1*this.gridPanel.AutoScrollPosition.Y)
					{
						Point p = new Point();
						p.X = -1 * this.gridPanel.AutoScrollPosition.X;
						p.Y = -1 * this.gridPanel.AutoScrollPosition.Y - this.cellSize.Height;
						this.gridPanel.AutoScrollPosition = p;
					}
					return true;
				}
				else
				{
					return false;
				}
			}
			else
			{
				return false;
			}
		}

		// moves the highlighted cell around using the keyboard.
		private bool MoveSelectedCellDown()
		{
			// Plain Down arrow, mirroring MoveSelectedCellUp. The bound is the last row of the
			// first selected cell's column.
			if (SelectedCell != null)
			{
				NumericCell cellTemp = new NumericCell(SelectedCell);
				if (cellTemp.Row < gridColumns[cellTemp.Column].NumericCellList.Count - 1)
				{
					DeselectEntireGrid();
					// need to check the selected cell index. It might not be the one that the
					// keyboard selection start is.
					// Since the key vars are different from the selected cell need to make sure
					//to set them to the selected cell as well.
					if (!Equals(this.cellSelectStart, this.cellKeySelect) && this.cellKeySelect.X >= 0)
					{
						cellTemp = this.gridColumns[this.cellKeySelect.X].NumericCellList[this.cellKeySelect.Y];
					}
					else
					{
						int newRow = cellTemp.Row + 1;
						cellTemp = gridColumns[cellTemp.Column].NumericCellList[newRow];
					}
					cellTemp.Selected = true;
					this.selectedCellList.Clear();
					this.selectedCellList.Add(cellTemp);
					this.cellSelectStart.X = cellTemp.Column;
					this.cellSelectStart.Y = cellTemp.Row;
					this.cellKeySelect.X = cellTemp.Column;
					this.cellKeySelect.Y = cellTemp.Row;
					Rectangle rect = cellTemp.MouseHitArea;
					// scroll the panel to keep the cell in view
					if (rect.Y + cellTemp.MouseHitArea.Height > this.gridPanel.Height + -1 * this.gridPanel.AutoScrollPosition.Y)
					{
						Point p = new Point();
						p.X = -1 * this.gridPanel.AutoScrollPosition.X;
						p.Y = -1 * this.gridPanel.AutoScrollPosition.Y + this.cellSize.Height;
						this.gridPanel.AutoScrollPosition = p;
					}
					return true;
				}
				else
				{
					return false;
				}
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Plain Right arrow, also used by Tab. With no extended range it steps one column right in
		/// the same row. With a range, newColumn comes from the moving end, so the selection
		/// collapses onto that cell rather than stepping past it.
		/// </summary>
		private bool MoveSelectedCellRight()
		{
			if (SelectedCell != null)
			{
				NumericCell cellTemp = new NumericCell(SelectedCell);
				// The bound uses the first selected cell's column, so a range whose first cell is
				// in the last column returns false here.
				if (cellTemp.Column < gridColumns.Count - 1)
				{
					DeselectEntireGrid();
					// need to check the selected cell index. It might not be the one that the
					// keyboard selection start is.
					int newColumn = cellTemp.Column + 1;
					if (!Equals(this.cellSelectStart, this.cellKeySelect) && this.cellKeySelect.X >= 0)
					{
						cellTemp = this.gridColumns[this.cellKeySelect.X].NumericCellList[this.cellKeySelect.Y];
						newColumn = this.cellKeySelect.X;
					}
					NumericCellColumn col = this.gridColumns[newColumn];
					// The row comes from cellTemp, which is the moving end when a range exists and
					// the first selected cell otherwise.
					cellTemp = col.NumericCellList[cellTemp.Row];
					cellTemp.Selected = true;
					this.selectedCellList.Clear();
					this.selectedCellList.Add(cellTemp);
					this.cellSelectStart.X = cellTemp.Column;
					this.cellSelectStart.Y = cellTemp.Row;
					this.cellKeySelect.X = cellTemp.Column;
					this.cellKeySelect.Y = cellTemp.Row;
					Rectangle rect = cellTemp.MouseHitArea;
					// scroll the panel to keep the cell in view
					if (rect.X + cellTemp.MouseHitArea.Width > this.gridPanel.Width + -1 * this.gridPanel.AutoScrollPosition.X)
					{
						int colWidth = this.cellSize.Width;
						Point p = new Point
						{
							X = -1 * this.gridPanel.AutoScrollPosition.X + colWidth,
							Y = -1 * this.gridPanel.AutoScrollPosition.Y
						};
						this.gridPanel.AutoScrollPosition = p;
					}
					return true;
				}
				else
				{
					return false;
				}
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Plain Left arrow, mirroring MoveSelectedCellRight. It does nothing when the first
		/// selected cell is in column 0.
		/// </summary>
		private bool MoveSelectedCellLeft()
		{
			if (SelectedCell != null)
			{
				NumericCell cellTemp = new NumericCell(SelectedCell);
				int column = 0;
				if (cellTemp.Column > column)
				{
					DeselectEntireGrid();
					int newColumn = cellTemp.Column - 1;
					if (!Equals(this.cellSelectStart, this.cellKeySelect) && this.cellKeySelect.X >= 0)
					{
						cellTemp = this.gridColumns[this.cellKeySelect.X].NumericCellList[this.cellKeySelect.Y];
						newColumn = this.cellKeySelect.X;
					}
					NumericCellColumn col = this.gridColumns[newColumn];
					cellTemp = col.NumericCellList[cellTemp.Row];
					cellTemp.Selected = true;
					this.selectedCellList.Clear();
					this.selectedCellList.Add(cellTemp);
					this.cellSelectStart.X = cellTemp.Column;
					this.cellSelectStart.Y = cellTemp.Row;
					this.cellKeySelect.X = cellTemp.Column;
					this.cellKeySelect.Y = cellTemp.Row;
					Rectangle rect = cellTemp.MouseHitArea;
					// scroll the panel to keep the cell in view
					if (rect.X < this.gridPanel.ClientRectangle.X + -1 * this.gridPanel.AutoScrollPosition.X)
					{
						int colWidth = this.cellSize.Width;
						Point p = new Point
						{
							X = -1 * this.gridPanel.AutoScrollPosition.X - colWidth,
							Y = -1 * this.gridPanel.AutoScrollPosition.Y
						};
						this.gridPanel.AutoScrollPosition = p;
					}
					return true;
				}
				else
				{
					return false;
				}
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Shift+Up moves only the moving end, cellKeySelect, one row up and reselects the
		/// rectangle between it and the anchor. A negative cellKeySelect, left by Escape, blocks
		/// the move until a plain arrow or header click sets it again. With anchor and end at
		/// (2,5), two presses give end (2,3) and rows 3 to 5 of column 2 selected.
		/// </summary>
		private bool MoveSelectionCellUp()
		{
			if (SelectedCell != null && this.cellKeySelect.Y >= 0)
			{
				NumericCell cellTemp = new NumericCell(SelectedCell);
				// this is where the shift select originated from so start from it rather than selected cell
				if (cellKeySelect.Y > 0)
				{
					DeselectEntireGrid();
					this.cellKeySelect.Y = this.cellKeySelect.Y - 1;
					cellTemp = gridColumns[this.cellKeySelect.X].NumericCellList[this.cellKeySelect.Y];
					cellTemp.Selected = true;
					// SelectCells deselects the grid again and flags the whole rectangle, which
					// includes cellTemp.
					SelectCells(this.cellSelectStart.X, this.cellSelectStart.Y, cellTemp.Column, cellTemp.Row);
					Rectangle rect = cellTemp.MouseHitArea;
					// scroll the panel to keep the cell in view
					if (rect.Y < this.gridPanel.ClientRectangle.Y + -1 * this.gridPanel.AutoScrollPosition.Y)
					{
						Point p = new Point();
						p.X = -1 * this.gridPanel.AutoScrollPosition.X;
						p.Y = -1 * this.gridPanel.AutoScrollPosition.Y - this.cellSize.Height;
						this.gridPanel.AutoScrollPosition = p;
					}
					return true;
				}
				else
				{
					return false;
				}
			}
			else
			{
				return false;
			}
		}

		// moves the highlighted cell around using the keyboard.
		private bool MoveSelectionCellDown()
		{
			// Shift+Down moves the moving end one row down and reselects the rectangle from the
			// anchor. The bound is the last row of the first selected cell's column.
			if (SelectedCell != null && cellKeySelect.Y >= 0)
			{
				NumericCell cellTemp = new NumericCell(SelectedCell);
				if (cellKeySelect.Y < gridColumns[cellTemp.Column].NumericCellList.Count - 1)
				{
					DeselectEntireGrid();
					this.cellKeySelect.Y = this.cellKeySelect.Y + 1;
					cellTemp = gridColumns[this.cellKeySelect.X].NumericCellList[this.cellKeySelect.Y];
					cellTemp.Selected = true;
					SelectCells(this.cellSelectStart.X, this.cellSelectStart.Y, cellTemp.Column, cellTemp.Row);
					Rectangle rect = cellTemp.MouseHitArea;
					// scroll the panel to keep the cell in view
					if (rect.Y + cellTemp.MouseHitArea.Height > this.gridPanel.Height + -1 * this.gridPanel.AutoScrollPosition.Y)
					{
						Point p = new Point();
						p.X = -1 * this.gridPanel.AutoScrollPosition.X;
						p.Y = -1 * this.gridPanel.AutoScrollPosition.Y + this.cellSize.Height;
						this.gridPanel.AutoScrollPosition = p;
					}
					return true;
				}
				else
				{
					return false;
				}
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Shift+Right moves the moving end one column right, up to the last column, and reselects
		/// the rectangle. Anchor (1,0) with two presses gives end (3,0) and columns 1 to 3 of row
		/// 0.
		/// </summary>
		private bool MoveSelectionCellRight()
		{
			if (SelectedCell != null && cellKeySelect.X >= 0)
			{
				NumericCell cellTemp = new NumericCell(SelectedCell);
				if (cellKeySelect.X < gridColumns.Count - 1)
				{
					DeselectEntireGrid();
					this.cellKeySelect.X = this.cellKeySelect.X + 1;
					cellTemp = gridColumns[this.cellKeySelect.X].NumericCellList[this.cellKeySelect.Y];
					cellTemp.Selected = true;
					SelectCells(this.cellSelectStart.X, this.cellSelectStart.Y, cellTemp.Column, cellTemp.Row);
					Rectangle rect = cellTemp.MouseHitArea;
					// scroll the panel to keep the cell in view
					if (rect.X + cellTemp.MouseHitArea.Width > this.gridPanel.Width + -1 * this.gridPanel.AutoScrollPosition.X)
					{
						int colWidth = this.cellSize.Width;
						Point p = new Point();
						p.X = -1 * this.gridPanel.AutoScrollPosition.X + colWidth;
						p.Y = -1 * this.gridPanel.AutoScrollPosition.Y;
						this.gridPanel.AutoScrollPosition = p;
					}
					return true;
				}
				else
				{
					return false;
				}
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Shift+Left moves the moving end one column left, stopping at column 0. When the end
		/// passes the anchor the rectangle flips side: anchor (2,0) and end (1,0) select columns 1
		/// and 2.
		/// </summary>
		private bool MoveSelectionCellLeft()
		{
			if (SelectedCell != null && cellKeySelect.X >= 0)
			{
				NumericCell cellTemp = new NumericCell(SelectedCell);
				int column = 0;
				if (cellKeySelect.X > column)
				{
					DeselectEntireGrid();
					this.cellKeySelect.X = this.cellKeySelect.X - 1;
					cellTemp = gridColumns[this.cellKeySelect.X].NumericCellList[this.cellKeySelect.Y];
					cellTemp.Selected = true;
					SelectCells(this.cellSelectStart.X, this.cellSelectStart.Y, cellTemp.Column, cellTemp.Row);
					Rectangle rect = cellTemp.MouseHitArea;
					// scroll the panel to keep the cell in view
					if (rect.X < this.gridPanel.ClientRectangle.X + -1 * this.gridPanel.AutoScrollPosition.X)
					{
						int colWidth = this.cellSize.Width;
						Point p = new Point();
						p.X = -1 * this.gridPanel.AutoScrollPosition.X - colWidth;
						p.Y = -1 * this.gridPanel.AutoScrollPosition.Y;
						this.gridPanel.AutoScrollPosition = p;
					}
					return true;
				}
				else
				{
					return false;
				}
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Opens an edit on the cell. The edit text starts empty, so typed keys replace the stored
		/// value rather than adding to it. CharPtr -1 puts AddKeyToString in append mode.
		/// SetUndoList is called before any value changes, and Ctrl+Z calls GetUndoList.
		/// </summary>
		private void StartEditingCell(NumericCell cell)
		{
			cell.Editing = true;
			cell.Selected = true;
			this.editingCell = cell;
			editingCell.StringEditing = "";
			this.editingCell.CharPtr = -1;
			this.SetUndoList();
			this.InvalidateAllPanels();
		}

		/// <summary>
		/// Commits and closes the open edit, and does nothing when no cell is being edited. Header
		/// cells are written through their own setters, and the matching Grid...SetValue method is
		/// called only when its On... member is set. Data cells go through SetCellValue. Text
		/// "-12.5" stores -12.5, while "" or "-" fails to parse and the old value stays.
		/// </summary>
		private void StopEditingCell()
		{
			if (this.editingCell != null)
			{
				bool success = false;
				decimal val;
				// Text that does not parse as a decimal leaves the stored value untouched. The
				// cell leaves editing mode either way. The editor takes '.' as its only decimal
				// mark, so the text is read in the invariant culture.
				success = decimal.TryParse(this.editingCell.StringEditing, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out val);
				if (success)
				{
					if (this.editingCell.CellType == NumericCellType.ColumnHeaderCell)
					{
						SetColumnHeaderCellValue(this.editingCell.Column, val);
						if (this.OnGridColumnHeaderCellSetValue != null)
						{
							GridColumnHeaderCellSetValueArgs e = new GridColumnHeaderCellSetValueArgs();
							e.ColumnHeaderValue = GetColumnHeaderCellValue(this.editingCell.Column);
							e.DataColumn = this.gridColumns[this.editingCell.Column];
							this.GridColumnHeaderCellSetValue(e);
						}
					}
					else if (this.editingCell.CellType == NumericCellType.RowHeaderCell)
					{
						SetRowHeaderCellValue(this.editingCell.Row, val);
						if (this.OnGridRowHeaderCellSetValue != null)
						{
							GridRowHeaderCellSetValueArgs e = new GridRowHeaderCellSetValueArgs();
							e.RowHeaderValue = GetRowHeaderCellValue(this.editingCell.Row);
							e.DataCell = this.rowHeaderCells[this.editingCell.Row];
							this.GridRowHeaderCellSetValue(e);
						}
					}
					else
					{
						Point cellLocation = new Point();
						cellLocation.X = this.editingCell.Column;
						cellLocation.Y = this.editingCell.Row;

						SetCellValue(cellLocation, val);
					}
				}
				// The cell leaves editing mode even after a failed parse, so the typed text is
				// dropped.
				this.editingCell.Editing = false;
				this.editingCell = null;
			}
		}

		/// <summary>
		/// Handles the keys for editing the editing cell. Will only update valid entries for decimal values.
		/// </summary>
		private void AddKeyToString(char c)
		{
			
			if (this.editingCell != null)
			{
				// Only one '.' and one '-' are accepted; a second one returns early without a
				// repaint.
				if (c == '.')
				{
					// see if there is a prior '.'
					int pos = this.editingCell.StringEditing.IndexOf('.');
					if (pos > -1)
					{
						// cannot have more than 1 '.'. Do nothing
						return; 
					}
				}
				if (c == '-')
				{
					// see if there is a prior '-'
					int pos = this.editingCell.StringEditing.IndexOf('-');
					if (pos > -1)
					{
						// cannot have more than 1 '-'. Do nothing
						return;
					}
				}
				// CharPtr -1 appends. Otherwise CharPtr counts from the end of the text and the
				// key overwrites that character: for text "123", CharPtr 0 replaces the '3' and
				// CharPtr 2 replaces the '1'.
				if (this.editingCell.CharPtr == -1)
				{
					this.editingCell.StringEditing += c;
				}
				else if (this.editingCell.CharPtr >= 0 && this.editingCell.CharPtr < this.editingCell.StringEditing.Length)
				{
					//get the inverse character pointer
					int invChrPtr = this.editingCell.StringEditing.Length - 1 - this.editingCell.CharPtr;
					if (invChrPtr < 0)
					{
						invChrPtr = 0;
					}
					StringBuilder builder = new StringBuilder(this.editingCell.StringEditing);
					builder[invChrPtr] = c;
					this.editingCell.StringEditing = builder.ToString();
				}
				// special processing for a '-'
				if (c == '-' && this.editingCell.StringEditing.IndexOf('-') > -1)
				{
					// If the way the string is loaded, there will only be one '-'
					//see if there is a '-'. move it to the front if so
					int pos = this.editingCell.StringEditing.IndexOf('-');
					if (pos == 0)
					{
						// at the front
						this.InvalidateAllPanels();
						return;
					}
					this.editingCell.StringEditing = this.editingCell.StringEditing.Remove(pos);
					this.editingCell.StringEditing = this.editingCell.StringEditing.Insert(0, "-");
				}
			}
			else
			{
				//see if there is a selected cell
				// When no cell is being edited, the first key typed starts editing the top-left
				// selected cell. The recursive call then takes the editing branch with that key.
				NumericCell fromCell = this.SelectedCell;
				if (fromCell != null)
				{
					selectedCellList.Clear();
					selectedCellList.Add(fromCell);
					this.DeselectEntireGrid();
					this.StartEditingCell(fromCell);
					this.AddKeyToString(c);
				}
			}
			this.InvalidateAllPanels();
		}

		/// <summary>
		/// Only digits, '.' and '-' are fed to the editor and marked handled; every other character
		/// passes through untouched.
		/// </summary>
		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			base.OnKeyPress(e);

			if (char.IsDigit(e.KeyChar))
			{
				this.AddKeyToString(e.KeyChar);
				e.Handled = true;
			}
			if (e.KeyChar == '.')
			{
				this.AddKeyToString(e.KeyChar);
				e.Handled = true;
			}
			if (e.KeyChar == '-')
			{
				this.AddKeyToString(e.KeyChar);
				e.Handled = true;
			}
		}

		/// <summary>
		/// Only answers: returning true makes arrows, Tab, Escape, Return and Backspace reach the
		/// control instead of moving focus. The keys are acted on in OnKeyDown.
		/// </summary>
		protected override bool IsInputKey(Keys keyData)
		{
			// keyData includes modifier bits. Masking to the key code makes Shift and Control
			// combinations of these keys count as input keys too.
			switch (keyData & Keys.KeyCode)
			{
				case Keys.Left: case Keys.Right: case Keys.Up: case Keys.Down:
				case Keys.Tab: case Keys.Escape: case Keys.Return: case Keys.Back:
					return true;
			}
			return base.IsInputKey(keyData);
		}

		/// <summary>
		/// Keys are acted on here, once per key press.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			GridKeyDown(e.KeyData);
		}

		/// <summary>
		/// Routes one key. Shift with arrows extends the range. Control gives clipboard, value
		/// step, undo and cell size keys. Unmodified keys navigate or edit. OnKeyDown ignores the
		/// bool this returns.
		/// </summary>
		private bool GridKeyDown(Keys keyData)
		{
			Keys keyCode;
			// The modifiers are compared for exact equality, so with Shift and Control both held
			// neither branch runs and the key gets the unmodified handling.
			Keys modKey = keyData & Keys.Modifiers;

			// see what modifier keys are pressed first
			if (modKey == Keys.Shift)
			{
				// Only the four arrows act under Shift; other Shift keys fall through to the base
				// input-key answer with no action.
				switch (keyData & Keys.KeyCode)
				{
					case Keys.Left:
						if (this.SelectedCell != null)
						{
							if (MoveSelectionCellLeft())
							{
								this.InvalidateAllPanels();
							}
						}
						return true;
					case Keys.Right:
						if (this.SelectedCell != null)
						{
							if (MoveSelectionCellRight())
							{
								this.InvalidateAllPanels();
							}
						}
						return true;
					case Keys.Up:
						if (this.SelectedCell != null)
						{
							if (MoveSelectionCellUp())
							{
								this.InvalidateAllPanels();
							}
						}
						return true;
					case Keys.Down:
						if (this.SelectedCell != null)
						{
							if (MoveSelectionCellDown())
							{
								this.InvalidateAllPanels();
							}
						}
						return true;
				}
				return base.IsInputKey(keyData);
			}
			else if (modKey == Keys.Control)
			{
				keyCode = keyData & Keys.KeyCode;
				switch (keyCode)
				{
					case Keys.C:
						CopySelectedCellsToClipBoard();
						return true;
					// Ctrl+D and Ctrl+U change every selected data cell by one step and leave the
					// switch with break rather than return.
					case Keys.D:
						DecrementSelectedCells();
						break;
					// Ctrl+arrows change cellSize by one per press: Left and Up shrink, Right and
					// Down grow. CheckCellSize runs after each change.
					case Keys.Left:
						this.cellSize.Width--;
						this.CheckCellSize();
						this.InvalidateAllPanels();
						return true;
					case Keys.Right:
						this.cellSize.Width++;
						this.CheckCellSize();
						this.InvalidateAllPanels();
						return true;
					case Keys.Up:
						this.cellSize.Height--;
						this.CheckCellSize();
						this.InvalidateAllPanels();
						return true;
					case Keys.Down:
						this.cellSize.Height++;
						this.CheckCellSize();
						this.InvalidateAllPanels();
						return true;
					case Keys.V:
						this.PasteClipboardData();
						return true;
					case Keys.Z:
						this.GetUndoList();
						this.InvalidateAllPanels();
						return true;
					case Keys.U:
						IncrementSelectedCells();
						break;
				}
				return base.IsInputKey(keyData);
			}

			// now see what key was switched
			switch (keyData & Keys.KeyCode)
			{
				// Backspace acts only during an edit and removes the last character of the text,
				// whatever CharPtr is.
				case Keys.Back:
					if (editingCell != null)
					{
						if (editingCell.StringEditing.Length > 0)
						{
							this.editingCell.StringEditing = this.editingCell.StringEditing.Remove(this.editingCell.StringEditing.Length - 1);
							this.InvalidateAllPanels();
						}
					}
					return true;
				case Keys.Escape:
					// quit editing
					if (editingCell != null)
					{
						// Escape during an edit closes it without StopEditingCell, so the typed
						// text is discarded and the stored value stays. With no edit it clears the
						// selection and sets cellKeySelect to -1, which the Shift+arrow methods
						// treat as no range.
						editingCell.Editing = false;
						editingCell = null;
						this.InvalidateAllPanels();
					}
					else if (this.SelectedCell != null)
					{
						this.DeselectEntireGrid();
						this.cellKeySelect.X = -1;
						this.cellKeySelect.Y = -1;
						this.InvalidateAllPanels();
					}
					return true;
				// While editing, a successful move has already committed the edit inside
				// DeselectEntireGrid, so the StopEditingCell after it finds no open edit. At the
				// grid edge the move fails and the edit stays open.
				case Keys.Up:
					if (this.editingCell != null)
					{
						if (MoveSelectedCellUp())
						{
							this.StopEditingCell();
							this.InvalidateAllPanels();
						}
					}
					else if (this.SelectedCell != null)
					{
						if (MoveSelectedCellUp())
						{
							this.InvalidateAllPanels();
						}
					}
					return true;
				case Keys.Down:
					if (this.editingCell != null)
					{
						if (MoveSelectedCellDown())
						{
							this.StopEditingCell();
							this.InvalidateAllPanels();
						}
					}
					else if (this.SelectedCell != null)
					{
						if (MoveSelectedCellDown())
						{
							this.InvalidateAllPanels();
						}
					}
					return true;
				case Keys.Right:
					if (this.editingCell != null)
					{
						if (MoveSelectedCellRight())
						{
							this.StopEditingCell();
							this.InvalidateAllPanels();
						}
					}
					else if (this.SelectedCell != null)
					{
						if (MoveSelectedCellRight())
						{
							this.InvalidateAllPanels();
						}
					}
					return true;
				case Keys.Left:
					if (this.editingCell != null)
					{
						if (MoveSelectedCellLeft())
						{
							this.StopEditingCell();
							this.InvalidateAllPanels();
						}
					}
					else if (this.SelectedCell != null)
					{
						if (MoveSelectedCellLeft())
						{
							this.InvalidateAllPanels();
						}
					}
					return true;
				// Return commits the edit and keeps the same cell selected; with no edit it does
				// nothing.
				case Keys.Return:
					if (editingCell != null)
					{
						this.StopEditingCell();
						this.InvalidateAllPanels();
					}
					return true;

				// Tab acts exactly like Right, including the collapse of an extended range.
				case Keys.Tab:
					if (this.editingCell != null)
					{
						if (MoveSelectedCellRight())
						{
							this.StopEditingCell();
							this.InvalidateAllPanels();
						}
					}
					else if (this.SelectedCell != null)
					{
						if (MoveSelectedCellRight())
						{
							this.InvalidateAllPanels();
						}
					}
					return true;
			}
			return base.IsInputKey(keyData);
		}

		/// <summary>
		/// Subtracts one step in the last shown decimal place from each selected data cell. With
		/// cellDecimalPlaces 2 the step is 1/100 = 0.01; with 0 it is 1. Values go through
		/// SetCellValue one cell at a time.
		/// </summary>
		private void DecrementSelectedCells()
		{
			List<NumericCell> cells = this.SelectedCells;
			decimal incVal = 1;
			for (int x = 0; x < this.cellDecimalPlaces; ++x)
			{
				incVal *= (decimal)10.0;
			}
			incVal = 1 / incVal;
			foreach (NumericCell cell in cells)
			{
				decimal val = cell.CellValue;
				val = val - incVal;
				Point cellLocation = new Point();
				cellLocation.X = cell.Column;
				cellLocation.Y = cell.Row;

				SetCellValue(cellLocation, val);
			}
		}
		/// <summary>
		/// Same step as DecrementSelectedCells, added instead of subtracted: 2.35 with two places
		/// becomes 2.36.
		/// </summary>
		private void IncrementSelectedCells()
		{
			List<NumericCell> cells = this.SelectedCells;
			decimal incVal = 1;
			for (int x = 0; x < this.cellDecimalPlaces; ++x)
			{
				incVal *= (decimal)10.0;
			}
			incVal = 1 / incVal;
			foreach (NumericCell cell in cells)
			{
				decimal val = cell.CellValue;
				val = val + incVal;

				Point cellLocation = new Point();
				cellLocation.X = cell.Column;
				cellLocation.Y = cell.Row;
				SetCellValue(cellLocation, val);
			}
		}

		/// <summary>
		/// Takes keyboard focus when the pointer enters, so keys reach the grid without a click.
		/// </summary>
		protected override void OnMouseEnter(System.EventArgs e)
		{
			base.OnMouseEnter(e);
			this.Focus();
		}

		#region Grid Heading Event Procedures

		/// <summary>
		/// Corner header panel. A left press inside a resize handle starts a drag and records the
		/// press point and current size; anywhere else it selects the whole grid. The three
		/// selection flags are cleared on every press.
		/// </summary>
		private void panelGridHeader_GridSubPanelOnMouseDown(object sender, MouseEventArgs e)
		{
			this.mouseSelectionHit = false;
			this.mouseColumnSelect = false;
			this.mouseRowSelect = false;
			if (e.Button == MouseButtons.Left)
			{
				if (this.rectColumnResize.Contains(e.Location))
				{
					this.mouseColumnResizeSelect = true;
					this.mouseDownGridHeader.X = e.Location.X;
					this.mouseDownGridHeader.Y = e.Location.Y;
					this.currentColumnWidth = this.cellSize.Width;
				}
				else if (this.rectRowResize.Contains(e.Location))
				{
					this.mouseRowResizeSelect = true;
					this.mouseDownGridHeader.X = e.Location.X;
					this.mouseDownGridHeader.Y = e.Location.Y;
					this.currentRowHeight = this.cellSize.Height;
				}
				else //select entire grid
				{
					this.SelectEntireGrid();
					this.InvalidateAllPanels();
				}
			}
		}

		/// <summary>
		/// During a column drag the width is the starting width plus the horizontal distance moved:
		/// start 60 and a 15 pixel drag right gives 75. A row drag adds half the vertical distance
		/// with integer division, so 25 down adds 12. With no drag, the cursor is switched to match
		/// the handle under the pointer.
		/// </summary>
		private void panelGridHeader_GridSubPanelOnMouseMove(object sender, MouseEventArgs e)
		{
			if (this.mouseColumnResizeSelect)
			{
				int offset = e.Location.X - this.mouseDownGridHeader.X;
				
				this.cellSize.Width = this.currentColumnWidth + offset;
				this.CheckCellSize();
				this.InvalidateAllPanels();
			}
			else if (this.mouseRowResizeSelect)
			{
				int offset = e.Location.Y - this.mouseDownGridHeader.Y;
				this.cellSize.Height = this.currentRowHeight + offset/2;
				this.CheckCellSize();
				this.InvalidateAllPanels();
			}
			else
			{
				if (this.rectColumnResize.Contains(e.Location))
				{
					if (this.panelGridHeader.Cursor != Cursors.VSplit)
					{
						this.panelGridHeader.Cursor = Cursors.VSplit;
					}
				}
				else if (this.rectRowResize.Contains(e.Location))
				{
					if (this.panelGridHeader.Cursor != Cursors.HSplit)
					{
						this.panelGridHeader.Cursor = Cursors.HSplit;
					}
				}
				else
				{
					if (this.panelGridHeader.Cursor != Cursors.Default)
					{
						this.panelGridHeader.Cursor = Cursors.Default;
					}
				}
			}
		}

		/// <summary>
		/// Releasing the button clears every drag and selection flag, so later moves only update
		/// the cursor.
		/// </summary>
		private void panelGridHeader_GridSubPanelOnMouseUp(object sender, MouseEventArgs e)
		{
			this.panelGridHeader.Cursor = Cursors.Default;
			this.mouseSelectionHit = false;
			this.mouseColumnSelect = false;
			this.mouseColumnResizeSelect = false;
			this.mouseRowResizeSelect = false;
			this.mouseRowSelect = false;
		}

		/// <summary>
		/// Resets the cursor and repaints the header with gridHeaderMouseOver false.
		/// </summary>
		private void panelGridHeader_GridSubPanelOnMouseLeave(object sender, System.EventArgs e)
		{
			this.panelGridHeader.Cursor = Cursors.Default;
			this.gridHeaderMouseOver = false;
			this.panelGridHeader.Invalidate();
		}

		/// <summary>
		/// Takes focus and sets gridHeaderMouseOver before repainting the header.
		/// </summary>
		private void panelGridHeader_GridSubPanelOnMouseEnter(object sender, System.EventArgs e)
		{
			this.Focus();
			this.gridHeaderMouseOver = true;
			this.panelGridHeader.Invalidate();
		}



		#endregion

		#region Grid Header Column Event Procedures

		/// <summary>
		/// Column header press. The press point is stored as is and also shifted by the horizontal
		/// scroll amount so it can be compared with the header cells' hit areas. Clicking at X 50
		/// while scrolled 200 tests X 250.
		/// </summary>
		private void panelGridColumnHeader_GridSubPanelOnMouseDown(object sender, MouseEventArgs e)
		{
			this.mouseDownColumnHeader.X = e.Location.X;
			this.mouseDownColumnHeader.Y = e.Location.Y;
			this.mouseDownScrollColumnHeader.X = e.Location.X;
			this.mouseDownScrollColumnHeader.Y = e.Location.Y;
			this.mouseDownScrollColumnHeader.X += -1 * this.gridPanel.AutoScrollPosition.X;
			if (e.Button == MouseButtons.Left)
			{
				// A left press clears everything first, then selects the whole column under the
				// pointer. It sets both keyboard points to row 0 of that column, so Shift+arrows
				// extend from its top.
				this.DeselectEntireGrid();
				for (int x = 0; x < this.columnHeaderCells.Count; ++x)
				{
					NumericCell cell = this.columnHeaderCells[x];
					if (cell.MouseHitArea.Contains(this.mouseDownScrollColumnHeader))
					{
						this.mouseColumnSelect = true;
						this.cellSelectStart.X = x;
						this.cellSelectStart.Y = 0;
						this.cellKeySelect.X = x;
						this.cellKeySelect.Y = 0;
						this.SelectEntireColumn(cell);
					}
				}
			}
		}

		/// <summary>
		/// Ends column selection and drag state; the selection made on press stays.
		/// </summary>
		private void panelGridColumnHeader_GridSubPanelOnMouseUp(object sender, MouseEventArgs e)
		{
			this.mouseSelectionHit = false;
			this.mouseColumnSelect = false;
			this.mouseColumnResizeSelect = false;
			this.mouseRowSelect = false;
		}
		#endregion
	}
}
