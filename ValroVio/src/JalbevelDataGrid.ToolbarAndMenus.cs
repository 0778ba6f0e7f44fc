/*
 * Builds the grid's editing strip, its top toolstrip and its four right-click menus, and wires
 * each of them to handlers. The editing strip has a value box with add, subtract and set buttons,
 * and a percentage box with up and down buttons. Every arithmetic handler takes the same path:
 * read SelectedCells, call SetUndoList before any write, store each result through SetCellValue,
 * then call InvalidateAllPanels and refocus the grid. Undo, copy and paste all lead to
 * GetUndoList, CopySelectedCellsToClipBoard and PasteClipboardData, and the column and row menus
 * pass the first selected index and the selected count to the insert, delete and duplicate
 * methods. The font helpers size the cell and header fonts from the cell height and shrink drawn
 * text until it fits its rectangle.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using JalbevelSurfaceChartControl;

namespace ValroVio
{
    public partial class JalbevelDataGrid : Control
    {
        #region EditingControls

        /// <summary>
        /// Adds the editing controls to panelControls in a single row. Each x position is shifted
        /// by controlOffsetX and each y by controlLocationY. The 30-pixel buttons sit 36 pixels
        /// apart, for example 110, 146 and 182, which leaves a 6-pixel gap between them. The value
        /// box starts at 5 and is 100 wide, so it ends at 105, just left of the add button at 110.
        /// </summary>
        private void InitializeEditingControls()
        {
            // The range, precision and step come from the same fields that the Editing* properties
            // write, so a later property change updates this same box.
            numericUpDownGridMath.Minimum = editingMinimum;
            numericUpDownGridMath.Maximum = editingMaximum;
            numericUpDownGridMath.DecimalPlaces = editingDecimalPlaces;
            numericUpDownGridMath.Increment = editingIncrement;
            numericUpDownGridMath.AutoSize = false;
            // The 24-pixel-high boxes sit 4 pixels below the top of the 30-pixel buttons so that
            // they line up within the row.
            numericUpDownGridMath.Location = new Point(5 + controlOffsetX, controlLocationY + 4);
            numericUpDownGridMath.Size = new Size(100, 24);
            numericUpDownGridMath.TextAlign = HorizontalAlignment.Center;
            numericUpDownGridMath.Font = new Font("Microsoft Sans Serif", 10, FontStyle.Regular, GraphicsUnit.Point);
            panelControls.Controls.Add(numericUpDownGridMath);

            buttonAdd.Text = "";
            buttonAdd.Image = Properties.Resources.Plus;
            buttonAdd.AutoSize = false;
            buttonAdd.Size = new Size(30, 30);
            buttonAdd.Location = new Point(110 + controlOffsetX, controlLocationY);
            panelControls.Controls.Add(buttonAdd);
            buttonAdd.Click += buttonAdd_Click;

            buttonSubtract.Text = "";
            buttonSubtract.Image = Properties.Resources.Minus;
            buttonSubtract.AutoSize = false;
            buttonSubtract.Size = new Size(30, 30);
            buttonSubtract.Location = new Point(146 + controlOffsetX, controlLocationY);
            panelControls.Controls.Add(buttonSubtract);
            buttonSubtract.Click += buttonSubtract_Click;

            buttonEqual.Text = "";
            buttonEqual.Image = Properties.Resources.EqualSign;
            buttonEqual.AutoSize = false;
            buttonEqual.Size = new Size(30, 30);
            buttonEqual.Location = new Point(182 + controlOffsetX, controlLocationY);
            panelControls.Controls.Add(buttonEqual);
            buttonEqual.Click += buttonEqual_Click;

            // This label only shows the percentage image; it has no click handler.
            labelPercentage.Text = "";
            labelPercentage.Image = Properties.Resources.Percentage;
            labelPercentage.AutoSize = false;
            labelPercentage.Size = new Size(28, 28);
            labelPercentage.Location = new Point(270 + controlOffsetX, controlLocationY + 1);
            panelControls.Controls.Add(labelPercentage);

            // The percentage box takes whole numbers from 0 to 100. At 100 the down button
            // multiplies by 0, and the up button multiplies by 2.
            numericUpDownPercentage.Minimum = 0;
            numericUpDownPercentage.Maximum = 100;
            numericUpDownPercentage.DecimalPlaces = 0;
            numericUpDownPercentage.Increment = 1;
            numericUpDownPercentage.AutoSize = false;
            numericUpDownPercentage.Location = new Point(300 + controlOffsetX, controlLocationY + 4);
            numericUpDownPercentage.Size = new Size(60, 24);
            numericUpDownPercentage.TextAlign = HorizontalAlignment.Center;
            numericUpDownPercentage.Font = new Font("Microsoft Sans Serif", 10, FontStyle.Regular, GraphicsUnit.Point);
            panelControls.Controls.Add(numericUpDownPercentage);

            buttonPercentageIncrease.Text = "";
            buttonPercentageIncrease.Image = Properties.Resources.ArrowUp;
            buttonPercentageIncrease.AutoSize = false;
            buttonPercentageIncrease.Size = new Size(30, 30);
            buttonPercentageIncrease.Location = new Point(366 + controlOffsetX, controlLocationY);
            panelControls.Controls.Add(buttonPercentageIncrease);
            buttonPercentageIncrease.Click += buttonPercentageIncrease_Click;

            buttonPercentageDecrease.Text = "";
            buttonPercentageDecrease.Image = Properties.Resources.ArrowDown;
            buttonPercentageDecrease.AutoSize = false;
            buttonPercentageDecrease.Size = new Size(30, 30);
            buttonPercentageDecrease.Location = new Point(402 + controlOffsetX, controlLocationY);
            panelControls.Controls.Add(buttonPercentageDecrease);
            buttonPercentageDecrease.Click += buttonPercentageDecrease_Click;
        }

        private void buttonPercentageDecrease_Click(object sender, EventArgs e)
        {
            // SelectedCells is read once here; the loop below works on this list.
            List<NumericCell> selectedCells = SelectedCells;

            decimal percentage = numericUpDownPercentage.Value;
            // The factor is (100 - p) / 100. For example, p = 25 gives 75 / 100 = 0.75, so a cell
            // holding 8 becomes 6. The result is not rounded here.
            percentage = 100 - percentage; //DOWN
            percentage /= 100;

            // When nothing is selected, nothing happens at all: there is no undo snapshot, no
            // repaint and no focus change.
            if (selectedCells.Count > 0)
            {
                // The snapshot is taken before the loop, so it holds the values from before the
                // change and one undo reverts the whole batch.
                SetUndoList();

                foreach (NumericCell cell in selectedCells)
                {
                    // The Point is built as (column, row), so X is the column and Y is the row.
                    SetCellValue(new Point(cell.Column, cell.Row), (cell.CellValue * percentage));
                }

                // Repaints once, after every cell has been written, and not once per cell.
                InvalidateAllPanels();
                // Takes focus back from the clicked button so that the grid, not the button,
                // receives the next keys.
                this.Focus();
            }
        }

        private void buttonPercentageIncrease_Click(object sender, EventArgs e)
        {
            List<NumericCell> selectedCells = SelectedCells;
            decimal percentage = numericUpDownPercentage.Value;
            // The factor is p / 100 + 1. For example, p = 25 gives 1.25, so 8 becomes 10. When p =
            // 0 the factor is 1: an undo snapshot is still recorded and the cells are rewritten
            // with the same values.
            percentage /= 100;
            percentage += 1; //UP

            if (selectedCells.Count > 0)
            {
                SetUndoList();

                foreach (NumericCell cell in selectedCells)
                {
                    SetCellValue(new Point(cell.Column, cell.Row), (cell.CellValue * percentage));
                }

                InvalidateAllPanels();
                this.Focus();
            }
        }

        private void buttonSubtract_Click(object sender, EventArgs e)
        {
            List<NumericCell> selectedCells = SelectedCells;

            if (selectedCells.Count > 0)
            {
                SetUndoList();

                foreach (NumericCell cell in selectedCells)
                {
                    // Subtracts the value box from each selected cell. For example, a box value of
                    // 2.5 and a cell of 10 give 7.5. EditingMinimum and EditingMaximum only bound
                    // what can be typed into the box; this handler applies no bound of its own to
                    // the result.
                    SetCellValue(new Point(cell.Column, cell.Row), (cell.CellValue - numericUpDownGridMath.Value));
                }

                InvalidateAllPanels();
                this.Focus();
            }
        }

        private void buttonAdd_Click(object sender, EventArgs e)
        {
            List<NumericCell> selectedCells = SelectedCells;

            if (selectedCells.Count > 0)
            {
                SetUndoList();

                foreach (NumericCell cell in selectedCells)
                {
                    // Adds the value box to each selected cell. For example, a cell of 10 plus 2.5
                    // gives 12.5.
                    SetCellValue(new Point(cell.Column, cell.Row), (cell.CellValue + numericUpDownGridMath.Value));
                }

                InvalidateAllPanels();
                this.Focus();
            }
        }

        private void buttonEqual_Click(object sender, EventArgs e)
        {
            List<NumericCell> selectedCells = SelectedCells;

            if (selectedCells.Count > 0)
            {
                SetUndoList();

                foreach (NumericCell cell in selectedCells)
                {
                    // Overwrites every selected cell with the box value, whatever the cell held
                    // before.
                    SetCellValue(new Point(cell.Column, cell.Row), (numericUpDownGridMath.Value));
                }

                InvalidateAllPanels();
                this.Focus();
            }
        }

        #region Public Properties

        /// <summary>
        /// The attributes place the property under "Grid Editing Options" in the designer's
        /// property grid. The setter stores the field and pushes the value straight into the value
        /// box.
        /// </summary>
        [Category("Grid Editing Options"), Description("Grid editing NumericUpDown min value")]
        public decimal EditingMinimum
        {
            get { return editingMinimum; }
            set
            {
                editingMinimum = value;
                numericUpDownGridMath.Minimum = editingMinimum;
            }
        }

        /// <summary>
        /// Same pattern as EditingMinimum: the field and the value box are updated together.
        /// </summary>
        [Category("Grid Editing Options"), Description("Grid editing NumericUpDown max value")]
        public decimal EditingMaximum
        {
            get { return editingMaximum; }
            set
            {
                editingMaximum = value;
                numericUpDownGridMath.Maximum = editingMaximum;
            }
        }

        /// <summary>
        /// Controls how many decimals the value box shows and accepts.
        /// </summary>
        [Category("Grid Editing Options"), Description("Grid editing NumericUpDown decimal places")]
        public int EditingDecimalPlaces
        {
            get { return editingDecimalPlaces; }
            set
            {
                editingDecimalPlaces = value;
                numericUpDownGridMath.DecimalPlaces = editingDecimalPlaces;
            }
        }

        /// <summary>
        /// The step that the box's up and down arrows add or subtract.
        /// </summary>
        [Category("Grid Editing Options"), Description("Grid editing NumericUpDown increment")]
        public decimal EditingIncrement
        {
            get { return editingIncrement; }
            set
            {
                editingIncrement = value;
                numericUpDownGridMath.Increment = editingIncrement;
            }
        }
        #endregion
        #endregion // EditingControls

        #region Toolstrip

        private void InitializeToolstrip()
        {
            // With AutoSize off, the strip keeps the fixed height CELL_MAX_HEIGHT and does not
            // grow or shrink to fit its items; docking to the top stretches its width.
            toolstripGrid.Dock = System.Windows.Forms.DockStyle.Top;
            toolstripGrid.AutoSize = false;
            toolstripGrid.Size = new System.Drawing.Size(toolstripGrid.Width, CELL_MAX_HEIGHT);

            buttonUndo.Image = Properties.Resources.Undo_icon;
            buttonUndo.ImageScaling = ToolStripItemImageScaling.SizeToFit;
            buttonUndo.ToolTipText = "Undo";
            // Undo starts disabled, so the button cannot be clicked until some other code enables
            // it.
            buttonUndo.Enabled = false;
            toolstripGrid.Items.Add(buttonUndo);
            buttonUndo.Click += buttonUndo_Click;

            // The separators split the strip into groups: undo, clipboard, scaled background, 3D
            // chart, and help.
            toolstripGrid.Items.Add(seperator1);

            buttonCopy.Image = Properties.Resources.Copy;
            buttonCopy.ImageScaling = ToolStripItemImageScaling.SizeToFit;
            buttonCopy.ToolTipText = "Copy";
            buttonCopy.Enabled = true;
            toolstripGrid.Items.Add(buttonCopy);
            buttonCopy.Click += buttonCopy_Click;

            buttonPaste.Image = Properties.Resources.Paste;
            buttonPaste.ImageScaling = ToolStripItemImageScaling.SizeToFit;
            buttonPaste.ToolTipText = "Paste";
            buttonPaste.Enabled = true;
            toolstripGrid.Items.Add(buttonPaste);
            buttonPaste.Click += buttonPaste_Click;

            toolstripGrid.Items.Add(seperator2);

            buttonScaledBackground.Image = Properties.Resources.ImageGradient;
            buttonScaledBackground.ImageScaling = ToolStripItemImageScaling.SizeToFit;
            buttonScaledBackground.ToolTipText = "Turn Scaled Background ON/OFF";
            buttonScaledBackground.Enabled = true;
            toolstripGrid.Items.Add(buttonScaledBackground);
            buttonScaledBackground.Click += buttonScaledBackground_Click;

            toolstripGrid.Items.Add(seperator3);

            // The three chart buttons act on chart3d directly, or on the Chart3dVisible property.
            buttonShowChart3d.Image = Properties.Resources.chart_32x32;
            buttonShowChart3d.ImageScaling = ToolStripItemImageScaling.SizeToFit;
            buttonShowChart3d.ToolTipText = "Turn 3D Chart ON/OFF";
            buttonShowChart3d.Enabled = true;
            toolstripGrid.Items.Add(buttonShowChart3d);
            buttonShowChart3d.Click += buttonShowChart3d_Click;

            buttonResetChart3d.Image = Properties.Resources.view_refresh;
            buttonResetChart3d.ImageScaling = ToolStripItemImageScaling.SizeToFit;
            buttonResetChart3d.ToolTipText = "Reset 3D Chart Orientation";
            buttonResetChart3d.Enabled = true;
            toolstripGrid.Items.Add(buttonResetChart3d);
            buttonResetChart3d.Click += buttonResetChart3d_Click;

            buttonBoundingBoxChart3d.Image = Properties.Resources.border_outside_thick;
            buttonBoundingBoxChart3d.ImageScaling = ToolStripItemImageScaling.SizeToFit;
            buttonBoundingBoxChart3d.ToolTipText = "Show 3D Chart Bounding Box";
            buttonBoundingBoxChart3d.Enabled = true;
            toolstripGrid.Items.Add(buttonBoundingBoxChart3d);
            buttonBoundingBoxChart3d.Click += buttonBoundingBoxChart3d_Click;

            toolstripGrid.Items.Add(seperator4);

            buttonInformation.Image = Properties.Resources.information_frame;
            buttonInformation.ImageScaling = ToolStripItemImageScaling.SizeToFit;
            buttonInformation.ToolTipText = "Grid Editing Information";
            buttonInformation.Enabled = true;
            toolstripGrid.Items.Add(buttonInformation);
            buttonInformation.Click += buttonInformation_Click;
        }


        private void buttonInformation_Click(object sender, EventArgs e)
        {
            // Each click creates a new, modeless help form, so several can be open at once.
            // TopMost keeps them above other windows.
            FormHelp formHelp = new FormHelp();
            formHelp.TopMost = true;
            formHelp.Show();
        }

        private void buttonBoundingBoxChart3d_Click(object sender, EventArgs e)
        {
            // Flips the chart's bounding box flag. This handler asks the grid for no repaint.
            chart3d.ShowBoundingBox = !chart3d.ShowBoundingBox;
        }

        private void buttonResetChart3d_Click(object sender, EventArgs e)
        {
            chart3d.ResetOrientation();
        }

        private void buttonShowChart3d_Click(object sender, EventArgs e)
        {
           // Goes through the Chart3dVisible property rather than the field, so the setter's work
           // runs; the new value is the inverse of the field chart3dVisible.
           this.Chart3dVisible = !chart3dVisible;
        }

        private void buttonScaledBackground_Click(object sender, EventArgs e)
        {
            // Flips scaledBackColor. The repaint that follows makes the change visible straight
            // away.
            if (scaledBackColor)
                scaledBackColor = false;
            else
                scaledBackColor = true;

            InvalidateAllPanels();
        }

        private void buttonUndo_Click(object sender, EventArgs e)
        {
            // Calls GetUndoList and then repaints all panels, the same pair that the grid menu's
            // Undo item uses.
            GetUndoList();
            InvalidateAllPanels();
        }

        private void buttonCopy_Click(object sender, EventArgs e)
        {
            CopySelectedCellsToClipBoard();
        }

        private void buttonPaste_Click(object sender, EventArgs e)
        {
            PasteClipboardData();
        }

        #endregion // Toolstrip

        #region Context Menus

        #region GridHeader
        /// <summary>
        /// Initializes GridHeader context menu.
        /// </summary>
        private void InitializeGridHeaderContextMenu()
        {

            // The grid header menu has only copy and paste, and both are always enabled.
            menuItemGridHeaderCopy = new ToolStripMenuItem("Copy", Properties.Resources.Copy);
            contextMenuGridHeader.Items.Add(menuItemGridHeaderCopy);
            menuItemGridHeaderCopy.Click += new EventHandler(menuItemGridHeaderCopy_Click);

            menuItemGridHeaderPaste = new ToolStripMenuItem("Paste", Properties.Resources.Paste);
            contextMenuGridHeader.Items.Add(menuItemGridHeaderPaste);
            menuItemGridHeaderPaste.Click += new EventHandler(menuItemGridHeaderPaste_Click);

            // Assigning the strip to the panel makes a right-click on the grid header open this
            // menu.
            panelGridHeader.ContextMenuStrip = contextMenuGridHeader;

        }

        /// <summary>
        /// Called when menuItemGridHeaderPaste option is clicked.
        /// </summary>
        private void menuItemGridHeaderPaste_Click(object sender, EventArgs e)
        {
            PasteClipboardData();
        }

        /// <summary>
        /// Called when menuItemGridHeaderCopy option is clicked.
        /// </summary>
        private void menuItemGridHeaderCopy_Click(object sender, EventArgs e)
        {
            CopySelectedCellsToClipBoard();
        }
        #endregion

        #region ColumnHeader
        /// <summary>
        /// Initializes ColumnHeader context menu.
        /// </summary>
        private void InitializeColumnHeaderContextMenu()
        {

            menuItemColumnHeaderCopy = new ToolStripMenuItem("Copy Column Data", Properties.Resources.Copy);
            contextMenuColumnHeader.Items.Add(menuItemColumnHeaderCopy);
            menuItemColumnHeaderCopy.Click += new EventHandler(menuItemColumnHeaderCopy_Click);

            menuItemColumnHeaderPaste = new ToolStripMenuItem("Paste Column Data", Properties.Resources.Paste);
            // Column paste starts disabled. The column header's copy handler below enables it;
            // copying from the toolstrip or from other menus does not change it.
            menuItemColumnHeaderPaste.Enabled = false;
            contextMenuColumnHeader.Items.Add(menuItemColumnHeaderPaste);
            menuItemColumnHeaderPaste.Click += new EventHandler(menuItemColumnHeaderPaste_Click);

            // Adding the string "-" to the Items collection creates a separator, not a clickable
            // item.
            contextMenuColumnHeader.Items.Add("-");

            menuItemColumnHeaderDuplicate = new ToolStripMenuItem("Duplicate Column(s)", Properties.Resources.duplicate);
            contextMenuColumnHeader.Items.Add(menuItemColumnHeaderDuplicate);
            menuItemColumnHeaderDuplicate.Click += new EventHandler(menuItemColumnHeaderDuplicate_Click);

            contextMenuColumnHeader.Items.Add("-");

            menuItemColumnHeaderInsert = new ToolStripMenuItem("Insert Column(s)", Properties.Resources.InsertColumn);
            contextMenuColumnHeader.Items.Add(menuItemColumnHeaderInsert);
            menuItemColumnHeaderInsert.Click += new EventHandler(menuItemColumnHeaderInsert_Click);

            menuItemColumnHeaderDelete = new ToolStripMenuItem("Delete Column(s)", Properties.Resources.DeleteColumn);
            contextMenuColumnHeader.Items.Add(menuItemColumnHeaderDelete);
            menuItemColumnHeaderDelete.Click += new EventHandler(menuItemColumnHeaderDelete_Click);

            panelGridColumnHeader.ContextMenuStrip = contextMenuColumnHeader;
            // The Opening handler recomputes which items are enabled each time the menu is about
            // to appear, using the current column count.
            contextMenuColumnHeader.Opening += contextMenuColumnHeader_Opening;
        }

        /// <summary>
        /// Called before ColumnHeader context menu is shown.
        /// </summary>
        private void contextMenuColumnHeader_Opening(object sender, CancelEventArgs e)
        {
            // Delete is disabled at or below the minimum. For example, with minimumNumberOfColumns
            // = 2, two columns disable delete and three enable it. The check uses the column
            // count, not the size of the selection.
            if (columns <= minimumNumberOfColumns)
            {
                menuItemColumnHeaderDelete.Enabled = false;
            }
            else
            {
                menuItemColumnHeaderDelete.Enabled = true;
            }

            // At or above the maximum, duplicate and insert are both disabled, because each of
            // them adds columns.
            if (columns >= maximumNumberOfColumns)
            {
                menuItemColumnHeaderDuplicate.Enabled = false;
                menuItemColumnHeaderInsert.Enabled = false;
            }
            else
            {
                menuItemColumnHeaderDuplicate.Enabled = true;
                menuItemColumnHeaderInsert.Enabled = true;
            }
        }

        /// <summary>
        /// Called when menuItemColumnHeaderDelete option is clicked.
        /// </summary>
        private void menuItemColumnHeaderDelete_Click(object sender, EventArgs e)
        {
            // The selection is turned into a count and a first index, and that pair goes to
            // ColumnDelete. For example, selecting columns 3 to 5 would pass 3 and 3.
            int columnsToDelete = GetSelectedColumnCount();
            int firstColumn = GetFirstSelectedColumn();
            ColumnDelete(firstColumn, columnsToDelete);
        }

        /// <summary>
        /// Called when menuItemColumnHeaderInsert option is clicked.
        /// </summary>
        private void menuItemColumnHeaderInsert_Click(object sender, EventArgs e)
        {
            // Same count-and-first-index pair as delete, handed to ColumnInsert.
            int columnsToInsert = GetSelectedColumnCount();
            int firstColumn = GetFirstSelectedColumn();
            ColumnInsert(firstColumn, columnsToInsert);
        }

        /// <summary>
        /// Called when menuItemColumnHeaderDuplicate option is clicked.
        /// </summary>
        private void menuItemColumnHeaderDuplicate_Click(object sender, EventArgs e)
        {
            // Same pair, handed to ColumnDuplicate.
            int columnsToDuplicate = GetSelectedColumnCount();
            int firstColumn = GetFirstSelectedColumn();
            ColumnDuplicate(firstColumn, columnsToDuplicate);
        }

        /// <summary>
        /// Called when menuItemColumnHeaderPaste option is clicked.
        /// </summary>
        private void menuItemColumnHeaderPaste_Click(object sender, EventArgs e)
        {
            // Uses the same clipboard paste as the grid and the toolstrip.
            PasteClipboardData();
        }

        /// <summary>
        /// Called when menuItemColumnHeaderCopy option is clicked.
        /// </summary>
        private void menuItemColumnHeaderCopy_Click(object sender, EventArgs e)
        {
            CopySelectedCellsToClipBoard();
            // Enables this menu's paste item only after a copy has been made from this menu.
            menuItemColumnHeaderPaste.Enabled = true;
        }

        #endregion

        #region RowHeader
        /// <summary>
        /// Initializes RowHeader context menu.
        /// </summary>
        private void InitializeRowHeaderContextMenu()
        {

            // Mirrors the column header menu, but works on rows and on panelGridRowHeader.
            menuItemRowHeaderCopy = new ToolStripMenuItem("Copy Row Data", Properties.Resources.Copy);
            contextMenuRowHeader.Items.Add(menuItemRowHeaderCopy);
            menuItemRowHeaderCopy.Click += new EventHandler(menuItemRowHeaderCopy_Click);

            menuItemRowHeaderPaste = new ToolStripMenuItem("Paste Row Data", Properties.Resources.Paste);
            // Row paste starts disabled and is enabled by the row header's copy handler below.
            menuItemRowHeaderPaste.Enabled = false;
            contextMenuRowHeader.Items.Add(menuItemRowHeaderPaste);
            menuItemRowHeaderPaste.Click += new EventHandler(menuItemRowHeaderPaste_Click);

            contextMenuRowHeader.Items.Add("-");

            menuItemRowHeaderDuplicate = new ToolStripMenuItem("Duplicate Row(s)", Properties.Resources.duplicate);
            contextMenuRowHeader.Items.Add(menuItemRowHeaderDuplicate);
            menuItemRowHeaderDuplicate.Click += new EventHandler(menuItemRowHeaderDuplicate_Click);

            contextMenuRowHeader.Items.Add("-");

            menuItemRowHeaderInsert = new ToolStripMenuItem("Insert Row(s)", Properties.Resources.InsertColumn);
            contextMenuRowHeader.Items.Add(menuItemRowHeaderInsert);
            menuItemRowHeaderInsert.Click += new EventHandler(menuItemRowHeaderInsert_Click);

            menuItemRowHeaderDelete = new ToolStripMenuItem("Delete Row(s)", Properties.Resources.DeleteColumn);
            contextMenuRowHeader.Items.Add(menuItemRowHeaderDelete);
            menuItemRowHeaderDelete.Click += new EventHandler(menuItemRowHeaderDelete_Click);

            panelGridRowHeader.ContextMenuStrip = contextMenuRowHeader;
            // As with columns, enablement is recomputed against the row count every time the menu
            // opens.
            contextMenuRowHeader.Opening += contextMenuRowHeader_Opening;
        }

        /// <summary>
        /// Called before RowHeader context menu is shown.
        /// </summary>

        private void contextMenuRowHeader_Opening(object sender, CancelEventArgs e)
        {
            // Delete is disabled once the row count is at or below minimumNumberOfRows.
            if (rows <= minimumNumberOfRows)
            {
                menuItemRowHeaderDelete.Enabled = false;
            }
            else
            {
                menuItemRowHeaderDelete.Enabled = true;
            }

            // Duplicate and insert are disabled once the row count reaches maximumNumberOfRows.
            if (rows >= maximumNumberOfRows)
            {
                menuItemRowHeaderDuplicate.Enabled = false;
                menuItemRowHeaderInsert.Enabled = false;
            }
            else
            {
                menuItemRowHeaderDuplicate.Enabled = true;
                menuItemRowHeaderInsert.Enabled = true;
            }
        }

        /// <summary>
        /// Called when menuItemRowHeaderDelete option is clicked.
        /// </summary>
        private void menuItemRowHeaderDelete_Click(object sender, EventArgs e)
        {
            // The first selected row and the selected row count go to RowDelete.
            int rowsToDelete = GetSelectedRowCount();
            int firstRow = GetFirstSelectedRow();
            RowDelete(firstRow, rowsToDelete);
        }

        /// <summary>
        /// Called when menuItemRowHeaderInsert option is clicked.
        /// </summary>
        private void menuItemRowHeaderInsert_Click(object sender, EventArgs e)
        {
            // The same pair goes to RowInsert.
            int rowsToInsert = GetSelectedRowCount();
            int firstRow = GetFirstSelectedRow();
            RowInsert(firstRow, rowsToInsert);
        }

        /// <summary>
        /// Called when menuItemRowHeaderDuplicate option is clicked.
        /// </summary>
        private void menuItemRowHeaderDuplicate_Click(object sender, EventArgs e)
        {
            // The same pair goes to RowDuplicate.
            int rowsToDuplicate = GetSelectedRowCount();
            int firstRow = GetFirstSelectedRow();
            RowDuplicate(firstRow, rowsToDuplicate);
        }

        /// <summary>
        /// Called when menuItemRowHeaderPaste option is clicked.
        /// </summary>
        private void menuItemRowHeaderPaste_Click(object sender, EventArgs e)
        {
            // Uses the shared clipboard paste.
            PasteClipboardData();
        }

        /// <summary>
        /// Called when menuItemRowHeaderCopy option is clicked.
        /// </summary>
        private void menuItemRowHeaderCopy_Click(object sender, EventArgs e)
        {
            CopySelectedCellsToClipBoard();
            // After copying rows, this menu's paste item becomes clickable.
            menuItemRowHeaderPaste.Enabled = true;
        }
        #endregion

        #region Grid
        /// <summary>
        /// Initializes Grid context menu.
        /// </summary>
        private void InitializeGridContextMenu()
        {

            // The shortcut in each caption is only text. No ShortcutKeys are set on these items
            // here.
            menuItemGridCopy = new ToolStripMenuItem("Copy (Ctrl + C)", Properties.Resources.Copy);
            contextMenuGrid.Items.Add(menuItemGridCopy);
            menuItemGridCopy.Click += new EventHandler(menuItemGridCopy_Click);

            menuItemGridPaste = new ToolStripMenuItem("Paste (Ctrl + V)", Properties.Resources.Paste);
            contextMenuGrid.Items.Add(menuItemGridPaste);
            menuItemGridPaste.Click += new EventHandler(menuItemGridPaste_Click);

            contextMenuGrid.Items.Add("-");

            menuItemGridUndo = new ToolStripMenuItem("Undo (Ctrl + Z)", Properties.Resources.Undo_icon);
            contextMenuGrid.Items.Add(menuItemGridUndo);
            menuItemGridUndo.Click += new EventHandler(menuItemGridUndo_Click);

            // Right-clicking the cell area opens this menu.
            gridPanel.ContextMenuStrip = contextMenuGrid;
        }

        /// <summary>
        /// Called when menuItemGridUndo option is clicked.
        /// </summary>
        private void menuItemGridUndo_Click(object sender, EventArgs e)
        {
            // Does the same as the toolstrip undo: GetUndoList, then a repaint.
            GetUndoList();
            InvalidateAllPanels();
        }

        /// <summary>
        /// Called when menuItemGridPaste option is clicked.
        /// </summary>
        private void menuItemGridPaste_Click(object sender, EventArgs e)
        {
            PasteClipboardData();
        }

        /// <summary>
        /// Called when menuItemGridCopy option is clicked.
        /// </summary>
        private void menuItemGridCopy_Click(object sender, EventArgs e)
        {
            CopySelectedCellsToClipBoard();
        }
        #endregion
        #endregion // Context Menus

        #region Font
        /// <summary>
        /// Sets CellFont Size.
        /// </summary>
        private void CalcFontSize()
        {
            // Creating and disposing a Graphics forces the control's window handle to exist before
            // sizing; the Graphics object itself is not used.
            CreateGraphics().Dispose();

            // CheckCellSize runs first, so cellSize is up to date when its height is read below.
            CheckCellSize();
            // The point size is the height minus half the height in integer division, which rounds
            // up. For example, a height of 25 gives an offset of 12 and a size of 13, and a height
            // of 24 gives 12.
            int sizeOffSet = cellSize.Height / 2;
            float size = cellSize.Height - sizeOffSet;

            // All three fonts get the same size but keep their own family and style. Each one is a
            // new Font object that replaces the field.
            cellFont = new Font(cellFont.FontFamily, size, cellFont.Style, GraphicsUnit.Point);
            columnHeaderFont = new Font(columnHeaderFont.FontFamily, size, columnHeaderFont.Style, GraphicsUnit.Point);
            rowHeaderFont = new Font(rowHeaderFont.FontFamily, size, rowHeaderFont.Style, GraphicsUnit.Point);
        }

        /// <summary>
        /// uses Font Size
        /// </summary>
        private void DrawStringShrink2Fit(Graphics g, string value, Font font, Brush brush, RectangleF rect, StringFormat sf)
        {
            // Measures with the rectangle's width as the wrap width, so only the height decides
            // whether the text fits.
            SizeF sizef = g.MeasureString(value, font, (int)rect.Width);
            // Draws at the current size once the text fits, or once the font is down to 1 point,
            // which ends the recursion even if the text still overflows.
            if (sizef.Height <= rect.Height || font.Size <= 1)
            {
                // if result size is fit, draw it
                g.DrawString(value, font, brush, rect, sf);
            }
            else
            {
                // if result size is not fit, loop smaller font size
                float percent = (float)Math.Sqrt((double)(rect.Height / sizef.Height));
                // Scales by the square root of the height ratio and drops by at least one point
                // per step. For example, a ratio of 0.25 gives 0.5, so 20 pt becomes 10 pt. A
                // ratio of 0.99 gives about 0.995, so Math.Min picks 19 over 19.9. The smaller
                // font is built from family and size only, so it uses the regular style, and it is
                // disposed once the recursive draw returns.
                using (Font newfont = new Font(font.FontFamily, Math.Min(font.Size - 1, font.Size * percent)))
                    DrawStringShrink2Fit(g, value, newfont, brush, rect, sf);
            }
        }
        #endregion // Font

    }
}
