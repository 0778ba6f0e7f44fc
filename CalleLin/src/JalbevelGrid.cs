/*
 * A WinForms panel that shows an editable table of decimal values: a corner header, a strip of
 * column header values, a column of row header values and a scrolling block of data cells, each
 * drawn by hand in its own sub panel. Header and data cells live in three parallel lists; the
 * header paint handlers and InitializeGridData fill them in on demand, and the row and column
 * methods keep them the same length. Each cell remembers the rectangle it was last painted in. The
 * mouse handlers hit-test against those rectangles, and the keyboard moves use them to decide when
 * to scroll. Selection is a Selected flag on each cell, with cellSelectStart as the anchor and
 * cellKeySelect as the keyboard cursor; typing opens an inline edit that StopEditingCell commits.
 * Changes from the toolbar, the menus, the clipboard, CSV loading and the row and column methods
 * save a snapshot with SetUndoList and report through OnGridChange.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Timers;
using ValroVio;

namespace CalleLin
{
	/// <summary>
	/// The control is a Panel holding child panels. The data lists and selection state below are
	/// shared by every paint, mouse and key handler, so any change to one list must keep
	/// columnHeaderCells, gridColumns and each column's NumericCellList in step.
	/// </summary>
	[System.ComponentModel.ToolboxItem(true)]
	public class JalbevelGrid : Panel
	{
		// grid sizing
		private const int CELL_WIDTH = 80;
		/// <summary>
		/// Default cell size. cellSize starts from these values, and its height also sets the
		/// height of every header row and the size of one vertical scroll step.
		/// </summary>
		private const int CELL_HEIGHT = 26;

		/// <summary>
		/// When false, the layout gives the toolbar panel zero height and hides it, so the grid
		/// panels move up to the top of the control.
		/// </summary>
		bool enableEditingControls = true;
		/// <summary>
		/// Operand for the add, subtract and set buttons. Its limits, decimal places and step come
		/// from the four fields that follow, and the Editing* properties push later changes of
		/// those fields into it.
		/// </summary>
		NumericUpDown numericUpDownGridMath = new NumericUpDown();
		decimal editingMinimum = 0;
		decimal editingMaximum = 100;
		int editingDecimalPlaces = 1;
		decimal editingIncrement = (decimal)(0.1);


		/// <summary>
		/// Each of these buttons applies numericUpDownGridMath to every selected data cell; the
		/// header cells are never changed by them.
		/// </summary>
		Button buttonAdd = new Button();
		Button buttonSubtract = new Button();
		Button buttonEqual = new Button();

		/// <summary>
		/// The percentage group: the up and down buttons scale the selected cells by the
		/// whole-number percentage in numericUpDownPercentage, which runs from 0 to 100.
		/// </summary>
		Label labelPercentage = new Label();
		NumericUpDown numericUpDownPercentage = new NumericUpDown();
		Button buttonPercentageIncrease = new Button();
		Button buttonPercentageDecrease = new Button();

		/// <summary>
		/// Top and left offsets, in pixels, for every toolbar control inside panelControls.
		/// </summary>
		int controlLocationY = 2;
		int controlOffsetX = 2;

		#region Private Menu Items

		/// <summary>
		/// Kept as fields because the menu Opening handlers and the copy handlers enable and
		/// disable them after construction.
		/// </summary>
		ToolStripMenuItem menuItemGridHeaderCopy;
		ToolStripMenuItem menuItemGridHeaderPaste;

		ToolStripMenuItem menuItemColumnHeaderCopy;
		ToolStripMenuItem menuItemColumnHeaderPaste;
		ToolStripMenuItem menuItemColumnHeaderDuplicate;
		ToolStripMenuItem menuItemColumnHeaderInsert;
		ToolStripMenuItem menuItemColumnHeaderDelete;

		ToolStripMenuItem menuItemRowHeaderCopy;
		ToolStripMenuItem menuItemRowHeaderPaste;
		ToolStripMenuItem menuItemRowHeaderDuplicate;
		ToolStripMenuItem menuItemRowHeaderInsert;
		ToolStripMenuItem menuItemRowHeaderDelete;

		ToolStripMenuItem menuItemGridCopy;
		ToolStripMenuItem menuItemGridPaste;
		ToolStripMenuItem menuItemGridUndo;

		/// <summary>
		/// One menu per panel: corner, column header, row header and the scrolling cell area.
		/// </summary>
		ContextMenuStrip contextMenuGridHeader = new ContextMenuStrip();
		ContextMenuStrip contextMenuColumnHeader = new ContextMenuStrip();
		ContextMenuStrip contextMenuRowHeader = new ContextMenuStrip();
		ContextMenuStrip contextMenuGrid = new ContextMenuStrip();

		#endregion

		/// <summary>
		/// panelControls holds the toolbar. The corner, column header and row header panels sit
		/// directly on this control, while panelGridCells sits inside gridPanel, which scrolls it.
		/// The header panels do not scroll; they redraw with the gridPanel scroll offset applied.
		/// </summary>
		GridSubPanel panelControls;
		GridSubPanel panelGridHeader;
		GridSubPanel panelGridColumnHeader;
		GridSubPanel panelGridRowHeader;
		GridSubPanel panelGridCells;

		Panel gridPanel;

		/// <summary>
		/// End points of the scaled cell background, green, yellow and red: GetInterpolatedColor
		/// gives mColor3 at factor 0, mColor2 at 0.5 and mColor1 at 1, with blends in between.
		/// </summary>
		readonly Color mColor1 = Color.FromArgb(255, 0, 255, 0);
		readonly Color mColor2 = Color.FromArgb(255, 255, 255, 0);
		readonly Color mColor3 = Color.FromArgb(255, 255, 0, 0);

		/// <summary>
		/// Blink period of the editing cursor in milliseconds; each tick flips cursorVisible.
		/// </summary>
		System.Timers.Timer cursorTimer = new System.Timers.Timer(350);
		bool cursorVisible = false;

		/// <summary>
		/// Stored and returned by GridTitle only; the corner panel draws headerText, not this
		/// value.
		/// </summary>
		string gridTitle = "Grid Title";

		/// <summary>
		/// One format, shared by every paint, centres text both ways. PaintEditingCell also sets
		/// measurable character ranges on it, and that setting stays on the object for later draws.
		/// </summary>
		StringFormat stringFormatCell;

		#region Cell Display Properties
		// cells
		bool scaledBackColor = true;
		/// <summary>
		/// When set, the cell paint rounds each data value to the decimal places in use, clamps it
		/// into the limits and writes the result back into the cell.
		/// </summary>
		bool cellCheckMinMax = true;
		decimal cellMinimumValue = 0;
		decimal cellMaximumValue = 10;
		int cellDecimalPlaces = 0;
		/// <summary>
		/// Kept in step with cellDecimalPlaces by the CellDecimalPlaces setter; for example two
		/// places gives "0.00".
		/// </summary>
		string stringCellFormat = "0";
		Size cellSize = new Size(CELL_WIDTH, CELL_HEIGHT);
		Color cellEditingBackcolor = Color.LawnGreen;
		Color cellEditingForecolor = Color.Black;
		Color cellEditingCursorColor = Color.White;
		Color cellBackcolor = Color.White;
		Color cellBordercolor = Color.Black;
		CellBorderStyle cellBorderStyle = CellBorderStyle.Rectangle;
		Color cellTextcolor = Color.Black;
		Font cellFont = new Font("Microsoft Sans Serif", 12, FontStyle.Regular);
		Color cellSelectedBackcolor = Color.DeepSkyBlue;
		Color cellSelectedTextcolor = Color.Black;
		/// <summary>
		/// The hover overlay colour carries its own alpha. The colour setter applies
		/// cellMouseOverOpacity to any colour given, and the opacity setter rewrites only the alpha
		/// of the current colour.
		/// </summary>
		Color cellMouseOverBackcolor = Color.FromArgb(100, Color.Silver);
		byte cellMouseOverOpacity = 100;

		// grid header cells
		int headerRowCellWidth = 100;
		/// <summary>
		/// headerRowCellWidth above is the width of both the corner panel and the whole row header
		/// column.
		/// </summary>
		Color headerBackcolor = Color.Silver;
		Color headerBordercolor = Color.Black;
		CellBorderStyle headerBorderStyle = CellBorderStyle.Rounded;
		Color headerTextcolor = Color.Black;
		Font headerFont = new Font("Microsoft Sans Serif", 12, FontStyle.Regular);
		string headerText = "Grid";
		Color headerCellMouseOverBackcolor = Color.FromArgb(100, Color.White);
		byte headerCellMouseOverOpacity = 120;

		// column header cells
		Color columnHeaderBackcolor = Color.Silver;
		/// <summary>
		/// Column header values are clamped to the limits below while painting, and with the
		/// ascending check on, any value not above its right neighbour marks the left cell of the
		/// pair in the error colours.
		/// </summary>
		Color columnHeaderBordercolor = Color.Black;
		CellBorderStyle columnHeaderBorderStyle = CellBorderStyle.Rounded;
		Color columnCellTextcolor = Color.Black;
		Font columnHeaderFont = new Font("Arial", 12, FontStyle.Bold | FontStyle.Italic);
		Color columnHeaderSelectedBackcolor = Color.Gray;
		Color columnHeaderSelectedTextcolor = Color.White;

		/// <summary>
		/// Decimal places for column header display and for the scaled column header exports; the
		/// format string is rebuilt by ColumnHeaderDecimalPlaces.
		/// </summary>
		int columnHeaderDecimalPlaces = 0;
		string stringColumnHeaderCellFormat = "0";

		bool columnHeaderCheckMinMax = true;
		decimal columnHeaderMinimumValue = 0;
		decimal columnHeaderMaximumValue = 20000;
		bool columnHeaderCheckAscending = true;
		Color columnHeaderErrorBackcolor = Color.Red;
		Color columnHeaderErrorTextcolor = Color.White;
		Color columnHeaderCellMouseOverBackcolor = Color.FromArgb(120, Color.White);
		byte columnHeaderCellMouseOverOpacity = 120;

		// row header cells
		Color rowHeaderBackcolor = Color.Silver;
		/// <summary>
		/// Same set of settings as the column headers, applied to the row header column.
		/// </summary>
		Color rowHeaderBordercolor = Color.Black;
		CellBorderStyle rowHeaderBorderStyle = CellBorderStyle.Rounded;
		Color rowHeaderTextcolor = Color.Black;
		Font rowHeaderFont = new Font("Arial", 12, FontStyle.Bold | FontStyle.Italic, GraphicsUnit.Point, 0);
		Color rowHeaderSelectedBackcolor = Color.Gray;
		Color rowHeaderSelectedTextcolor = Color.White;

		/// <summary>
		/// Decimal places for row header display and the scaled row header exports; the format
		/// string is rebuilt by RowHeaderDecimalPlaces.
		/// </summary>
		int rowHeaderDecimalPlaces = 0;
		string stringRowHeaderCellFormat = "0";

		bool rowHeaderCheckMinMax = true;
		decimal rowHeaderMinimumValue = 0;
		decimal rowHeaderMaximumValue = 20000;
		bool rowHeaderCheckAscending = true;
		Color rowHeaderErrorBackcolor = Color.Red;
		Color rowHeaderErrorTextcolor = Color.White;
		Color rowHeaderCellMouseOverBackcolor = Color.FromArgb(120, Color.White);
		byte rowHeaderCellMouseOverOpacity = 120;

		#endregion

		#region Data Options
		// grid dimensions
		int rows = 10;
		/// <summary>
		/// rows and columns are the target sizes. The cell lists can be shorter until
		/// InitializeGridData or a header paint adds the missing cells, which is why the layout and
		/// the cell paint read list counts as well.
		/// </summary>
		int minimumNumberOfRows = 10;
		int maximumNumberOfRows = 30;
		/// <summary>
		/// With auto fill, the row header paint overwrites each row header with its 1-based row
		/// number on every paint, and the ascending check is skipped.
		/// </summary>
		bool rowHeaderReadOnly = false;
		bool rowHeaderAutoFill = true;

		int columns = 4;
		int minimumNumberOfColumns = 1;
		int maximumNumberOfColumns = 30;
		bool columnHeaderReadOnly = false;
		/// <summary>
		/// Only gates the insert, duplicate and delete items of the column header menu; the public
		/// ColumnInsert, ColumnDelete and ColumnDuplicate methods do not read it.
		/// </summary>
		bool columnEditing = false;

		// grid data
		List<GridCell> columnHeaderCells = new List<GridCell>();
		/// <summary>
		/// columnHeaderCells[i] belongs to gridColumns[i], and every column's NumericCellList holds
		/// one cell per entry in rowHeaderCells, so index r of a column and of rowHeaderCells
		/// describe the same row.
		/// </summary>
		List<GridCell> rowHeaderCells = new List<GridCell>();
		List<GridCellColumn> gridColumns = new List<GridCellColumn>();
		#endregion

		#region Cell Editing Variables

		/// <summary>
		/// The one cell being edited, or null. StartEditingCell sets it, StopEditingCell and Escape
		/// clear it, and the blink timer repaints only while it is set.
		/// </summary>
		GridCell editingCell = null;

		#endregion

		#region Undo / Redo Variables
		// this is an undo /redo structure to allow 5 levels of undo/redo
		// a list is used for each level
		// level 0 is the older than level 1, etc.

		private const int numberOfUndoLevels = 5;
		/// <summary>
		/// Parallel snapshots: index k of the three arrays together holds one saved grid, headers
		/// and data columns.
		/// </summary>
		List<GridCell>[] columnUndoList = new List<GridCell>[numberOfUndoLevels];
		List<GridCell>[] rowUndoList = new List<GridCell>[numberOfUndoLevels];
		List<GridCellColumn>[] gridColumnsUndoList = new List<GridCellColumn>[numberOfUndoLevels];

		#endregion

		#region Clipboard Variables

		/// <summary>
		/// Filled by ParseClipboardData from the filtered lines: the line count, and the field
		/// count of the first line, which ReadCsv makes the count of every kept line.
		/// </summary>
		int numberOfRowsInClipboardData = 0;
		int numberOfColumnsInClipboardData = 0;
		/// <summary>
		/// Carries the parsed clipboard block from ParseClipboardData to PasteDataToGrid; null
		/// after a failed parse.
		/// </summary>
		List<List<string>> parsedData = null;
		/// <summary>
		/// Number of filled undo slots, from 0 to numberOfUndoLevels. SetUndoList writes at this
		/// index and GetUndoList restores from the one below it.
		/// </summary>
		int undoPtr = 0;

		#endregion

		#region Cell Selecting Variables
		/// <summary>
		/// Anchor of the current selection as column X and row Y; range selection by mouse drag or
		/// Shift+arrows runs from here to the pointer or key cursor.
		/// </summary>
		Point cellSelectStart = new Point();

		// keep track of grid cell selection
		GridCell selectedCell = null;
		/// <summary>
		/// Rebuilt from the Selected flags by BuildSelectionList, which replaces the list object on
		/// each rebuild.
		/// </summary>
		List<GridCell> selectedCellList = new List<GridCell>();

		/// <summary>
		/// Set by a mouse down on a data cell, a column header or a row header and cleared on mouse
		/// up. While one is set, mouse moves extend the selection instead of tracking the hover
		/// highlight.
		/// </summary>
		bool mouseSelectionHit = false;
		bool mouseColumnSelect = false;
		bool mouseRowSelect = false;
		bool gridHeaderMouseOver = false;

		// keep track of keyboard selection - please note cell selecing
		// get position from cell mouse position, while key selecting has
		// no mouse position to work with.
		Point cellKeySelect = new Point();

		// use this for columns and rows
		Point mouseDownColumnHeader = new Point();
		/// <summary>
		/// The Scroll variants hold the pointer in content coordinates, the panel position with the
		/// scroll offset added back, so they can be tested against the MouseHitArea rectangles that
		/// the header paints store before their drawing is shifted.
		/// </summary>
		Point mouseDownScrollColumnHeader = new Point();

		Point mouseDownRowHeader = new Point();
		Point mouseDownScrollRowHeader = new Point();

		Point mouseDown = new Point();
		/// <summary>
		/// In the data cells it works the other way: panelGridCells moves with the scroll, so
		/// e.Location already matches MouseHitArea, and mouseDownScroll adds the negative scroll
		/// offset to get the pointer's place inside the visible gridPanel for the auto-scroll edge
		/// tests.
		/// </summary>
		Point mouseDownScroll = new Point();
		#endregion

		#region AutoScroll Feature

		/// <summary>
		/// Paces drag auto-scrolling: each 80 ms tick sets scrollTimerFlag, and ScrollUp,
		/// ScrollDown, ScrollLeft and ScrollRight move only when they can consume that flag, so one
		/// step per tick however many mouse moves arrive.
		/// </summary>
		System.Timers.Timer scrollTimer = new System.Timers.Timer(80);
		bool scrollTimerFlag = false;

		#endregion

		#region Constructor

		/// <summary>
		/// Builds the panels, wires every handler, starts both timers and builds the toolbar and
		/// menus. No cells are created here; the lists stay empty until the first header paint or
		/// an assignment to Rows or Columns fills them.
		/// </summary>
		public JalbevelGrid()
		{

			// create undo / redo lists
			for (int i = 0; i < numberOfUndoLevels; i++)
			{
				// Each undo level starts as an empty list, so SetUndoList can Clear and Add
				// without null checks.
				columnUndoList[i] = new List<GridCell>();
				rowUndoList[i] = new List<GridCell>();
                gridColumnsUndoList[i] = new List<GridCellColumn>();
			}

			#region Panel Initialization

			// add sub panels to the main panel
			panelControls = new GridSubPanel();
			// Each sub panel forwards its paint and mouse events through GridSubPanel* events,
			// which this control handles.
			panelControls.GridSubPanelOnPaint += new EventHandler<PaintEventArgs>(panelControls_GridSubPanelOnPaint);

			panelGridColumnHeader = new GridSubPanel();
			panelGridColumnHeader.GridSubPanelOnPaint += new EventHandler<PaintEventArgs>(panelGridColumnHeader_GridSubPanelOnPaint);

			panelGridHeader = new GridSubPanel();
			panelGridHeader.GridSubPanelOnPaint += new EventHandler<PaintEventArgs>(panelGridHeader_GridSubPanelOnPaint);

			panelGridRowHeader = new GridSubPanel();
			panelGridRowHeader.GridSubPanelOnPaint += new EventHandler<PaintEventArgs>(panelGridRowHeader_GridSubPanelOnPaint);

			panelGridCells = new GridSubPanel();
			panelGridCells.GridSubPanelOnPaint += new EventHandler<PaintEventArgs>(panelGridCells_GridSubPanelOnPaint);

			// Only panelGridCells goes inside gridPanel, so only the cells scroll natively; the
			// headers follow through gridPanel_Scroll and their own paint offset.
			gridPanel = new Panel();
			gridPanel.Controls.Add(panelGridCells);
			// AutoScroll makes gridPanel show scroll bars when panelGridCells outgrows it;
			// SetPanelLocationAndSize decides how large each of them is.
			gridPanel.AutoScroll = true;
			gridPanel.Scroll += new ScrollEventHandler(gridPanel_Scroll);

			this.Controls.Add(panelControls);
			this.Controls.Add(panelGridColumnHeader);
			this.Controls.Add(panelGridHeader);
			this.Controls.Add(panelGridRowHeader);
			this.Controls.Add(gridPanel);
			// Puts gridPanel at the back of the z-order, so the toolbar and header panels stay on
			// top of it where they meet.
			gridPanel.SendToBack();

			// The corner panel reacts only to down, enter and leave; both header panels and the
			// cells also track moves, releases, leaving and double clicks.
			panelGridHeader.GridSubPanelOnMouseDown += new EventHandler<MouseEventArgs>(panelGridHeader_GridSubPanelOnMouseDown);
			panelGridHeader.GridSubPanelOnMouseEnter += new EventHandler<EventArgs>(panelGridHeader_GridSubPanelOnMouseEnter);
			panelGridHeader.GridSubPanelOnMouseLeave += new EventHandler<EventArgs>(panelGridHeader_GridSubPanelOnMouseLeave);

			panelGridColumnHeader.GridSubPanelOnMouseDown += new EventHandler<MouseEventArgs>(panelGridColumnHeader_GridSubPanelOnMouseDown);
			panelGridColumnHeader.GridSubPanelOnMouseUp += new EventHandler<MouseEventArgs>(panelGridColumnHeader_GridSubPanelOnMouseUp);
			panelGridColumnHeader.GridSubPanelOnMouseMove += new EventHandler<MouseEventArgs>(panelGridColumnHeader_GridSubPanelOnMouseMove);
			panelGridColumnHeader.GridSubPanelOnMouseLeave += new EventHandler<EventArgs>(panelGridColumnHeader_GridSubPanelOnMouseLeave);
			panelGridColumnHeader.GridSubPanelOnMouseDoubleClick += new EventHandler<MouseEventArgs>(panelGridColumnHeader_GridSubPanelOnMouseDoubleClick);

			panelGridRowHeader.GridSubPanelOnMouseDown += new EventHandler<MouseEventArgs>(panelGridRowHeader_GridSubPanelOnMouseDown);
			panelGridRowHeader.GridSubPanelOnMouseUp += new EventHandler<MouseEventArgs>(panelGridRowHeader_GridSubPanelOnMouseUp);
			panelGridRowHeader.GridSubPanelOnMouseMove += new EventHandler<MouseEventArgs>(panelGridRowHeader_GridSubPanelOnMouseMove);
			panelGridRowHeader.GridSubPanelOnMouseLeave += new EventHandler<EventArgs>(panelGridRowHeader_GridSubPanelOnMouseLeave);
			panelGridRowHeader.GridSubPanelOnMouseDoubleClick += new EventHandler<MouseEventArgs>(panelGridRowHeader_GridSubPanelOnMouseDoubleClick);

			panelGridCells.GridSubPanelOnMouseDown += new EventHandler<MouseEventArgs>(panelGridCells_GridSubPanelOnMouseDown);
			panelGridCells.GridSubPanelOnMouseUp += new EventHandler<MouseEventArgs>(panelGridCells_GridSubPanelOnMouseUp);
			panelGridCells.GridSubPanelOnMouseMove += new EventHandler<MouseEventArgs>(panelGridCells_GridSubPanelOnMouseMove);
			panelGridCells.GridSubPanelOnMouseLeave += new EventHandler<EventArgs>(panelGridCells_GridSubPanelOnMouseLeave);
			panelGridCells.GridSubPanelOnMouseDoubleClick += new EventHandler<MouseEventArgs>(panelGridCells_GridSubPanelOnMouseDoubleClick);

			#endregion

			// Every cell and header string is drawn centred both ways in its rectangle with this
			// one format.
			stringFormatCell = new StringFormat();
			stringFormatCell.Alignment = StringAlignment.Center;
			stringFormatCell.LineAlignment = StringAlignment.Center;

			#region The Timers
			cursorTimer.Elapsed += new ElapsedEventHandler(cursorTimer_Elapsed);
			cursorTimer.AutoReset = true;
			// Both timers start at once. The blink repaints the panels, so its Elapsed is
			// marshalled to the UI thread; the scroll timer only sets a flag.
			cursorTimer.SynchronizingObject = this;
			cursorTimer.Enabled = true;

			scrollTimer.Elapsed += new ElapsedEventHandler(scrollTimer_Elapsed);
			scrollTimer.AutoReset = true;
			scrollTimer.Enabled = true;
			#endregion

			#region Initialize Editing Controls

			// The toolbar controls go into panelControls, which must already exist at this point.
			InitializeEditingControls();

			#endregion

			// These run after the panels exist, because each assigns its menu to a panel's
			// ContextMenuStrip.
			InitializeGridHeaderContextMenu();
			InitializeColumnHeaderContextMenu();
			InitializeRowHeaderContextMenu();
			InitializeGridContextMenu();

			panelControls.Location = new Point(0, 0);
			// Gives the control its default size of 800 by 400 pixels.
			this.Size = new Size(800, 400);
		}

		/// <summary>
		/// The timers stop with the control, so no tick reaches it once it is gone.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				cursorTimer.Dispose();
				scrollTimer.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion

		#region JalbevelGrid Editing Control Methods

		[System.ComponentModel.Description("Enable editing controls")]
		[System.ComponentModel.Category("Editing")]
		public bool EnableEditingControls
		{
			get { return enableEditingControls; }
			set
			{
				// InvalidateAllPanels re-runs the layout, which gives panelControls zero height
				// when disabled, so the header and cell panels move up by the 40 pixels the
				// toolbar used.
				enableEditingControls = value;

				this.panelControls.Enabled = enableEditingControls;
				this.panelControls.Visible = enableEditingControls;

				this.InvalidateAllPanels();
            }
		}

		/// <summary>
		/// Places the toolbar controls at fixed pixel offsets inside panelControls, shifted by
		/// controlOffsetX and controlLocationY, and hooks the five buttons. The math box takes its
		/// limits from the editing fields, so changing those fields before this call changes the
		/// starting values.
		/// </summary>
		private void InitializeEditingControls()
        {
            this.numericUpDownGridMath.Minimum = editingMinimum;
            this.numericUpDownGridMath.Maximum = editingMaximum;
            this.numericUpDownGridMath.DecimalPlaces = editingDecimalPlaces;
            this.numericUpDownGridMath.Increment = editingIncrement;
            this.numericUpDownGridMath.AutoSize = false;
            // The 24-pixel boxes sit 4 pixels lower than the 30-pixel buttons, and the 28-pixel
            // percentage label 1 pixel lower, so the row lines up.
            this.numericUpDownGridMath.Location = new Point(5 + controlOffsetX, controlLocationY + 4);
            this.numericUpDownGridMath.Size = new Size(100, 24);
            this.numericUpDownGridMath.TextAlign = HorizontalAlignment.Center;
            this.numericUpDownGridMath.Font = new Font("Microsoft Sans Serif", 10.0F, FontStyle.Regular, GraphicsUnit.Point);
            this.panelControls.Controls.Add(this.numericUpDownGridMath);

            this.buttonAdd.Text = "";
            this.buttonAdd.Image = global::CalleLin.Properties.Resources.Plus;
            this.buttonAdd.AutoSize = false;
            this.buttonAdd.Size = new Size(30, 30);
            this.buttonAdd.Location = new Point(110 + controlOffsetX, controlLocationY);
            this.panelControls.Controls.Add(this.buttonAdd);
            this.buttonAdd.Click += new EventHandler(buttonAdd_Click);

            this.buttonSubtract.Text = "";
            this.buttonSubtract.Image = global::CalleLin.Properties.Resources.Minus;
            this.buttonSubtract.AutoSize = false;
            this.buttonSubtract.Size = new Size(30, 30);
            this.buttonSubtract.Location = new Point(146 + controlOffsetX, controlLocationY);
            this.panelControls.Controls.Add(this.buttonSubtract);
            this.buttonSubtract.Click += new EventHandler(buttonSubtract_Click);

            this.buttonEqual.Text = "";
            this.buttonEqual.Image = global::CalleLin.Properties.Resources.EqualSign;
            this.buttonEqual.AutoSize = false;
            this.buttonEqual.Size = new Size(30, 30);
            this.buttonEqual.Location = new Point(182 + controlOffsetX, controlLocationY);
            this.panelControls.Controls.Add(this.buttonEqual);
            this.buttonEqual.Click += new EventHandler(buttonEqual_Click);

            // percentage controls

            this.labelPercentage.Text = "";
            this.labelPercentage.Image = global::CalleLin.Properties.Resources.Percentage;
            this.labelPercentage.AutoSize = false;
            this.labelPercentage.Size = new Size(28, 28);
            this.labelPercentage.Location = new Point(250 + controlOffsetX, controlLocationY + 1);
            this.panelControls.Controls.Add(this.labelPercentage);

            this.numericUpDownPercentage.Minimum = 0;
            this.numericUpDownPercentage.Maximum = 100;
            this.numericUpDownPercentage.DecimalPlaces = 0;
            this.numericUpDownPercentage.Increment = 1;
            this.numericUpDownPercentage.AutoSize = false;
            this.numericUpDownPercentage.Location = new Point(280 + controlOffsetX, controlLocationY + 4);
            this.numericUpDownPercentage.Size = new Size(60, 24);
            this.numericUpDownPercentage.TextAlign = HorizontalAlignment.Center;
            this.numericUpDownPercentage.Font = new Font("Microsoft Sans Serif", 10.0F, FontStyle.Regular, GraphicsUnit.Point);
            this.panelControls.Controls.Add(this.numericUpDownPercentage);

            this.buttonPercentageIncrease.Text = "";
            this.buttonPercentageIncrease.Image = global::CalleLin.Properties.Resources.ArrowUp;
            this.buttonPercentageIncrease.AutoSize = false;
            this.buttonPercentageIncrease.Size = new Size(30, 30);
            this.buttonPercentageIncrease.Location = new Point(346 + controlOffsetX, controlLocationY);
            this.panelControls.Controls.Add(this.buttonPercentageIncrease);
            this.buttonPercentageIncrease.Click += new EventHandler(buttonPercentageIncrease_Click);

            this.buttonPercentageDecrease.Text = "";
            this.buttonPercentageDecrease.Image = global::CalleLin.Properties.Resources.ArrowDown;
            this.buttonPercentageDecrease.AutoSize = false;
            this.buttonPercentageDecrease.Size = new Size(30, 30);
            this.buttonPercentageDecrease.Location = new Point(382 + controlOffsetX, controlLocationY);
            this.panelControls.Controls.Add(this.buttonPercentageDecrease);
            this.buttonPercentageDecrease.Click += new EventHandler(buttonPercentageDecrease_Click);
        }

        /// <summary>
        /// Shrinks every selected data cell by the percentage: the factor is (100 − p) / 100, so p
        /// = 10 gives 0.9 and a value of 50 becomes 45, while p = 100 sets the cells to 0. Values
        /// are written straight into Value, so rounding and clamping happen at the next paint.
        /// </summary>
        void buttonPercentageDecrease_Click(object sender, EventArgs e)
        {
            // SelectedCells rebuilds the selection from the Selected flags on every read.
            List<GridCell> lstCells = SelectedCells;
            decimal scaleFactor = this.numericUpDownPercentage.Value;
			scaleFactor = 100 - scaleFactor;
			scaleFactor = scaleFactor / 100;

            // The undo snapshot is taken only when there is something to change, so an empty
            // selection leaves the undo history alone and raises nothing.
            if (lstCells.Count > 0)
            {
                // for undo
                SetUndoList();

                foreach (var p in lstCells)
                {
					p.Value *= scaleFactor;
				}

                InvalidateAllPanels();
                // Focus goes back to the grid after the button click, so the next key presses
                // reach OnKeyDown and OnKeyPress instead of the button.
                this.Focus();
                // OnGridChange fires once for the whole batch, not once per cell.
                if (OnGridChange != null)
                    GridChange(new EventArgs());
            }
        }

        /// <summary>
        /// Grows every selected cell by the percentage: the factor is 1 + p / 100, so p = 10 gives
        /// 1.1 and a value of 50 becomes 55. With p = 0 the values stay the same but a snapshot is
        /// still saved and the change event still fires.
        /// </summary>
        void buttonPercentageIncrease_Click(object sender, EventArgs e)
        {
            List<GridCell> lstCells = SelectedCells;
            decimal scaleFactor = this.numericUpDownPercentage.Value;
            scaleFactor = scaleFactor / 100;
			scaleFactor = scaleFactor + 1;

            if (lstCells.Count > 0)
            {
                // for undo
                SetUndoList();

                foreach (var p in lstCells)
                {
					p.Value *= scaleFactor;
				}

                InvalidateAllPanels();
                this.Focus();
                if (OnGridChange != null)
                    GridChange(new EventArgs());
            }
        }

        /// <summary>
        /// Subtracts the operand from each selected cell, e.g. 5 minus 1.5 gives 3.5. A result
        /// below the cell minimum stays in the cell until the next paint, which clamps it through
        /// UpdateCellValue and so may raise OnGridChange a second time.
        /// </summary>
        void buttonSubtract_Click(object sender, EventArgs e)
        {
            List<GridCell> lstCells = SelectedCells;

            if (lstCells.Count > 0)
            {
                // for undo
                SetUndoList();

                foreach (var p in lstCells)
                    p.Value = p.Value - this.numericUpDownGridMath.Value;

                InvalidateAllPanels();
                this.Focus();
                if (OnGridChange != null)
                    GridChange(new EventArgs());
            }
        }

        /// <summary>
        /// Adds the operand to each selected cell; as with subtract, a result above the limit is
        /// clamped only when the cells are next painted.
        /// </summary>
        void buttonAdd_Click(object sender, EventArgs e)
        {
            List<GridCell> lstCells = SelectedCells;

            if (lstCells.Count > 0)
            {
                // for undo
                SetUndoList();

                foreach (var p in lstCells)
                    p.Value = p.Value + this.numericUpDownGridMath.Value;

                InvalidateAllPanels();
                this.Focus();
                if (OnGridChange != null)
                    GridChange(new EventArgs());
            }
        }

        /// <summary>
        /// Sets every selected cell to the operand, so selecting a block and pressing this fills it
        /// with one value.
        /// </summary>
        void buttonEqual_Click(object sender, EventArgs e)
        {
            List<GridCell> lstCells = SelectedCells;

            if (lstCells.Count > 0)
            {
                // for undo
                SetUndoList();

                foreach (var p in lstCells)
                    p.Value = this.numericUpDownGridMath.Value;

                InvalidateAllPanels();
                this.Focus();
                if (OnGridChange != null)
                    GridChange(new EventArgs());
            }
        }

        /// <summary>
        /// Each Editing* property stores the value and pushes it straight into
        /// numericUpDownGridMath; none of them touches values already in the grid or repaints.
        /// </summary>
        [System.ComponentModel.Description("Grid editing NumericUpDown min value")]
        [System.ComponentModel.Category("Grid Editing Options")]
        public decimal EditingMinimum
        {
            get { return editingMinimum; }
            set
            {
                editingMinimum = value;
                this.numericUpDownGridMath.Minimum = editingMinimum;
            }
        }

        [System.ComponentModel.Description("Grid editing NumericUpDown max value")]
        [System.ComponentModel.Category("Grid Editing Options")]
        public decimal EditingMaximum
        {
            get { return editingMaximum; }
            set
            {
                editingMaximum = value;
                this.numericUpDownGridMath.Maximum = editingMaximum;
            }
        }

        [System.ComponentModel.Description("Grid editing NumericUpDown decimal places")]
        [System.ComponentModel.Category("Grid Editing Options")]
        public int EditingDecimalPlaces
        {
            get { return editingDecimalPlaces; }
            set
            {
                editingDecimalPlaces = value;
                this.numericUpDownGridMath.DecimalPlaces = editingDecimalPlaces;
            }
        }

        [System.ComponentModel.Description("Grid editing NumericUpDown increment")]
        [System.ComponentModel.Category("Grid Editing Options")]
        public decimal EditingIncrement
        {
            get { return editingIncrement; }
            set
            {
                editingIncrement = value;
                this.numericUpDownGridMath.Increment = editingIncrement;
            }
        }

		#endregion


		#region Grid Header Context Menu Methods

		/// <summary>
		/// The corner menu offers copy and paste of the current selection; paste starts at the
		/// first selected cell, like the other paste entries.
		/// </summary>
		private void InitializeGridHeaderContextMenu()
		{
			#region Grid Header Context Menu

            menuItemGridHeaderCopy = new ToolStripMenuItem("Copy", global::CalleLin.Properties.Resources.Copy);
			contextMenuGridHeader.Items.Add(menuItemGridHeaderCopy);
			menuItemGridHeaderCopy.Click += new EventHandler(menuItemGridHeaderCopy_Click);

            menuItemGridHeaderPaste = new ToolStripMenuItem("Paste", global::CalleLin.Properties.Resources.Paste);
			contextMenuGridHeader.Items.Add(menuItemGridHeaderPaste);
			menuItemGridHeaderPaste.Click += new EventHandler(menuItemGridHeaderPaste_Click);

			// assign menu to grid header panel
			panelGridHeader.ContextMenuStrip = contextMenuGridHeader;
			#endregion
		}

		void menuItemGridHeaderPaste_Click(object sender, EventArgs e)
		{
			PasteClipboardData();
		}

		void menuItemGridHeaderCopy_Click(object sender, EventArgs e)
		{
			this.CopySelectedCellsToClipBoard();
		}

		#endregion

		#region Column Header Context Menu Methods

		/// <summary>
		/// The column menu's paste item starts disabled and is enabled only by this menu's copy
		/// item, while CopySelectedCellsToClipBoard disables it again at the start of every copy.
		/// </summary>
		private void InitializeColumnHeaderContextMenu()
		{
			#region Column Header Context Menu

            menuItemColumnHeaderCopy = new ToolStripMenuItem("Copy Column Data", global::CalleLin.Properties.Resources.Copy);
            contextMenuColumnHeader.Items.Add(menuItemColumnHeaderCopy);
			menuItemColumnHeaderCopy.Click += new EventHandler(menuItemColumnHeaderCopy_Click);

            menuItemColumnHeaderPaste = new ToolStripMenuItem("Paste Column Data", global::CalleLin.Properties.Resources.Paste);
			menuItemColumnHeaderPaste.Enabled = false;
			contextMenuColumnHeader.Items.Add(menuItemColumnHeaderPaste);
			menuItemColumnHeaderPaste.Click += new EventHandler(menuItemColumnHeaderPaste_Click);

			contextMenuColumnHeader.Items.Add("-");

            menuItemColumnHeaderDuplicate = new ToolStripMenuItem("Duplicate Column(s)", global::CalleLin.Properties.Resources.duplicate);
			contextMenuColumnHeader.Items.Add(menuItemColumnHeaderDuplicate);
			menuItemColumnHeaderDuplicate.Click += new EventHandler(menuItemColumnHeaderDuplicate_Click);

			contextMenuColumnHeader.Items.Add("-");

            menuItemColumnHeaderInsert = new ToolStripMenuItem("Insert Column(s)", global::CalleLin.Properties.Resources.InsertColumn);
			contextMenuColumnHeader.Items.Add(menuItemColumnHeaderInsert);
			menuItemColumnHeaderInsert.Click += new EventHandler(menuItemColumnHeaderInsert_Click);

            menuItemColumnHeaderDelete = new ToolStripMenuItem("Delete Column(s)", global::CalleLin.Properties.Resources.DeleteColumn);
			contextMenuColumnHeader.Items.Add(menuItemColumnHeaderDelete);
			menuItemColumnHeaderDelete.Click += new EventHandler(menuItemColumnHeaderDelete_Click);

			// assign menu to grid column header panel
			panelGridColumnHeader.ContextMenuStrip = contextMenuColumnHeader;
			#endregion

			this.contextMenuColumnHeader.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuColumnHeader_Opening);

		}

		/// <summary>
		/// Recomputes the structural items each time the menu opens: all three are off without
		/// ColumnEditing; otherwise delete needs more columns than the minimum, and duplicate and
		/// insert need fewer than the maximum. With the defaults of 1 to 30 columns and 4 present,
		/// all three are enabled.
		/// </summary>
		private void contextMenuColumnHeader_Opening(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (!columnEditing)
			{
				menuItemColumnHeaderDelete.Enabled = false;
				menuItemColumnHeaderDuplicate.Enabled = false;
				menuItemColumnHeaderInsert.Enabled = false;
				return;
			}

			if (columns <= minimumNumberOfColumns)
				menuItemColumnHeaderDelete.Enabled = false;
			else
				menuItemColumnHeaderDelete.Enabled = true;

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
		/// Removes as many columns as have selected headers, starting at the first selected one;
		/// selecting columns 1 and 3 gives a count of 2 at index 1, which removes columns 1 and 2.
		/// With nothing selected the index is -1 and ColumnDelete returns at once.
		/// </summary>
		void menuItemColumnHeaderDelete_Click(object sender, EventArgs e)
		{
			int numberToRemove = GetSelectedColumnCount();
			int colIndex = GetFirstSelectedColumn();
			ColumnDelete(colIndex,numberToRemove);
		}

		/// <summary>
		/// Inserts as many blank columns as have selected headers, in front of the first selected
		/// one.
		/// </summary>
		void menuItemColumnHeaderInsert_Click(object sender, EventArgs e)
		{
			int numberToInsert = GetSelectedColumnCount();
			int colIndex = GetFirstSelectedColumn();
			ColumnInsert(colIndex, numberToInsert);
		}

		/// <summary>
		/// Duplicates the first selected column once for each selected header, placing the copies
		/// in front of it.
		/// </summary>
		void menuItemColumnHeaderDuplicate_Click(object sender, EventArgs e)
		{
			int numberToDuplicate = GetSelectedColumnCount();
			int colIndex = GetFirstSelectedColumn();
			ColumnDuplicate(colIndex, numberToDuplicate);
		}

		void menuItemColumnHeaderPaste_Click(object sender, EventArgs e)
		{
			PasteClipboardData();
		}

		/// <summary>
		/// Paste becomes available only after a copy made from this menu; the item is enabled even
		/// when the copy found nothing selected.
		/// </summary>
		void menuItemColumnHeaderCopy_Click(object sender, EventArgs e)
		{
			this.CopySelectedCellsToClipBoard();
			menuItemColumnHeaderPaste.Enabled = true;
		}

		#endregion

		#region Row Header Context Menu Methods

		/// <summary>
		/// Same layout as the column menu: copy, paste, duplicate, insert and delete, with paste
		/// starting disabled.
		/// </summary>
		private void InitializeRowHeaderContextMenu()
		{
			#region Row Header Context Menu

            menuItemRowHeaderCopy = new ToolStripMenuItem("Copy Row Data", global::CalleLin.Properties.Resources.Copy);
            contextMenuRowHeader.Items.Add(menuItemRowHeaderCopy);
			menuItemRowHeaderCopy.Click += new EventHandler(menuItemRowHeaderCopy_Click);

            menuItemRowHeaderPaste = new ToolStripMenuItem("Paste Row Data", global::CalleLin.Properties.Resources.Paste);
			menuItemRowHeaderPaste.Enabled = false;
			contextMenuRowHeader.Items.Add(menuItemRowHeaderPaste);
			menuItemRowHeaderPaste.Click += new EventHandler(menuItemRowHeaderPaste_Click);

			contextMenuRowHeader.Items.Add("-");

            menuItemRowHeaderDuplicate = new ToolStripMenuItem("Duplicate Row(s)", global::CalleLin.Properties.Resources.duplicate);
			contextMenuRowHeader.Items.Add(menuItemRowHeaderDuplicate);
			menuItemRowHeaderDuplicate.Click += new EventHandler(menuItemRowHeaderDuplicate_Click);

			contextMenuRowHeader.Items.Add("-");

            menuItemRowHeaderInsert = new ToolStripMenuItem("Insert Row(s)", global::CalleLin.Properties.Resources.InsertColumn);
			contextMenuRowHeader.Items.Add(menuItemRowHeaderInsert);
			menuItemRowHeaderInsert.Click += new EventHandler(menuItemRowHeaderInsert_Click);

            menuItemRowHeaderDelete = new ToolStripMenuItem("Delete Row(s)", global::CalleLin.Properties.Resources.DeleteColumn);
			contextMenuRowHeader.Items.Add(menuItemRowHeaderDelete);
			menuItemRowHeaderDelete.Click += new EventHandler(menuItemRowHeaderDelete_Click);

			// assign menu to grid row header panel
			panelGridRowHeader.ContextMenuStrip = contextMenuRowHeader;
			#endregion

			this.contextMenuRowHeader.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuRowHeader_Opening);

		}

		/// <summary>
		/// Unlike the column menu, no editing flag gates these items, only the row limits. With the
		/// default 10 rows and a minimum of 10, delete is disabled until rows have been added.
		/// </summary>
		private void contextMenuRowHeader_Opening(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (rows <= minimumNumberOfRows)
				menuItemRowHeaderDelete.Enabled = false;
			else
				menuItemRowHeaderDelete.Enabled = true;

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
		/// Same pattern as the column items: the count of selected row headers, starting at the
		/// first selected one; with none selected, the position is -1 and the row method returns
		/// without change.
		/// </summary>
		void menuItemRowHeaderDelete_Click(object sender, EventArgs e)
		{
			int numberToRemove = this.GetSelectedRowCount();
			int rowPosition = this.GetFirstSelectedRow();
			RowDelete(rowPosition, numberToRemove);
		}

		void menuItemRowHeaderInsert_Click(object sender, EventArgs e)
		{
			int numberToInsert = this.GetSelectedRowCount();
			int rowPosition = this.GetFirstSelectedRow();
			RowInsert(rowPosition, numberToInsert);
		}

		void menuItemRowHeaderDuplicate_Click(object sender, EventArgs e)
		{
			int numberToDuplicate = this.GetSelectedRowCount();
			int rowPosition = this.GetFirstSelectedRow();
			RowDuplicate(rowPosition, numberToDuplicate);
		}

		void menuItemRowHeaderPaste_Click(object sender, EventArgs e)
		{
			PasteClipboardData();
		}

		/// <summary>
		/// Like the column copy item, this enables the row paste item after the copy returns.
		/// </summary>
		void menuItemRowHeaderCopy_Click(object sender, EventArgs e)
		{
			this.CopySelectedCellsToClipBoard();
			menuItemRowHeaderPaste.Enabled = true;
		}

		#endregion

		#region Grid Main Context Menu Methods

		/// <summary>
		/// Attached to gridPanel, so it opens over the data cells.
		/// </summary>
		private void InitializeGridContextMenu()
		{
			#region Grid Header Context Menu
			
                menuItemGridCopy = new ToolStripMenuItem("Copy (Ctrl + C)", global::CalleLin.Properties.Resources.Copy);
			contextMenuGrid.Items.Add(menuItemGridCopy);
			menuItemGridCopy.Click += new EventHandler(menuItemGridCopy_Click);

                menuItemGridPaste = new ToolStripMenuItem("Paste (Ctrl + V)", global::CalleLin.Properties.Resources.Paste);
			contextMenuGrid.Items.Add(menuItemGridPaste);
			menuItemGridPaste.Click += new EventHandler(menuItemGridPaste_Click);

			contextMenuGrid.Items.Add("-");

                menuItemGridUndo = new ToolStripMenuItem("Undo (Ctrl + Z)", global::CalleLin.Properties.Resources.Undo_icon);
			contextMenuGrid.Items.Add(menuItemGridUndo);
			menuItemGridUndo.Click += new EventHandler(menuItemGridUndo_Click);

			// assign menu to grid panel
			gridPanel.ContextMenuStrip = contextMenuGrid;
			#endregion

		}

		/// <summary>
		/// Restores the newest snapshot. The repaint is needed here because GetUndoList only swaps
		/// the lists and does not invalidate anything.
		/// </summary>
		void menuItemGridUndo_Click(object sender, EventArgs e)
		{
			this.GetUndoList();
			this.InvalidateAllPanels();
		}

		void menuItemGridPaste_Click(object sender, EventArgs e)
		{
			this.PasteClipboardData();
		}

		void menuItemGridCopy_Click(object sender, EventArgs e)
		{
			this.CopySelectedCellsToClipBoard();
		}
		#endregion

		#region Methods for Handling Panels

		/// <summary>
		/// Computes every panel's bounds from the cell size, column formats, row count and toolbar
		/// state, and sets the gridPanel scroll ranges. It runs from OnLayout and from every
		/// InvalidateAllPanels, and it only reads the data. With the defaults: toolbar 40 high,
		/// corner 100×26 at (0,40), column header 321×26 at (100,40), row header 100×260 at (0,66),
		/// cells 321×260 in gridPanel at (100,66).
		/// </summary>
		private void SetPanelLocationAndSize()
		{
			#region Sub Panel Sizing

			// header sizes
			Size sizeGridHeader = new Size(headerRowCellWidth, cellSize.Height);

			// Columns with an enabled format use their own width; others, and columns whose list
			// entry does not exist yet, use cellSize.Width. Four default columns give 320.
			int combinedColumnWidth = 0;
			// determine grid column width
			for (int i = 0; i < columns; i++)
			{
				int colWidth = cellSize.Width;
				if (i < gridColumns.Count)
				{
					GridCellColumn gcc = gridColumns[i];
					if (gcc.ColumnFormat.EnableColumnFormat)
					{
						colWidth = gcc.ColumnFormat.Width;
					}
				}
				combinedColumnWidth = combinedColumnWidth + colWidth;
			}

			// The extra pixel leaves room for the right edge of the last border, which
			// DrawRectangle puts at the rectangle's right coordinate, one past its last inside
			// pixel.
			Size sizeGridColumnHeader = new Size(combinedColumnWidth + 1, cellSize.Height);
			Size sizeGridRowHeader = new Size(headerRowCellWidth, cellSize.Height * rows);

			// use same sizes so that values line up
			Size sizeGridCells = new Size(sizeGridColumnHeader.Width, sizeGridRowHeader.Height);

			// Scroll values are pixels of the cell block. SmallChange is one cell and LargeChange
			// four cells, so one auto-scroll step is 26 pixels vertically and 80 horizontally with
			// the default size.
			this.gridPanel.VerticalScroll.Minimum = 0;
			this.gridPanel.VerticalScroll.Maximum = sizeGridCells.Height;
			this.gridPanel.VerticalScroll.SmallChange = cellSize.Height;
			this.gridPanel.VerticalScroll.LargeChange = this.gridPanel.VerticalScroll.SmallChange * 4;

			this.gridPanel.HorizontalScroll.Minimum = 0;
			this.gridPanel.HorizontalScroll.Maximum = sizeGridCells.Width;
			this.gridPanel.HorizontalScroll.SmallChange = cellSize.Width;
			this.gridPanel.HorizontalScroll.LargeChange = this.gridPanel.HorizontalScroll.SmallChange * 4;

			Size sizeControlPanel = new Size(0, 0);

			// The toolbar is 40 pixels high and as wide as the control only while the editing
			// controls are enabled; otherwise it gets zero size and everything below starts at the
			// top.
			if (this.enableEditingControls)
			{
				// control sizing
				sizeControlPanel = new Size(this.ClientRectangle.Width, 40);
			}
			
            // set sizes for panels
            panelControls.Size = sizeControlPanel;

			panelGridHeader.Location = new Point(0, sizeControlPanel.Height);
			panelGridHeader.Size = sizeGridHeader;

			panelGridColumnHeader.Location = new Point(panelGridHeader.Width, sizeControlPanel.Height);
			panelGridColumnHeader.Size = sizeGridColumnHeader;

			panelGridRowHeader.Location = new Point(0, sizeGridHeader.Height + sizeControlPanel.Height);
			panelGridRowHeader.Size = sizeGridRowHeader;

			// gridPanel starts where the row header ends and the column header begins, so cell
			// (0,0) lines up with both headers while nothing is scrolled.
			Point locGridCells = new Point(sizeGridRowHeader.Width, sizeGridHeader.Height + sizeControlPanel.Height);
			gridPanel.Location = locGridCells;

			panelGridCells.Size = sizeGridCells;


			// sizing of the grid panel itself is a bit tricky, general rule is if the panel size grows beyond
			// the parent panel size, the scroll bars are visible, and the actual size must be reduced to
			// show the scroll bars.  The scroll bars take up window space and if not accounted for, cause rendering
			// errors.  If the parent form size is dynamic, the overall window width/size must also be accounted for.

			// calculate grid panel size and location
			int horizExtent = locGridCells.X + sizeGridCells.Width;
			int vertExtent = locGridCells.Y + sizeGridCells.Height;
			int horizScrollHeight = SystemInformation.HorizontalScrollBarHeight;
			int vertScrollWidth = SystemInformation.VerticalScrollBarWidth;

			Size sizeGridPanel;
            // By default gridPanel takes all remaining client space; for an 800×400 control with
            // the default layout that is 700×334, larger than the 321×260 cells, so no scroll bar
            // appears.
            sizeGridPanel = new Size(this.ClientRectangle.Width - locGridCells.X, this.ClientRectangle.Height - locGridCells.Y);
			// When the cells are too wide but short enough to leave room for a horizontal bar, the
			// panel height becomes the cell height plus the bar, so the bar sits right under the
			// last row instead of at the bottom of the control.
			if ((horizExtent > this.ClientRectangle.Width))
			{
				if ((vertExtent + horizScrollHeight <= this.ClientRectangle.Height))
				{
					// screen size limit in not reached, height of sizeGridPanel must be reduced
					sizeGridPanel.Height = sizeGridCells.Height + horizScrollHeight;
				}
			}
			// The mirror case: too tall but narrow enough, so the panel width becomes the cell
			// width plus the vertical bar.
			if ((vertExtent > this.ClientRectangle.Height))
				if ((horizExtent + vertScrollWidth <= this.ClientRectangle.Width))
				{
					// screen size limit in not reached, width of sizeGridPanel must be reduced
					sizeGridPanel.Width = sizeGridCells.Width + vertScrollWidth;
				}

			gridPanel.Size = sizeGridPanel;
			#endregion
		}

		/// <summary>
		/// The header panels follow the cells only when repainted, since each paint reads
		/// AutoScrollPosition and shifts its drawing; only the header on the scrolled axis is
		/// invalidated here.
		/// </summary>
		void gridPanel_Scroll(object sender, ScrollEventArgs e)
		{
			if (e.ScrollOrientation == ScrollOrientation.HorizontalScroll)
				this.panelGridColumnHeader.Invalidate();

			if (e.ScrollOrientation == ScrollOrientation.VerticalScroll)
				this.panelGridRowHeader.Invalidate();
		}

		/// <summary>
		/// The toolbar strip is painted in the control's own BackColor behind its child controls.
		/// </summary>
		void panelControls_GridSubPanelOnPaint(object sender, PaintEventArgs e)
		{
			using (SolidBrush backgroundBrush = new SolidBrush(this.BackColor))
				{
					e.Graphics.FillRectangle(backgroundBrush, this.panelControls.ClientRectangle);
				}
		}

		/// <summary>
		/// Draws the corner: background, then a translucent hover overlay while the pointer is over
		/// it, then the border, then headerText centred.
		/// </summary>
		void panelGridHeader_GridSubPanelOnPaint(object sender, PaintEventArgs e)
		{
			using (SolidBrush backgroundBrush = new SolidBrush(this.headerBackcolor))
			{
				using (SolidBrush mouseOverBackgroundBrush = new SolidBrush(this.headerCellMouseOverBackcolor))
				{
					e.Graphics.FillRectangle(backgroundBrush, this.panelGridHeader.ClientRectangle);
					if (this.gridHeaderMouseOver)
						e.Graphics.FillRectangle(mouseOverBackgroundBrush, this.panelGridHeader.ClientRectangle);
				}
			}

			using (Pen borderPen = new Pen(this.headerBordercolor))
			{
				Rectangle borderRectangle = this.panelGridHeader.ClientRectangle;
				// One pixel off each side because the border is drawn on the rectangle's right and
				// bottom coordinates; at full size those edges would fall outside the panel.
				borderRectangle.Width = borderRectangle.Width - 1;
				borderRectangle.Height = borderRectangle.Height - 1;

				if (this.headerBorderStyle == CellBorderStyle.Rounded)
					DrawRoundedRectangle(e.Graphics, borderPen, borderRectangle, 4);
				else if (this.headerBorderStyle == CellBorderStyle.Rectangle)
					e.Graphics.DrawRectangle(borderPen, borderRectangle);
			}

			using (SolidBrush stringBrush = new SolidBrush(this.headerTextcolor))
			{
				e.Graphics.DrawString(this.headerText, this.headerFont, stringBrush, this.panelGridHeader.ClientRectangle, this.stringFormatCell);
			}
		}

		/// <summary>
		/// Draws one header cell per column, creating missing header cells through
		/// ColumnAddInternal, which also adds the data column. A column with an enabled format
		/// shows its Title and skips clamping, the ascending check and the editing look; other
		/// columns show their formatted value, clamped into the column header limits. Each cell's
		/// unshifted rectangle is kept in MouseHitArea for the mouse handlers.
		/// </summary>
		void panelGridColumnHeader_GridSubPanelOnPaint(object sender, PaintEventArgs e)
		{
			e.Graphics.Clear(SystemColors.Control);

			// While the vertical bar is shown, drawing is clipped so header cells stop above the
			// bar instead of running past the cell area: the clip width is the control width minus
			// the header's X position minus the bar width.
			if (gridPanel.VerticalScroll.Visible)
			{
				Rectangle clipRectangle = new Rectangle(0, 0, this.Width, this.panelGridColumnHeader.Height);
				clipRectangle.Width = clipRectangle.Width - this.panelGridColumnHeader.Location.X;
				clipRectangle.Width = clipRectangle.Width - SystemInformation.VerticalScrollBarWidth;
				e.Graphics.SetClip(clipRectangle);
			}

			using (SolidBrush backgroundBrush = new SolidBrush(this.columnHeaderBackcolor))
				e.Graphics.FillRectangle(backgroundBrush, this.panelGridColumnHeader.ClientRectangle);

			// When the cells are scrolled 80 pixels right, AutoScrollPosition.X is −80 and every
			// header cell is drawn 80 pixels further left; the rectangles stored in MouseHitArea
			// stay unshifted.
			e.Graphics.TranslateTransform(this.gridPanel.AutoScrollPosition.X, 0);

			using (Pen borderPen = new Pen(this.columnHeaderBordercolor))
			{
				using (SolidBrush textBrush = new SolidBrush(this.columnCellTextcolor))
				{
					using (SolidBrush selectedTextBrush = new SolidBrush(this.columnHeaderSelectedTextcolor))
					{
						using (SolidBrush selectedBackgroundBrush = new SolidBrush(this.columnHeaderSelectedBackcolor))
						{
							using (SolidBrush errorTextBrush = new SolidBrush(this.columnHeaderErrorTextcolor))
							{
								using (SolidBrush errorBackgroundBrush = new SolidBrush(this.columnHeaderErrorBackcolor))
								{
									using (SolidBrush mouseOverBackgroundBrush = new SolidBrush(this.columnHeaderCellMouseOverBackcolor))
									{

										// The border rectangle is one pixel shorter than the cell
										// so the bottom edge stays inside the panel.
										Rectangle borderRectangle = new Rectangle(0, 0, cellSize.Width, cellSize.Height - 1);
										Rectangle paintRectangle = new Rectangle(0, 0, cellSize.Width, cellSize.Height);
										int colWidths = cellSize.Width;
										// fill up visible region
										for (int i = 1; i <= columns; i++)
										{
											// Creates the header and its data column on demand;
											// the new header starts with the value i, its 1-based
											// position. At the column maximum ColumnAddInternal
											// adds nothing.
											if (i > columnHeaderCells.Count)
												ColumnAddInternal(i);

											GridCell gc = columnHeaderCells[i - 1];

											// A formatted column draws its Title in both the
											// selected and normal states, so its numeric header
											// value is never shown.
											if (gridColumns[i - 1].ColumnFormat.EnableColumnFormat)
											{
												GridColumnFormat gcf = gridColumns[i - 1].ColumnFormat;
												colWidths = gcf.Width;
												borderRectangle.Width = colWidths;
												paintRectangle.Width = colWidths;

												if (gc.Selected)
												{
													e.Graphics.FillRectangle(selectedBackgroundBrush, paintRectangle);
													string s = gc.Value.ToString(this.stringColumnHeaderCellFormat);
													e.Graphics.DrawString(gcf.Title, columnHeaderFont, selectedTextBrush, paintRectangle, this.stringFormatCell);
												}
												else
												{
													if (gc.MouseOver)
														e.Graphics.FillRectangle(mouseOverBackgroundBrush, paintRectangle);
													string s = gc.Value.ToString(this.stringColumnHeaderCellFormat);
													e.Graphics.DrawString(gcf.Title, columnHeaderFont, textBrush, paintRectangle, this.stringFormatCell);
												}

											}
											else
											{
												colWidths = cellSize.Width;
												borderRectangle.Width = colWidths;
												paintRectangle.Width = colWidths;

												// The clamp writes into the header cell itself, so
												// an out-of-range value set by code is corrected at
												// the next paint, without raising OnGridChange.
												if (this.columnHeaderCheckMinMax)
												{
													if (gc.Value < this.columnHeaderMinimumValue)
														gc.Value = this.columnHeaderMinimumValue;
													else if (gc.Value > this.columnHeaderMaximumValue)
														gc.Value = this.columnHeaderMaximumValue;
												}

												// The whole header list is rechecked for each header
												// drawn; the flags it sets decide whether this cell
												// gets the error colours.
												if (this.columnHeaderCheckAscending)
													this.CheckColumnHeaderData();

												// Drawing priority: editing, then selected, then
												// sort error, then the normal look with the hover
												// overlay on top.
												if (gc.Editing)
												{
													// PaintEditingCell draws at gc.MouseHitArea, which
													// still holds the previous paint's rectangle because
													// it is refreshed only after this. It uses the cell
													// font and the cell editing colours, not the header
													// font.
													this.PaintEditingCell(e, gc, this.cellFont);
												}
												else if (gc.Selected)
												{
													e.Graphics.FillRectangle(selectedBackgroundBrush, paintRectangle);
													string strText = gc.Value.ToString(this.stringColumnHeaderCellFormat);
													e.Graphics.DrawString(strText, columnHeaderFont, selectedTextBrush, paintRectangle, this.stringFormatCell);
												}
												else if ((gc.CellSortError) && (this.columnHeaderCheckAscending))
												{
													e.Graphics.FillRectangle(errorBackgroundBrush, paintRectangle);
													string strText = gc.Value.ToString(this.stringColumnHeaderCellFormat);
													e.Graphics.DrawString(strText, columnHeaderFont, errorTextBrush, paintRectangle, this.stringFormatCell);
												}
												else
												{
													if (gc.MouseOver)
														e.Graphics.FillRectangle(mouseOverBackgroundBrush, paintRectangle);
													string s = gc.Value.ToString(this.stringColumnHeaderCellFormat);
													e.Graphics.DrawString(s, columnHeaderFont, textBrush, paintRectangle, this.stringFormatCell);
												}

											}



											// Borders are drawn after the contents so fills do not
											// cover them; None draws no border.
											if (this.columnHeaderBorderStyle == CellBorderStyle.Rounded)
												DrawRoundedRectangle(e.Graphics, borderPen, borderRectangle, 4);
											else if (this.columnHeaderBorderStyle == CellBorderStyle.Rectangle)
												e.Graphics.DrawRectangle(borderPen, borderRectangle);

											// save hit area to handle mouse down event
											gc.MouseHitArea = paintRectangle;

											// The next cell starts after this column's width, so
											// formatted columns of other widths stay aligned with
											// the data cells.
											borderRectangle.X = borderRectangle.X + colWidths;
											paintRectangle.X = paintRectangle.X + colWidths;
										}
									}
								}
							}
						}
					}
				}
			}


		}

		/// <summary>
		/// Same structure as the column header paint on the vertical axis, with every row the
		/// height of a cell. Missing row headers are created through RowAddInternal, which also
		/// adds one data cell to each existing column. With auto fill on, each header is
		/// overwritten with its 1-based row number every paint, so typed or pasted row header
		/// values do not survive a repaint.
		/// </summary>
		void panelGridRowHeader_GridSubPanelOnPaint(object sender, PaintEventArgs e)
		{
			e.Graphics.Clear(SystemColors.Control);

			// While the horizontal bar is shown, drawing is clipped so the row headers stop level
			// with the top of that bar.
			if (gridPanel.HorizontalScroll.Visible)
			{
				Rectangle clipRectangle = new Rectangle(0, 0, this.panelGridRowHeader.Width, this.Height);
				clipRectangle.Height = clipRectangle.Height - this.panelGridRowHeader.Location.Y;
				clipRectangle.Height = clipRectangle.Height - SystemInformation.HorizontalScrollBarHeight;
				e.Graphics.SetClip(clipRectangle);
			}

			using (SolidBrush backgroundBrush = new SolidBrush(this.rowHeaderBackcolor))
				e.Graphics.FillRectangle(backgroundBrush, this.panelGridRowHeader.ClientRectangle);

			// Scrolling the cells down shifts the row header drawing up by the same amount; hit
			// areas stay unshifted, as for the column headers.
			e.Graphics.TranslateTransform(0, this.gridPanel.AutoScrollPosition.Y);

			using (Pen borderPen = new Pen(this.rowHeaderBordercolor))
			{
				using (SolidBrush textBrush = new SolidBrush(this.rowHeaderTextcolor))
				{
					using (SolidBrush selectedTextBrush = new SolidBrush(this.rowHeaderSelectedTextcolor))
					{
						using (SolidBrush selectedBackgroundBrush = new SolidBrush(this.rowHeaderSelectedBackcolor))
						{
							using (SolidBrush errorTextBrush = new SolidBrush(this.rowHeaderErrorTextcolor))
							{
								using (SolidBrush errorBackgroundBrush = new SolidBrush(this.rowHeaderErrorBackcolor))
								{
									using (SolidBrush mouseOverBackgroundBrush = new SolidBrush(this.rowHeaderCellMouseOverBackcolor))
									{

										// One pixel narrower and shorter than the cell so the
										// right and bottom border edges stay inside the panel.
										Rectangle borderRectangle = new Rectangle(0, 0, this.headerRowCellWidth - 1, cellSize.Height - 1);
										Rectangle paintRectangle = new Rectangle(0, 0, this.headerRowCellWidth, cellSize.Height);

										// fill up visible region
										for (int i = 1; i <= rows; i++)
										{
											// The new row header starts with the value i, its
											// 1-based row number.
											if (i > rowHeaderCells.Count)
												RowAddInternal(i);

											GridCell gc = rowHeaderCells[i - 1];
											if (this.rowHeaderAutoFill)
												gc.Value = i;

											if (this.rowHeaderCheckMinMax)
											{
												if (gc.Value < this.rowHeaderMinimumValue)
													gc.Value = this.rowHeaderMinimumValue;
												else if (gc.Value > this.rowHeaderMaximumValue)
													gc.Value = this.rowHeaderMaximumValue;
											}

											// Auto-filled numbers always rise, so the ascending
											// check runs only when auto fill is off.
											if ((this.rowHeaderCheckAscending) && (!this.rowHeaderAutoFill))
												this.CheckRowHeaderData();

											if (gc.Editing)
											{
												this.PaintEditingCell(e, gc, this.cellFont);
											}
											else if (gc.Selected)
											{
												e.Graphics.FillRectangle(selectedBackgroundBrush, paintRectangle);
												string strText = gc.Value.ToString(this.stringRowHeaderCellFormat);
												e.Graphics.DrawString(strText, rowHeaderFont, selectedTextBrush, paintRectangle, this.stringFormatCell);
											}
											else if ((gc.CellSortError) && (this.rowHeaderCheckAscending))
											{
												e.Graphics.FillRectangle(errorBackgroundBrush, paintRectangle);
												string strText = gc.Value.ToString(this.stringRowHeaderCellFormat);
												e.Graphics.DrawString(strText, rowHeaderFont, errorTextBrush, paintRectangle, this.stringFormatCell);
											}
											else
											{
												if (gc.MouseOver)
													e.Graphics.FillRectangle(mouseOverBackgroundBrush, paintRectangle);
												string strText = gc.Value.ToString(this.stringRowHeaderCellFormat);
												e.Graphics.DrawString(strText, rowHeaderFont, textBrush, paintRectangle, this.stringFormatCell);
											}

											if (this.rowHeaderBorderStyle == CellBorderStyle.Rounded)
												DrawRoundedRectangle(e.Graphics, borderPen, borderRectangle, 4);
											else if (this.rowHeaderBorderStyle == CellBorderStyle.Rectangle)
												e.Graphics.DrawRectangle(borderPen, borderRectangle);

											// save rectangle size to test for paint during mouse move events
											gc.MouseHitArea = paintRectangle;

											// Rows have a fixed height, so each header moves down
											// by exactly one cell height.
											borderRectangle.Y = borderRectangle.Y + cellSize.Height;
											paintRectangle.Y = paintRectangle.Y + cellSize.Height;
										}
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Draws every data cell column by column. With CellCheckMinMax on, each value is rounded
		/// to the column's decimal places, clamped into the column's or the grid's limits through
		/// UpdateCellValue, which raises OnGridChange when the value moves, and reported through
		/// GridMinMaxCheck. Precedence of looks: editing, then error, then scaled or plain
		/// background with hover, with selected cells in the selected colours. Any exception ends
		/// this paint silently, leaving later cells undrawn.
		/// </summary>
		void panelGridCells_GridSubPanelOnPaint(object sender, PaintEventArgs e)
		{
			try
			{
				// Replaced for every scaled cell, since each cell gets its own colour, and
				// disposed at the end.
				SolidBrush scaledColorBrush = new SolidBrush(Color.White);

				e.Graphics.Clear(SystemColors.Control);

				using (SolidBrush backgroundBrush = new SolidBrush(this.cellBackcolor))
					e.Graphics.FillRectangle(backgroundBrush, this.panelGridCells.ClientRectangle);

				using (Pen borderPen = new Pen(this.cellBordercolor))
				{
					using (SolidBrush cellBackBrush = new SolidBrush(this.cellBackcolor))
					{
						using (SolidBrush textBrush = new SolidBrush(this.cellTextcolor))
						{
							using (SolidBrush selectedTextBrush = new SolidBrush(this.cellSelectedTextcolor))
							{
								using (SolidBrush selectedBackgroundBrush = new SolidBrush(this.cellSelectedBackcolor))
								{
									using (SolidBrush errorTextBrush = new SolidBrush(this.rowHeaderErrorTextcolor))
									{
										using (SolidBrush errorBackgroundBrush = new SolidBrush(this.rowHeaderErrorBackcolor))
										{
											using (SolidBrush mouseOverBackgroundBrush = new SolidBrush(this.cellMouseOverBackcolor))
											{
												Rectangle borderRectangle = new Rectangle(0, 0, cellSize.Width, cellSize.Height - 1);
												Rectangle paintRectangle = new Rectangle(0, 0, cellSize.Width, cellSize.Height);

												int colWidths = cellSize.Width;

												GridCell gc;
												GridCellColumn gcc;

												// These locals carry the grid-wide settings; each
												// column resets them from its format or the grid
												// values before its cells are drawn.
												decimal cellMin = this.cellMinimumValue;
												decimal cellMax = this.cellMaximumValue;
												int cellPlaces = this.cellDecimalPlaces;
												bool scaleBackground = this.scaledBackColor;
												string stringColorCellFormat = this.stringCellFormat;

												// Iterates the created columns, not the columns
												// field, so columns that do not exist yet are simply
												// not drawn.
												for (int j = 0; j < gridColumns.Count; j++)
												{
													gcc = gridColumns[j];

													if (gcc.ColumnFormat.EnableColumnFormat)
													{
														GridColumnFormat gcf = gcc.ColumnFormat;

														// With the column's ascending check on, the whole
														// column is checked top to bottom once per paint
														// before its cells are drawn.
														if (gcf.CheckAscending)
														{
															this.CheckRowCellData(gcc);
														}
														
														stringColorCellFormat = gcf.StringCellFormat;
														cellPlaces = gcf.DecimalPlaces;
													}
													else
													{
														stringColorCellFormat = this.stringCellFormat;
														cellPlaces = this.cellDecimalPlaces;
													}

													// A row index past the column's list draws the
													// placeholder text instead of a value.
													for (int i = 0; i < rows; i++)
													{
														gc = null;

														if (gcc.NumericCellList.Count >= i + 1)
															gc = gcc.NumericCellList[i];
														else
															gc = null;

														if (gc != null)
														{
															if (gcc.ColumnFormat.EnableColumnFormat)
															{
																GridColumnFormat gcf = gcc.ColumnFormat;
																colWidths = gcf.Width;
																borderRectangle.Width = colWidths;
																paintRectangle.Width = colWidths;

																scaleBackground = gcf.ScaledBackground;
															}
															else
															{
																colWidths = cellSize.Width;
																borderRectangle.Width = colWidths;
																paintRectangle.Width = colWidths;

																scaleBackground = this.scaledBackColor;
															}

															if (this.cellCheckMinMax)
															{
																// Decimal.Round uses banker's rounding: with one
																// place, 2.25 becomes 2.2 and 2.35 becomes 2.4. The
																// rounded value is written straight into the cell,
																// without an event.
																gc.Value = Decimal.Round(gc.Value, cellPlaces);

																if (gcc.ColumnFormat.EnableColumnFormat)
																{
																	cellMin = gcc.ColumnFormat.MinimumValue;
																	cellMax = gcc.ColumnFormat.MaximumValue;
																}
																else
																{
																	cellMin = this.cellMinimumValue;
																	cellMax = this.cellMaximumValue;
																}

																// Clamping goes through UpdateCellValue, so a value
																// forced into range raises OnGridChange from inside
																// the paint; with limits 0 to 10, a cell holding 12
																// becomes 10.
																if (gc.Value < cellMin)
																	this.UpdateCellValue(gc, cellMin);
																else if (gc.Value > cellMax)
																	this.UpdateCellValue(gc, cellMax);

																// Fires for every data cell on every paint while the
																// check is on, after the clamp, with the header
																// values of the cell's column and row.
																if (this.GridMinMaxCheck != null)
																{
																	GridMinMaxCheckArgs gmmca = new GridMinMaxCheckArgs();
																	gmmca.DataCell = gc;
																	gmmca.ColumnHeaderCellValue = this.columnHeaderCells[j].Value;
																	gmmca.RowHeaderValue = this.rowHeaderCells[i].Value;
																	this.OnGridMinMaxCheck(gmmca);
																}
															}

															// save the cell area to handle mouse moves during selection
															gc.MouseHitArea = paintRectangle;

															if (gc.Editing)
															{
																this.PaintEditingCell(e, gc, this.cellFont);
															}
															else if (gc.Selected == false)
															{
																// The error look appears only when the column's
																// format is enabled and has its ascending check on.
																if ((gc.CellSortError) && gcc.ColumnFormat.EnableColumnFormat && gcc.ColumnFormat.CheckAscending)
																{
																	e.Graphics.FillRectangle(errorBackgroundBrush, paintRectangle);
																	string strText = gc.Value.ToString(stringColorCellFormat);
																	e.Graphics.DrawString(strText, rowHeaderFont, errorTextBrush, paintRectangle, this.stringFormatCell);
																}
																else
																{
																	if (scaleBackground)
																	{
																		// do cell background
																		double factorAll = GetColorFactor(gc.Value, cellMax, cellMin);

																		// The factor is computed with cellMax and cellMin
																		// passed in that order into parameters named min and
																		// Max, so it equals (cellMax − value) / (cellMax −
																		// cellMin): 1 at the minimum, 0 at the maximum. With
																		// limits 0 to 10 and a value of 2.5 it is 0.75,
																		// which gives the colour (127, 255, 0) at alpha 50.
																		Color clrInterpolated = GetInterpolatedColor(factorAll);
																		// The previous cell's brush is disposed before a new
																		// one is made for this cell's colour.
																		scaledColorBrush.Dispose();
																		scaledColorBrush = new SolidBrush(clrInterpolated);
																		e.Graphics.FillRectangle(scaledColorBrush, paintRectangle);
																	}
																	else
																	{
																		e.Graphics.FillRectangle(cellBackBrush, paintRectangle);
																	}

																	// The hover overlay is translucent, so the value
																	// colour still shows through it.
																	if (gc.MouseOver)
																		e.Graphics.FillRectangle(mouseOverBackgroundBrush, paintRectangle);

																	// not selected or editing
																	string strText = gc.Value.ToString(stringColorCellFormat);
																	e.Graphics.DrawString(strText, cellFont, textBrush, paintRectangle, this.stringFormatCell);
																}
															}
															else
															{
																// selected - forcolor is not used for text in this mode, but can be changed by the user if they want
																// same for the backcolor, but is used for the mouseOver Rectangle
																e.Graphics.FillRectangle(selectedBackgroundBrush, paintRectangle);
																string strText = gc.Value.ToString(stringColorCellFormat);
																e.Graphics.DrawString(strText, cellFont, selectedTextBrush, paintRectangle, this.stringFormatCell);
															}
														}
														else
														{
															// do tiny string cells if needed
															string strText = "Empty";
															// Shown only when a column has fewer cells than the
															// row count.
															e.Graphics.DrawString(strText, cellFont, textBrush, paintRectangle, this.stringFormatCell);
														}

														if (cellBorderStyle == CellBorderStyle.Rounded)
															DrawRoundedRectangle(e.Graphics, borderPen, borderRectangle, 4);
														else if (cellBorderStyle == CellBorderStyle.Rectangle)
															e.Graphics.DrawRectangle(borderPen, borderRectangle);

														borderRectangle.Y = borderRectangle.Y + cellSize.Height;
														paintRectangle.Y = paintRectangle.Y + cellSize.Height;

													}
													// Each column starts again at the top, and the next
													// column begins after this column's width.
													borderRectangle.Y = 0;
													paintRectangle.Y = 0;

													borderRectangle.X = borderRectangle.X + colWidths;
													paintRectangle.X = paintRectangle.X + colWidths;
												}
											}
										}
									}
								}
							}
						}
					}
				}
				// Disposes the last scaled brush; exceptions are swallowed, so this line is
				// skipped when an exception ends the paint.
				scaledColorBrush.Dispose();
			}
			catch
			{
			}
		}

		/// <summary>
		/// Draws an editing cell at its stored rectangle: background, then the blinking cursor,
		/// then the text. Character boxes are measured with the shared format and stored in
		/// reverse, so rectangles[0] is the last character and CharPtr counts from the end,
		/// matching AddKeyToString. CharPtr −1 puts the cursor just after the text; empty text
		/// resets CharPtr to −1 and draws a bar in the middle of the cell.
		/// </summary>
		private void PaintEditingCell(PaintEventArgs e, GridCell editingCell, Font cellFont)
		{

			using (Brush paintBrush = new SolidBrush(this.cellEditingBackcolor))
			{
				using (Brush stringBrush = new SolidBrush(this.cellEditingForecolor))
				{
					using (Brush cursorBrush = new SolidBrush(this.cellEditingCursorColor))
					{
						Rectangle editPaintRectangle = editingCell.MouseHitArea;
						Rectangle editPaintRectangle1 = new Rectangle(editPaintRectangle.Location, editingCell.MouseHitArea.Size);
						e.Graphics.FillRectangle(paintBrush, editPaintRectangle1);

						if (editingCell.StringEditing.Length > 0)
						{
							// One range per character, so each character gets its own measured
							// box.
							List<CharacterRange> ranges = new List<CharacterRange>();
							for (int i = 0; i < editingCell.StringEditing.Length; ++i)
							{
								ranges.Add(new CharacterRange(i, 1));
							}
							stringFormatCell.SetMeasurableCharacterRanges(ranges.ToArray());
							Region[] re = e.Graphics.MeasureCharacterRanges(editingCell.StringEditing,cellFont, editPaintRectangle1, stringFormatCell);

							Rectangle[] rectangles = new Rectangle[re.Length];
							int j = 0;

							// Filled from the last region back, so for "123" rectangles[0] is the
							// box of '3' and rectangles[2] the box of '1'.
							for (int k = re.Length - 1; k >= 0; k--)
							{
								// GetBounds is expensive operation so don't call multiple times
								rectangles[j] = Rectangle.Round(re[k].GetBounds(e.Graphics));
								// Grown by one pixel each way so the cursor block covers a little
								// more than the glyph.
								rectangles[j++].Inflate(1, 1);
							}

							// The highest valid CharPtr, one less than the number of characters.
							editingCell.CharPtrMax = re.Length - 1;

							if (this.cursorVisible)
							{
								// With CharPtr at 0 or above, the box of the character it counts
								// back to is filled, marking the character the next key will
								// overwrite.
								if (editingCell.CharPtr >= 0)
									e.Graphics.FillRectangle(cursorBrush, rectangles[editingCell.CharPtr]);
								else
								{
									// A 4-pixel bar placed right after the box of the last
									// character.
									Rectangle r1 = new Rectangle(rectangles[0].X + rectangles[0].Width, rectangles[0].Y, 4, rectangles[0].Height);
									e.Graphics.FillRectangle(cursorBrush, r1);
									// if not char selected, put the cursor after the last element
								}
							}

							// draw the string last so the chars are not obscured
							e.Graphics.DrawString(editingCell.StringEditing, cellFont, stringBrush, editPaintRectangle1, stringFormatCell);
						}
						else
						{
							// if string in cell being edited is blank, but there is a blinking cursor - render it
							if (this.cursorVisible)
							{
								// The bar is 4 pixels wide, centred, with a 2-pixel margin top and
								// bottom; in an 80-pixel cell at X 0 it spans X 39 to 43.
								Rectangle r1 = new Rectangle(editPaintRectangle1.X + (editPaintRectangle1.Width / 2) - 1, editPaintRectangle1.Y + 2, 4, editPaintRectangle1.Height - 4);
								e.Graphics.FillRectangle(cursorBrush, r1);
							}

							// char cell not selected - position denotes position for inserting new chars - initial position is -1 to repeat xPos of last element - 1
							editingCell.CharPtr = -1;
						}
					}
				}
			}
		}

		/// <summary>
		/// Strokes the outline from RoundedRect; the header and cell paints pass a radius of 4,
		/// which gives corner arcs in 8-pixel squares.
		/// </summary>
		private void DrawRoundedRectangle(Graphics graphics, Pen pen, Rectangle bounds, int cornerRadius)
		{
			if (graphics == null)
				throw new ArgumentNullException("graphics");
			if (pen == null)
				throw new ArgumentNullException("pen");

			using (GraphicsPath path = RoundedRect(bounds, cornerRadius))
			{
				graphics.DrawPath(pen, path);
			}
		}

		/// <summary>
		/// Fills the same rounded path that DrawRoundedRectangle strokes.
		/// </summary>
		private void FillRoundedRectangle(Graphics graphics, Brush brush, Rectangle bounds, int cornerRadius)
		{
			if (graphics == null)
				throw new ArgumentNullException("graphics");
			if (brush == null)
				throw new ArgumentNullException("brush");

			using (GraphicsPath path = RoundedRect(bounds, cornerRadius))
			{
				graphics.FillPath(brush, path);
			}
		}

		/// <summary>
		/// Builds the outline from four quarter arcs, each in a square of side 2 × radius placed in
		/// one corner of bounds; the path joins each arc to the next with a straight side, and
		/// CloseFigure adds the last side. The caller disposes the path.
		/// </summary>
		private GraphicsPath RoundedRect(Rectangle bounds, int radius)
		{
			int diameter = radius * 2;
			Size size = new Size(diameter, diameter);
			Rectangle arc = new Rectangle(bounds.Location, size);
			GraphicsPath path = new GraphicsPath();

			// A radius of 0 gives a plain rectangle path.
			if (radius == 0)
			{
				path.AddRectangle(bounds);
				return path;
			}

			// top left arc  
			path.AddArc(arc, 180, 90);

			// top right arc  
			arc.X = bounds.Right - diameter;
			// Each arc sweeps 90 degrees clockwise, starting at 180, 270, 0 and 90 degrees, so the
			// path runs top-left, top-right, bottom-right, bottom-left.
			path.AddArc(arc, 270, 90);

			// bottom right arc  
			arc.Y = bounds.Bottom - diameter;
			path.AddArc(arc, 0, 90);

			// bottom left arc 
			arc.X = bounds.Left;
			path.AddArc(arc, 90, 90);

			path.CloseFigure();
			return path;
		}

		/// <summary>
		/// Returns where currentValue sits between the two bounds as the fraction (currentValue −
		/// min) / (Max − min). The result lies in 0..1 only when the value lies between the bounds.
		/// The clamp earlier in the cell paint provides that when CellCheckMinMax is on and the
		/// minimum is not above the maximum. Equal bounds give 0.
		/// </summary>
		private double GetColorFactor(decimal currentValue, decimal min, decimal Max)
		{
			if (min == Max)
				return 0;

			decimal factorAll = (currentValue - min) / (Max - min);
			return Convert.ToDouble(factorAll);
		}

		/// <summary>
		/// Blends the three colours by two straight ramps: for a factor f, mColor3 weighs max(0.5 −
		/// f, 0), mColor2 weighs 0.5 − |0.5 − f| and mColor1 weighs max(f − 0.5, 0). The weights
		/// always sum to 0.5, so doubling gives a full blend. For f = 0.75 the weights are 0, 0.25
		/// and 0.25, giving (127, 255, 0); f = 0.5 gives pure yellow. Alpha is fixed at 50.
		/// </summary>
		private Color GetInterpolatedColor(double interpolationFactor)
		{
			double factor0 = Math.Max(interpolationFactor - 0.5, 0);
			double factor1 = 0.5 - Math.Abs(0.5 - interpolationFactor);
			double factor2 = Math.Max(0.5 - interpolationFactor, 0);
			return Color.FromArgb(50,
			  (byte)((mColor1.R * factor0 + mColor2.R * factor1 + mColor3.R * factor2) * 2),
			  (byte)((mColor1.G * factor0 + mColor2.G * factor1 + mColor3.G * factor2) * 2),
			  (byte)((mColor1.B * factor0 + mColor2.B * factor1 + mColor3.B * factor2) * 2));
		}

		/// <summary>
		/// The flag keeps toggling even when nothing is edited; only the repaint waits for an
		/// editing cell.
		/// </summary>
		private void cursorTimer_Elapsed(object sender, ElapsedEventArgs e)
		{
			cursorVisible = !cursorVisible;
			if (editingCell != null)
				InvalidateAllPanels();
		}

		[System.ComponentModel.Description("Grid title")]
		[System.ComponentModel.Category("Grid Title")]
		public string GridTitle
		{
			get { return gridTitle; }
			set 
			{ 
				gridTitle = value;
				this.InvalidateAllPanels();
			}
		}

		#region Cell Property
		/// <summary>
		/// Grid-wide default; a column with an enabled format uses its own ScaledBackground setting
		/// instead.
		/// </summary>
		[System.ComponentModel.Description("Enable cell scaled backcolor")]
		[System.ComponentModel.Category("Cell Options")]
		public bool ScaledBackColor
		{
			get { return scaledBackColor; }
			set { scaledBackColor = value; InvalidateAllPanels(); }
		}

		/// <summary>
		/// When off, the cell paint no longer rounds, clamps or raises GridMinMaxCheck, and the
		/// scaled colour uses the grid-wide limits.
		/// </summary>
		[System.ComponentModel.Category("Cell Options")]
		[System.ComponentModel.Description("Enable cell check min max value")]
		public bool CellCheckMinMax
		{
			get { return cellCheckMinMax; }
			set { cellCheckMinMax = value; InvalidateAllPanels(); }
		}

		/// <summary>
		/// Grid-wide lower limit for columns without an enabled format; stored as given.
		/// </summary>
		[System.ComponentModel.Category("Cell Options")]
		[System.ComponentModel.Description("Cell minimum value")]
		public decimal CellMinimumValue
		{
			get { return cellMinimumValue; }
			set { cellMinimumValue = value; this.InvalidateAllPanels(); }
		}

		/// <summary>
		/// A maximum of 0 is stored as 1.
		/// </summary>
		[System.ComponentModel.Category("Cell Options")]
		[System.ComponentModel.Description("Cell maximum value")]
		public decimal CellMaximumValue
		{
			get { return cellMaximumValue; }
			set
			{
				cellMaximumValue = value;
				if (cellMaximumValue == 0)
					cellMaximumValue = 1;
				this.InvalidateAllPanels();
			}
		}

		/// <summary>
		/// Limited to 0 to 6 places; the format becomes "0." padded with zeros to places + 2
		/// characters, so 3 places gives "0.000" and 0 places gives "0".
		/// </summary>
		[System.ComponentModel.Description("Cell value decimal places")]
		[System.ComponentModel.Category("Cell Options")]
		public int CellDecimalPlaces
		{
			get { return cellDecimalPlaces; }
			set
			{
				cellDecimalPlaces = value;
				if (cellDecimalPlaces < 0)
					cellDecimalPlaces = 0;
				else if (cellDecimalPlaces > 6)
					cellDecimalPlaces = 6;
				if (cellDecimalPlaces > 0)
				{
					stringCellFormat = "0.";
					stringCellFormat = stringCellFormat.PadRight(cellDecimalPlaces + 2, '0');
				}
				else
				{
					stringCellFormat = "0";
				}

				this.InvalidateAllPanels();
			}
		}

		/// <summary>
		/// Changes every default-width cell and the height of all header rows together, since the
		/// layout and all three paints read cellSize; columns with an enabled format keep their own
		/// width.
		/// </summary>
		[System.ComponentModel.Category("Cell Options")]
		[System.ComponentModel.Description("Cell size")]
		public Size CellSize
		{
			get { return cellSize; }
			set { cellSize = value; this.InvalidateAllPanels(); }
		}

		[System.ComponentModel.Description("Cell backcolor when editing")]
		[System.ComponentModel.Category("Cell Edit Options")]
		public Color CellEditingBackcolor
		{
			get { return cellEditingBackcolor; }
			set { cellEditingBackcolor = value; this.InvalidateAllPanels(); }
		}

		[System.ComponentModel.Description("Cell forecolor(text) when editing")]
		[System.ComponentModel.Category("Cell Edit Options")]
		public Color CellEditingForecolor
		{
			get { return cellEditingForecolor; }
			set { cellEditingForecolor = value; this.InvalidateAllPanels(); }
		}

		[System.ComponentModel.Category("Cell Edit Options")]
		[System.ComponentModel.Description("Cell cursor color when editing")]
		public Color CellEditingCursorColor
		{
			get { return cellEditingCursorColor; }
			set { cellEditingCursorColor = value; this.InvalidateAllPanels(); }
		}

		[System.ComponentModel.Description("Cell backcolor")]
		[System.ComponentModel.Category("Cell")]
		public Color CellBackcolor
		{
			get { return cellBackcolor; }
			set { cellBackcolor = value; this.InvalidateAllPanels(); }
		}

		[System.ComponentModel.Description("Cell border color")]
		[System.ComponentModel.Category("Cell")]
		public Color CellBordercolor
		{
			get { return cellBordercolor; }
			set { cellBordercolor = value; this.InvalidateAllPanels(); }
		}

		[System.ComponentModel.Category("Cell")]
		[System.ComponentModel.Description("Cell border style")]
		public CellBorderStyle CellBorderstyle
		{
			get { return cellBorderStyle; }
			set { cellBorderStyle = value; this.InvalidateAllPanels(); }
		}

		[System.ComponentModel.Description("Cell text color")]
		[System.ComponentModel.Category("Cell")]
		public Color CellTextcolor
		{
			get { return cellTextcolor; }
			set { cellTextcolor = value; this.InvalidateAllPanels(); }
		}

		[System.ComponentModel.Description("Cell font")]
		[System.ComponentModel.Category("Cell")]
		public Font CellFont
		{
			get { return cellFont; }
			set { cellFont = value; this.InvalidateAllPanels(); }
		}

		[System.ComponentModel.Category("Cell")]
		[System.ComponentModel.Description("Cell selected backcolor")]
		public Color CellSelectedBackcolor
		{
			get { return cellSelectedBackcolor; }
			set { cellSelectedBackcolor = value; this.InvalidateAllPanels(); }
		}

		[System.ComponentModel.Description("Cell selected text color")]
		[System.ComponentModel.Category("Cell")]
		public Color CellSelectedTextcolor
		{
			get { return cellSelectedTextcolor; }
			set { cellSelectedTextcolor = value; this.InvalidateAllPanels(); }
		}

		[System.ComponentModel.Description("Mouse over back color")]
		[System.ComponentModel.Category("Cell")]
		public Color CellMouseOverBackcolor
		{
			// The given colour's own alpha is replaced by cellMouseOverOpacity, so even a fully
			// opaque colour gives a translucent overlay.
			get { return cellMouseOverBackcolor; }
			set
			{
				cellMouseOverBackcolor = Color.FromArgb(this.cellMouseOverOpacity, value); this.InvalidateAllPanels();
			}
		}

		[System.ComponentModel.Category("Cell")]
		[System.ComponentModel.Description("Mouse over opacity")]
		public byte CellMouseOverOpacity
		{
			// The byte array holds A, R, G and B; only index 0 is replaced, so the colour keeps
			// its hue and gets the new opacity.
			get { return this.cellMouseOverOpacity; }
			set
			{
				cellMouseOverOpacity = value;
				byte[] argb = new byte[] { cellMouseOverBackcolor.A, cellMouseOverBackcolor.R, cellMouseOverBackcolor.G, cellMouseOverBackcolor.B };
				argb[0] = this.cellMouseOverOpacity;
				// set the alpha used for the mouse over effect
				cellMouseOverBackcolor = Color.FromArgb(argb[0], argb[1], argb[2], argb[3]);
				this.InvalidateAllPanels();
			}
		}

		#endregion

		#region Grid Header Property

		[System.ComponentModel.Description("Grid and Row Header Cell Width")]
		[System.ComponentModel.Category("Grid Header")]
		public int HeaderRowCellWidth
		{
			// Sets the width of the corner panel and the row header column together; the grid
			// panel moves right or left by the difference at the next layout.
			get { return headerRowCellWidth; }
			set { headerRowCellWidth = value; this.InvalidateAllPanels(); }
		}

		[System.ComponentModel.Category("Grid Header")]
		[System.ComponentModel.Description("Grid header backcolor")]
		public Color HeaderBackcolor
		{
			get { return headerBackcolor; }
			set { headerBackcolor = value; this.InvalidateAllPanels(); }
		}

		[System.ComponentModel.Description("Grid header border color")]
		[System.ComponentModel.Category("Grid Header")]
		public Color HeaderBordercolor
		{
			get { return headerBordercolor; }
			set { headerBordercolor = value; this.InvalidateAllPanels(); }
		}
		
		[System.ComponentModel.Category("Grid Header")]
		[System.ComponentModel.Description("Grid header border style")]
		public CellBorderStyle HeaderBorderstyle
		{
			get { return headerBorderStyle; }
			set { headerBorderStyle = value; this.InvalidateAllPanels(); }
		}

		[System.ComponentModel.Description("Grid header text color")]
		[System.ComponentModel.Category("Grid Header")]
		public Color HeaderTextcolor
		{
			get { return headerTextcolor; }
			set { headerTextcolor = value; this.InvalidateAllPanels(); }
		}

		[System.ComponentModel.Category("Grid Header")]
		[System.ComponentModel.Description("Grid header font")]
		public Font HeaderFont
		{
			get { return headerFont; }
			set { headerFont = value; this.InvalidateAllPanels(); }
		}

		[System.ComponentModel.Description("Grid header text")]
		[System.ComponentModel.Category("Grid Header")]
		public string HeaderText
		{
			// This text, not GridTitle, is what the corner panel draws.
			get { return this.headerText; }
			set { this.headerText = value; this.InvalidateAllPanels(); }
		}

		[System.ComponentModel.Category("Grid Header")]
		[System.ComponentModel.Description("Mouse over back color")]
		public Color HeaderCellMouseOverBackcolor
		{
			get { return this.headerCellMouseOverBackcolor; }
			set
			{
				// Same rule as the cell hover colour: the header opacity replaces the alpha of
				// whatever colour is given.
				this.headerCellMouseOverBackcolor = Color.FromArgb(this.headerCellMouseOverOpacity, value);
				this.InvalidateAllPanels();
			}
		}

		[System.ComponentModel.Category("Grid Header")]
		[System.ComponentModel.Description("Mouse over opacity")]
		public byte HeaderCellMouseOverOpacity
		{
			get { return this.headerCellMouseOverOpacity; }
			set
			{
				this.headerCellMouseOverOpacity = value;
				byte[] argb = new byte[] { this.headerCellMouseOverBackcolor.A, this.headerCellMouseOverBackcolor.R, this.headerCellMouseOverBackcolor.G, this.headerCellMouseOverBackcolor.B };
				argb[0] = this.headerCellMouseOverOpacity;
				// set the alpha used for the mouse over effect
				this.headerCellMouseOverBackcolor = Color.FromArgb(argb[0], argb[1], argb[2], argb[3]);
				this.InvalidateAllPanels();
			}
		}

        #endregion

        #region Column Header Property
        [System.ComponentModel.Description("Grid column header backcolor")]
        [System.ComponentModel.Category("Grid Column Header")]
        public Color ColumnHeaderBackcolor
        {
            get { return this.columnHeaderBackcolor; }
            set { this.columnHeaderBackcolor = value; this.InvalidateAllPanels(); }
        }

        [System.ComponentModel.Category("Grid Column Header")]
        [System.ComponentModel.Description("Grid column header border color")]
        public Color ColumnHeaderBordercolor
        {
            get { return this.columnHeaderBordercolor; }
            set { this.columnHeaderBordercolor = value; this.InvalidateAllPanels(); }
        }

        [System.ComponentModel.Description("Grid column header border style")]
        [System.ComponentModel.Category("Grid Column Header")]
        public CellBorderStyle ColumnHeaderBorderStyle
        {
            get { return this.columnHeaderBorderStyle; }
            set { this.columnHeaderBorderStyle = value; this.InvalidateAllPanels(); }
        }

        [System.ComponentModel.Category("Grid Column Header")]
        [System.ComponentModel.Description("Grid column header text color")]
        public Color ColumnCellTextcolor
        {
            get { return this.columnCellTextcolor; }
            set { this.columnCellTextcolor = value; this.InvalidateAllPanels(); }
        }

        [System.ComponentModel.Category("Grid Column Header")]
        [System.ComponentModel.Description("Grid column header font")]
        public Font ColumnHeaderFont
        {
            get { return this.columnHeaderFont; }
            set { this.columnHeaderFont = value; this.InvalidateAllPanels(); }
        }

        [System.ComponentModel.Category("Grid Column Header")]
        [System.ComponentModel.Description("Grid column header selected backcolor")]
        public Color ColumnHeaderSelectedBackcolor
        {
            get { return this.columnHeaderSelectedBackcolor; }
            set { this.columnHeaderSelectedBackcolor = value; this.InvalidateAllPanels(); }
        }

        [System.ComponentModel.Category("Grid Column Header")]
        [System.ComponentModel.Description("Grid column header text color")]
        public Color ColumnHeaderSelectedTextcolor
        {
            get { return this.columnHeaderSelectedTextcolor; }
            set { this.columnHeaderSelectedTextcolor = value; this.InvalidateAllPanels(); }
        }

        [System.ComponentModel.Description("Grid column header cell decimal places")]
        [System.ComponentModel.Category("Grid Column Header")]
        public int ColumnHeaderDecimalPlaces
        {
            // Same clamping and format rule as CellDecimalPlaces; it also sets the scale of the
            // Int16, UInt16, Int32 and UInt32 column header exports, so 2 places multiplies by
            // 100.
            get { return columnHeaderDecimalPlaces; }
            set
            {
                columnHeaderDecimalPlaces = value;
                if (columnHeaderDecimalPlaces < 0)
                    columnHeaderDecimalPlaces = 0;
                else if (columnHeaderDecimalPlaces > 6)
                    columnHeaderDecimalPlaces = 6;
                if (columnHeaderDecimalPlaces > 0)
                {
                    stringColumnHeaderCellFormat = "0.";
                    stringColumnHeaderCellFormat = stringColumnHeaderCellFormat.PadRight(columnHeaderDecimalPlaces + 2, '0');
                }
                else
                {
                    stringColumnHeaderCellFormat = "0";
                }

                this.InvalidateAllPanels();
            }
        }

        [System.ComponentModel.Description("Enable column header cell check min max value")]
        [System.ComponentModel.Category("Grid Column Header")]
        public bool ColumnHeaderCheckMinMax
        {
            get { return columnHeaderCheckMinMax; }
            set { columnHeaderCheckMinMax = value; InvalidateAllPanels(); }
        }

        [System.ComponentModel.Category("Grid Column Header")]
        [System.ComponentModel.Description("Grid column header min value")]
        public decimal ColumnHeaderMinimumValue
        {
            get { return columnHeaderMinimumValue; }
            set { columnHeaderMinimumValue = value; this.InvalidateAllPanels(); }
        }

        [System.ComponentModel.Description("Grid column header max value")]
        [System.ComponentModel.Category("Grid Column Header")]
        public decimal ColumnHeaderMaximumValue
        {
            get { return columnHeaderMaximumValue; }
            set { columnHeaderMaximumValue = value; this.InvalidateAllPanels(); }
        }

        [System.ComponentModel.Category("Grid Column Header")]
        [System.ComponentModel.Description("Enable column header cell check for ascending data")]
        public bool ColumnHeaderCheckAscending
        {
            // With this off, sort flags may still be set but the header paint no longer shows the
            // error colours.
            get { return columnHeaderCheckAscending; }
            set { columnHeaderCheckAscending = value; this.InvalidateAllPanels(); }
        }

        [System.ComponentModel.Description("Grid column header error backcolor")]
        [System.ComponentModel.Category("Grid Column Header")]
        public Color ColumnHeaderErrorBackcolor
        {
            get { return columnHeaderErrorBackcolor; }
            set { columnHeaderErrorBackcolor = value; this.InvalidateAllPanels(); }
        }

        [System.ComponentModel.Category("Grid Column Header")]
        [System.ComponentModel.Description("Grid column header error text color")]
        public Color ColumnHeaderErrorTextcolor
        {
            get { return columnHeaderErrorTextcolor; }
            set { columnHeaderErrorTextcolor = value; this.InvalidateAllPanels(); }
        }

        [System.ComponentModel.Category("Grid Column Header")]
        [System.ComponentModel.Description("Mouse over back color")]
        public Color ColumnHeaderCellMouseOverBackcolor
        {
            get { return this.columnHeaderCellMouseOverBackcolor; }
            set
            {
                // The column header opacity replaces the given colour's alpha.
                this.columnHeaderCellMouseOverBackcolor = Color.FromArgb(this.columnHeaderCellMouseOverOpacity, value);
                this.InvalidateAllPanels();
            }
        }

        [System.ComponentModel.Description("Mouse over opacity")]
        [System.ComponentModel.Category("Grid Column Header")]
        public byte ColumnHeaderCellMouseOverOpacity
        {
            get { return this.columnHeaderCellMouseOverOpacity; }
            set
            {
                this.columnHeaderCellMouseOverOpacity = value;
                byte[] argb = new byte[] { this.columnHeaderCellMouseOverBackcolor.A, this.columnHeaderCellMouseOverBackcolor.R, this.columnHeaderCellMouseOverBackcolor.G, this.columnHeaderCellMouseOverBackcolor.B };
                argb[0] = this.columnHeaderCellMouseOverOpacity;
                // set the alpha used for the mouse over effect
                this.columnHeaderCellMouseOverBackcolor = Color.FromArgb(argb[0], argb[1], argb[2], argb[3]);
                this.InvalidateAllPanels();
            }
        }

        #endregion

        #region Row Header Property
        [System.ComponentModel.Category("Grid Row Header")]
        [System.ComponentModel.Description("Grid row header backcolor")]
        public Color RowHeaderBackcolor
        {
            get { return this.rowHeaderBackcolor; }
            set { this.rowHeaderBackcolor = value; this.InvalidateAllPanels(); }
        }

        [System.ComponentModel.Category("Grid Row Header")]
        [System.ComponentModel.Description("Grid row header border color")]
        public Color RowHeaderBordercolor
        {
            get { return this.rowHeaderBordercolor; }
            set { this.rowHeaderBordercolor = value; this.InvalidateAllPanels(); }
        }

        [System.ComponentModel.Description("Grid row header border style")]
        [System.ComponentModel.Category("Grid Row Header")]
        public CellBorderStyle RowHeaderBorderStyle
        {
            get { return this.rowHeaderBorderStyle; }
            set { this.rowHeaderBorderStyle = value; this.InvalidateAllPanels(); }
        }

        [System.ComponentModel.Category("Grid Row Header")]
        [System.ComponentModel.Description("Grid row header text color")]
        public Color RowHeaderTextcolor
        {
            get { return this.rowHeaderTextcolor; }
            set { this.rowHeaderTextcolor = value; this.InvalidateAllPanels(); }
        }

        [System.ComponentModel.Description("Grid row header font")]
        [System.ComponentModel.Category("Grid Row Header")]
        public Font RowHeaderFont
        {
            get { return this.rowHeaderFont; }
            set { this.rowHeaderFont = value; this.InvalidateAllPanels(); }
        }

        [System.ComponentModel.Category("Grid Row Header")]
        [System.ComponentModel.Description("Grid row header selected backcolor")]
        public Color RowHeaderSelectedBackcolor
        {
            get { return this.rowHeaderSelectedBackcolor; }
            set { this.rowHeaderSelectedBackcolor = value; this.InvalidateAllPanels(); }
        }

        [System.ComponentModel.Description("Grid row header selected text color")]
        [System.ComponentModel.Category("Grid Row Header")]
        public Color RowHeaderSelectedTextcolor
        {
            get { return this.rowHeaderSelectedTextcolor; }
            set { this.rowHeaderSelectedTextcolor = value; this.InvalidateAllPanels(); }
        }

        [System.ComponentModel.Category("Grid Row Header")]
        [System.ComponentModel.Description("Grid row header cell decimal places")]
        public int RowHeaderDecimalPlaces
        {
            // Same rule as the column header places; it also scales the wider row header exports.
            get { return rowHeaderDecimalPlaces; }
            set
            {
                rowHeaderDecimalPlaces = value;
                if (rowHeaderDecimalPlaces < 0)
                    rowHeaderDecimalPlaces = 0;
                else if (rowHeaderDecimalPlaces > 6)
                    rowHeaderDecimalPlaces = 6;
                if (rowHeaderDecimalPlaces > 0)
                {
                    stringRowHeaderCellFormat = "0.";
                    stringRowHeaderCellFormat = stringRowHeaderCellFormat.PadRight(rowHeaderDecimalPlaces + 2, '0');
                }
                else
                {
                    stringRowHeaderCellFormat = "0";
                }

                this.InvalidateAllPanels();
            }
        }

        [System.ComponentModel.Description("Enable row header cell check min max value")]
        [System.ComponentModel.Category("Grid Row Header")]
        public bool RowHeaderCheckMinMax
        {
            get { return rowHeaderCheckMinMax; }
            set { rowHeaderCheckMinMax = value; InvalidateAllPanels(); }
        }

        [System.ComponentModel.Description("Grid row header min value")]
        [System.ComponentModel.Category("Grid Row Header")]
        public decimal RowHeaderMinimumValue
        {
            // Applied during the row header paint, after auto fill, so with auto fill on the row
            // numbers themselves are clamped into these limits.
            get { return rowHeaderMinimumValue; }
            set { rowHeaderMinimumValue = value; this.InvalidateAllPanels(); }
        }

        [System.ComponentModel.Description("Grid row header max value")]
        [System.ComponentModel.Category("Grid Row Header")]
        public decimal RowHeaderMaximumValue
        {
            get { return rowHeaderMaximumValue; }
            set { rowHeaderMaximumValue = value; this.InvalidateAllPanels(); }
        }

        [System.ComponentModel.Description("Enable row header cell check for ascending data")]
        [System.ComponentModel.Category("Grid Row Header")]
        public bool RowHeaderCheckAscending
        {
            get { return rowHeaderCheckAscending; }
            set { rowHeaderCheckAscending = value; this.InvalidateAllPanels(); }
        }

        [System.ComponentModel.Category("Grid Row Header")]
        [System.ComponentModel.Description("Grid row header error backcolor")]
        public Color RowHeaderErrorBackcolor
        {
            get { return rowHeaderErrorBackcolor; }
            set { rowHeaderErrorBackcolor = value; this.InvalidateAllPanels(); }
        }

        [System.ComponentModel.Category("Grid Row Header")]
        [System.ComponentModel.Description("Grid row header error text color")]
        public Color RowHeaderErrorTextcolor
        {
            get { return rowHeaderErrorTextcolor; }
            set { rowHeaderErrorTextcolor = value; this.InvalidateAllPanels(); }
        }

        [System.ComponentModel.Description("Mouse over back color")]
        [System.ComponentModel.Category("Grid Row Header")]
        public Color RowHeaderCellMouseOverBackcolor
        {
            get { return this.rowHeaderCellMouseOverBackcolor; }
            set
            {
                this.rowHeaderCellMouseOverBackcolor = Color.FromArgb(this.rowHeaderCellMouseOverOpacity, value);
                this.InvalidateAllPanels();
            }
        }

        [System.ComponentModel.Description("Mouse over opacity")]
        [System.ComponentModel.Category("Grid Row Header")]
        public byte RowHeaderCellMouseOverOpacity
        {
            get { return this.rowHeaderCellMouseOverOpacity; }
            set
            {
                this.rowHeaderCellMouseOverOpacity = value;
                byte[] argb = new byte[] { this.rowHeaderCellMouseOverBackcolor.A, this.rowHeaderCellMouseOverBackcolor.R, this.rowHeaderCellMouseOverBackcolor.G, this.rowHeaderCellMouseOverBackcolor.B };
                argb[0] = this.rowHeaderCellMouseOverOpacity;
                // set the alpha used for the mouse over effect
                this.rowHeaderCellMouseOverBackcolor = Color.FromArgb(argb[0], argb[1], argb[2], argb[3]);
                this.InvalidateAllPanels();
            }
        }
        #endregion

        #region Get/Set Cell Data Methods

        /// <summary>
        /// Reads the data cell at column X, row Y of gridPoint. Returns 0 when no columns exist or
        /// either index is at or past the grid size, so 0 is also what an out-of-range read looks
        /// like.
        /// </summary>
        public decimal GetCellValue(Point gridPoint)
        {
            if (this.gridColumns.Count == 0)
                return 0;

            if ((gridPoint.X >= columns) || (gridPoint.Y >= rows))
                return 0;

            return gridColumns[gridPoint.X].NumericCellList[gridPoint.Y].Value;
        }

        /// <summary>
        /// Writes through UpdateCellValue, so OnGridChange fires only when the value changes, and
        /// then repaints. The value is not rounded or clamped here; the paint that follows may
        /// change it again.
        /// </summary>
        public void SetCellValue(Point gridPoint, decimal val)
        {
            if (this.gridColumns.Count == 0)
                return;

            if ((gridPoint.X >= columns) || (gridPoint.Y >= rows))
                return;

            GridCell gc = gridColumns[gridPoint.X].NumericCellList[gridPoint.Y];
            UpdateCellValue(gc, val);
            InvalidateAllPanels();
        }

        /// <summary>
        /// The one write path that compares the old and new value before raising OnGridChange;
        /// writes that go straight to Value, such as paste, the toolbar buttons and rounding during
        /// paint, raise nothing here.
        /// </summary>
        private void UpdateCellValue(GridCell cell, decimal val)
        {
            decimal origVal = cell.Value;
            cell.Value = val;

            if ((this.OnGridChange != null) && (origVal != val))
                GridChange(new EventArgs());
        }
        #endregion

        #region Row Header Methods

        /// <summary>
        /// Clamps the request to at least 1 and then into the row limits: with the defaults, 0
        /// becomes 1 and then 10, and 45 becomes 30. InitializeGridData then adds or trims rows
        /// only at the end, so remaining rows keep their values, and every cell's Row is
        /// renumbered.
        /// </summary>
        [System.ComponentModel.Category("Rows")]
        [System.ComponentModel.Description("Sets number of rows in grid, all grid data is cleared when changed")]
        public int Rows
        {
            get { return rows; }
            set
            {
                int localRows = value;

				if (localRows <= 0)
					localRows = 1;
				if (localRows < minimumNumberOfRows)
                    localRows = minimumNumberOfRows;
                else if (localRows > maximumNumberOfRows)
                    localRows = maximumNumberOfRows;

                rows = localRows;

                InitializeGridData();
                ResetRowCellPosition();
                InvalidateAllPanels();
            }
        }

        [System.ComponentModel.Description("Minimum number of rows in grid")]
        [System.ComponentModel.Category("Rows")]
        public int MinimumNumberOfRows
        {
            // Values below 1 become 1. Raising the minimum above the current row count grows the
            // grid to it at once.
            get { return minimumNumberOfRows; }
            set
            {
                minimumNumberOfRows = value;
                if (minimumNumberOfRows <= 0)
                    minimumNumberOfRows = 1;
                if (rows < minimumNumberOfRows)
                {
                    rows = minimumNumberOfRows;
                    InitializeGridData();
                    InvalidateAllPanels();
                }
            }
        }

        [System.ComponentModel.Category("Rows")]
        [System.ComponentModel.Description("Maximum number of rows in grid")]
        public int MaximumNumberOfRows
        {
            // Values below 1 become 1. Lowering the maximum below the current row count trims rows
            // from the end at once.
            get { return maximumNumberOfRows; }
            set
            {
                maximumNumberOfRows = value;
                if (maximumNumberOfRows <= 0)
                    maximumNumberOfRows = 1;
                if (rows > maximumNumberOfRows)
                {
                    rows = maximumNumberOfRows;
                    InitializeGridData();
                    InvalidateAllPanels();
                }
            }
        }

        [System.ComponentModel.Category("Rows")]
        [System.ComponentModel.Description("Make grid row header cells read only")]
        public bool RowHeaderReadOnly
        {
            // Applies the flag to existing row headers; new row headers take the current flag when
            // created. The row header double-click handler reads this field to decide whether
            // editing may start.
            get { return rowHeaderReadOnly; }
            set
            {
                rowHeaderReadOnly = value;
                foreach (GridCell gc in rowHeaderCells)
                {
                    gc.ReadOnly = rowHeaderReadOnly;
                }
                InvalidateAllPanels();
            }
        }

        [System.ComponentModel.Description("Row header cells auto fill")]
        [System.ComponentModel.Category("Rows")]
        public bool RowHeaderAutoFill
        {
            get { return rowHeaderAutoFill; }
            set
            {
                // Only stored and repainted; the row header paint applies the numbering.
                rowHeaderAutoFill = value;
                InvalidateAllPanels();
            }
        }

        /// <summary>
        /// Appends one row: a row header holding val and a zero-valued data cell in every existing
        /// column, so the lists grow together. Returns without adding at the row maximum, which
        /// lets callers loop past it. It changes neither rows nor undo nor events.
        /// </summary>
        private void RowAddInternal(decimal val)
        {
            if (rowHeaderCells.Count >= maximumNumberOfRows)
                return;

            int pos = rowHeaderCells.Count;

            GridCell gc = new GridCell(rowHeaderReadOnly, val, pos, 0);
            rowHeaderCells.Add(gc);

            int count = columnHeaderCells.Count;
            for (int i = 0; i < count; i++)
            {
                GridCell gcc = new GridCell(false, 0, pos, i);
                gridColumns[i].NumericCellList.Add(gcc);
            }
        }

        /// <summary>
        /// Removes up to numberToRemove rows, each time at rowPosition, so the rows below move up
        /// and consecutive rows go. It stops at the minimum: with 12 rows and a minimum of 10,
        /// asking for 5 removes 2. Once the guards pass, undo is saved and OnGridChange raised even
        /// if no row was removed, and the selection is cleared.
        /// </summary>
        public void RowDelete(int rowPosition, int numberToRemove)
        {
            if ((rowPosition < 0) || (rowPosition > rowHeaderCells.Count))
                return;

            if (numberToRemove <= 0)
                return;

            SetUndoList();
            for (int i = 0; i < numberToRemove; i++)
            {
                if (rowHeaderCells.Count <= minimumNumberOfRows)
                    break;

                GridCell gc = rowHeaderCells[rowPosition];
                rowHeaderCells.RemoveAt(rowPosition);
                for (int j = 0; j < columnHeaderCells.Count; j++)
                {
                    gridColumns[j].NumericCellList.RemoveAt(rowPosition);
                }
                // rows follows the list so the layout and paints agree with the new size.
                this.rows--;
                ResetRowCellPosition();
            }

            if (OnGridChange != null)
                GridChange(new EventArgs());

            this.DeselectEntireGrid();
            this.InvalidateAllPanels();
        }

        /// <summary>
        /// Inserts up to numberToInsert blank rows in front of rowPosition, stopping at the
        /// maximum. New data cells get 0 and the grid-wide cell limits; the new header gets 0,
        /// which auto fill renumbers at the next paint. Rows are renumbered after each insert.
        /// </summary>
        public void RowInsert(int rowPosition, int numberToInsert)
        {
            if ((rowPosition < 0) || (rowPosition > rowHeaderCells.Count))
                return;

            if (numberToInsert <= 0)
                return;

            SetUndoList();
            for (int i = 0; i < numberToInsert; i++)
            {
                if (rowHeaderCells.Count >= maximumNumberOfRows)
                    break;

                GridCell gc = rowHeaderCells[rowPosition];
                GridCell gcIns = new GridCell(rowHeaderReadOnly, 0, rowPosition, 0);
                rowHeaderCells.Insert(rowPosition, gcIns);

                for (int j = 0; j < columnHeaderCells.Count; j++)
                {
                    GridCell gcc = new GridCell(false, 0, rowPosition, j, this.cellMinimumValue, this.cellMaximumValue);
                    gridColumns[j].NumericCellList.Insert(rowPosition, gcc);
                }
                this.rows++;
                ResetRowCellPosition();
            }

            if (OnGridChange != null)
                GridChange(new EventArgs());

            this.DeselectEntireGrid();
            this.InvalidateAllPanels();
        }

        /// <summary>
        /// Like RowInsert, but rowPosition must be an existing row, the limit is checked against
        /// rows instead of the list count, and renumbering runs once at the end. It ends by
        /// deselecting the row of gc, the cell that was at rowPosition before the last insert, and
        /// that call is the one that repaints.
        /// </summary>
        public void RowAddRange(int rowPosition, int count)
        {
            // proper range?
            if (count <= 0)
                return;
            // rowPosition must name an existing row; a position equal to the count, which
            // RowInsert accepts, is refused here.
            if ((rowPosition < 0) || (rowPosition >= rowHeaderCells.Count))
                return;

            SetUndoList();
            GridCell gc = rowHeaderCells[rowPosition];

            for (int i = 0; i < count; i++)
            {
                if (rows >= maximumNumberOfRows)
                    break;
                gc = rowHeaderCells[rowPosition];
                GridCell gcIns = new GridCell(rowHeaderReadOnly, 0, rowPosition, 0);
                rowHeaderCells.Insert(rowPosition, gcIns);

                for (int j = 0; j < columnHeaderCells.Count; j++)
                {
                    GridCell gcc = new GridCell(false, 0, rowPosition, j, this.cellMinimumValue, this.cellMaximumValue);
                    gridColumns[j].NumericCellList.Insert(rowPosition, gcc);
                }
                this.rows++;
            }
            this.ResetRowCellPosition();

            if (OnGridChange != null)
                GridChange(new EventArgs());

            this.DeselectEntireGrid();
            this.DeselectEntireRow(gc);
        }

        /// <summary>
        /// Each pass clones whatever is at rowPosition and inserts the clone in front of it, so
        /// after n passes the original has n copies above it. Duplicating row 2 twice leaves rows
        /// 2, 3 and 4 holding the same values and the old row 3 at 5.
        /// </summary>
        public void RowDuplicate(int rowPosition, int numberToDuplicate)
        {
            if ((rowPosition < 0) || (rowPosition > rowHeaderCells.Count))
                return;

            if (numberToDuplicate <= 0)
                return;

            SetUndoList();
            for (int i = 0; i < numberToDuplicate; i++)
            {
                if (rowHeaderCells.Count >= maximumNumberOfRows)
                    break;

                GridCell gc = rowHeaderCells[rowPosition];
                GridCell gcIns = rowHeaderCells[rowPosition].Clone();
                rowHeaderCells.Insert(rowPosition, gcIns);

                for (int j = 0; j < columnHeaderCells.Count; j++)
                {
                    GridCell gcc = gridColumns[j].NumericCellList[rowPosition].Clone();
                    gridColumns[j].NumericCellList.Insert(rowPosition, gcc);
                }
                this.rows++;
                ResetRowCellPosition();
            }

            if (OnGridChange != null)
                GridChange(new EventArgs());

            this.DeselectEntireGrid();
            this.InvalidateAllPanels();
        }

        /// <summary>
        /// Sets Row to the list index on every row header and data cell. Positions are stored on
        /// the cells, and selection, row selection and paste use Row, so every insert or removal is
        /// followed by this.
        /// </summary>
        private void ResetRowCellPosition()
        {
            for (int i = 0; i < columnHeaderCells.Count; i++)
            {
                for (int j = 0; j < rowHeaderCells.Count; j++)
                {
                    rowHeaderCells[j].Row = j;
                    gridColumns[i].NumericCellList[j].Row = j;
                }
            }
        }

        /// <summary>
        /// Returns 0 when no row headers exist or the index is at or past the row count.
        /// </summary>
        public decimal GetRowHeaderCellValue(int rowIndex)
        {
            if (this.rowHeaderCells.Count == 0)
                return 0;

            if (rowIndex >= rows)
                return 0;

            return this.rowHeaderCells[rowIndex].Value;
        }

        /// <summary>
        /// Writes straight to Value and raises OnGridChange even when the value is unchanged,
        /// unlike SetCellValue. With auto fill on, the next paint replaces the value with the row
        /// number.
        /// </summary>
        public void SetRowHeaderCellValue(int rowIndex, decimal val)
        {
            if (this.rowHeaderCells.Count == 0)
                return;

            if (rowIndex >= rows)
                return;

            this.rowHeaderCells[rowIndex].Value = val;
            InvalidateAllPanels();

            if (OnGridChange != null)
                GridChange(new EventArgs());
        }

        #endregion

        #region Column Header Methods

        /// <summary>
        /// Same clamping as Rows: below 1 becomes 1, then into the column limits. Remaining columns
        /// keep their values; new columns get correct positions from ColumnAddInternal, so no
        /// renumbering runs.
        /// </summary>
        [System.ComponentModel.Category("Columns")]
        [System.ComponentModel.Description("Sets number of columns in grid, all grid data is cleared when changed")]
        public int Columns
        {
            get { return columns; }
            set
            {
                columns = value;

                if (columns <= 0)
                    columns = 1;
                if (columns < minimumNumberOfColumns)
                    columns = minimumNumberOfColumns;
                else if (columns > maximumNumberOfColumns)
                    columns = maximumNumberOfColumns;

                InitializeGridData();
                InvalidateAllPanels();
            }
        }

        [System.ComponentModel.Description("Minimum number of columns in grid")]
        [System.ComponentModel.Category("Columns")]
        public int MinimumNumberOfColumns
        {
            get { return minimumNumberOfColumns; }
            set
            {
                minimumNumberOfColumns = value;
                if (minimumNumberOfColumns <= 0)
                    minimumNumberOfColumns = 1;
                // Raising the minimum above the current column count appends columns at once.
                if (columns < minimumNumberOfColumns)
                {
                    columns = minimumNumberOfColumns;
                    InitializeGridData();
                    InvalidateAllPanels();

                }
            }
        }

        [System.ComponentModel.Description("Maximum number of columns in grid")]
        [System.ComponentModel.Category("Columns")]
        public int MaximumNumberOfColumns
        {
            get { return maximumNumberOfColumns; }
            set
            {
                maximumNumberOfColumns = value;
                if (maximumNumberOfColumns <= 0)
                    maximumNumberOfColumns = 1;
                // Lowering the maximum below the current column count trims columns from the right
                // at once.
                if (columns > maximumNumberOfColumns)
                {
                    columns = maximumNumberOfColumns;
                    InitializeGridData();
                    InvalidateAllPanels();
                }
            }
        }

        [System.ComponentModel.Category("Columns")]
        [System.ComponentModel.Description("Make grid columns header cells read only")]
        public bool ColumnHeaderReadOnly
        {
            get { return columnHeaderReadOnly; }
            set
            {
                columnHeaderReadOnly = value;
                foreach (GridCell gc in columnHeaderCells)
                {
                    gc.ReadOnly = columnHeaderReadOnly;
                }
                InvalidateAllPanels();
            }
        }

        [System.ComponentModel.Description("User can insert or delete columns")]
        [System.ComponentModel.Category("Columns")]
        public bool ColumnEditing
        {
            get { return columnEditing; }
            // Stored only; the column header menu reads it when it opens.
            set { columnEditing = value; }
        }

        /// <summary>
        /// Appends a header holding val and a new column with one zero-valued cell per existing row
        /// header. Returns without adding at the column maximum.
        /// </summary>
        private void ColumnAddInternal(decimal val)
        {
            if (columnHeaderCells.Count >= maximumNumberOfColumns)
                return;

            int pos = columnHeaderCells.Count;

            GridCell gc = new GridCell(columnHeaderReadOnly, val, 0, pos);
            columnHeaderCells.Add(gc);

            GridCellColumn gccol = new GridCellColumn();
            gridColumns.Add(gccol);

            int count = rowHeaderCells.Count;
            for (int i = 0; i < count; i++)
            {
                GridCell gcc = new GridCell(false, 0, i, pos);
                gridColumns[pos].NumericCellList.Add(gcc);
            }
        }

        /// <summary>
        /// Removes up to numberToRemove columns at columnPosition, stopping at the minimum: with 4
        /// columns and a minimum of 1, asking for 5 removes 3. The header and its data column go
        /// together, then positions are renumbered.
        /// </summary>
        public void ColumnDelete(int columnPosition, int numberToRemove)
        {
            if ((columnPosition < 0) || (columnPosition > columnHeaderCells.Count))
                return;

            if (numberToRemove <= 0)
                return;

            SetUndoList();
            for (int i = 0; i < numberToRemove; i++)
            {
                if (columnHeaderCells.Count <= minimumNumberOfColumns)
                    break;

                GridCell gc = columnHeaderCells[columnPosition];
                columnHeaderCells.RemoveAt(columnPosition);
                gridColumns.RemoveAt(columnPosition);
                this.columns--;
                ResetColumnCellPosition();
            }

            if (OnGridChange != null)
                GridChange(new EventArgs());

            this.DeselectEntireGrid();
            this.InvalidateAllPanels();
        }

        /// <summary>
        /// Inserts up to numberToInsert blank columns in front of columnPosition; each has a new
        /// GridCellColumn and header value 0, and its cells are appended in row order.
        /// </summary>
        public void ColumnInsert(int columnPosition, int numberToInsert)
        {
            if ((columnPosition < 0) || (columnPosition > columnHeaderCells.Count))
                return;

            if (numberToInsert <= 0)
                return;

            SetUndoList();
            for (int i = 0; i < numberToInsert; i++)
            {
                if (columnHeaderCells.Count >= maximumNumberOfColumns)
                    break;

                GridCell gc = columnHeaderCells[columnPosition];
                GridCell gcIns = new GridCell(columnHeaderReadOnly, 0, 0, columnPosition);
                columnHeaderCells.Insert(columnPosition, gcIns);

                GridCellColumn gcc = new GridCellColumn();
                gridColumns.Insert(columnPosition, gcc);

                for (int j = 0; j < rowHeaderCells.Count; j++)
                {
                    GridCell gcc1 = new GridCell(false, 0, j, columnPosition, cellMinimumValue, cellMaximumValue);
                    gridColumns[columnPosition].NumericCellList.Add(gcc1);
                }
                this.columns++;
                ResetColumnCellPosition();
            }

            if (OnGridChange != null)
                GridChange(new EventArgs());

            this.DeselectEntireGrid();
            this.InvalidateAllPanels();
        }

        /// <summary>
        /// Puts a placeholder header at columnPosition, then replaces it with a clone of the header
        /// the insert pushed to columnPosition + 1. The new column takes a clone of that column's
        /// ColumnFormat, read before the column list shifts, and clones of its cells, read after.
        /// As with rows, n passes leave n copies in front of the original.
        /// </summary>
        public void ColumnDuplicate(int columnPosition, int numberToDuplicate)
        {
            if ((columnPosition < 0) || (columnPosition > columnHeaderCells.Count))
                return;

            if (numberToDuplicate <= 0)
                return;

            SetUndoList();
            for (int i = 0; i < numberToDuplicate; i++)
            {
                if (columnHeaderCells.Count >= maximumNumberOfColumns)
                    break;

                GridCell gc = columnHeaderCells[columnPosition];
                GridCell gcIns = new GridCell(columnHeaderReadOnly, 0, 0, columnPosition);
                columnHeaderCells.Insert(columnPosition, gcIns);
                columnHeaderCells[columnPosition] = columnHeaderCells[columnPosition + 1].Clone();

                GridCellColumn gcc = new GridCellColumn();
                gcc.ColumnFormat = gridColumns[columnPosition].ColumnFormat.Clone();
                gridColumns.Insert(columnPosition, gcc);

                for (int j = 0; j < rowHeaderCells.Count; j++)
                {
                    GridCell gcc1 = gridColumns[columnPosition + 1].NumericCellList[j].Clone();
                    gridColumns[columnPosition].NumericCellList.Add(gcc1);
                }
                this.columns++;
                ResetColumnCellPosition();
            }

            if (OnGridChange != null)
                GridChange(new EventArgs());

            this.DeselectEntireGrid();
            this.InvalidateAllPanels();
        }

        /// <summary>
        /// Sets Column to the list index on every column header and on every data cell of that
        /// column.
        /// </summary>
        private void ResetColumnCellPosition()
        {
            for (int i = 0; i < columnHeaderCells.Count; i++)
            {
                columnHeaderCells[i].Column = i;
                for (int j = 0; j < rowHeaderCells.Count; j++)
                {
                    gridColumns[i].NumericCellList[j].Column = i;
                }
            }
        }

        /// <summary>
        /// Returns 0 when no column headers exist or the index is at or past the column count.
        /// </summary>
        public decimal GetColumnHeaderCellValue(int colIndex)
        {
            if (columnHeaderCells.Count == 0)
                return 0;

            if (colIndex >= columns)
                return 0;

            return columnHeaderCells[colIndex].Value;
        }

        /// <summary>
        /// Writes straight to Value and raises OnGridChange even when unchanged; the next paint
        /// clamps the value and rechecks the ascending order.
        /// </summary>
        public void SetColumnHeaderCellValue(int colIndex, decimal val)
        {
            if (columnHeaderCells.Count == 0)
                return;

            if (colIndex >= columns)
                return;

            columnHeaderCells[colIndex].Value = val;
            InvalidateAllPanels();

            if (OnGridChange != null)
                GridChange(new EventArgs());
        }




        /// <summary>
        /// Checks one data column for strictly rising values from top to bottom, clearing
        /// CellSortError as it goes, and stops at the first pair that does not rise. Inside the
        /// column the lower cell of that pair is flagged, at the last pair the upper one: 1, 3, 2,
        /// 5 flags the 2, and 1, 2, 2 flags the middle value.
        /// </summary>
        private void CheckRowCellData(GridCellColumn gcc)
        {
            decimal val1 = 0;
            decimal val2 = 0;

            for (int i = 0; i < gcc.NumericCellList.Count; i++)
            {
                // reset row cells
                gcc.NumericCellList[i].CellSortError = false;

                if (i == 0)
                {
                    val1 = gcc.NumericCellList[i].Value;
                }
                else if (i < gcc.NumericCellList.Count - 1)
                {
                    val2 = gcc.NumericCellList[i].Value;
                    if (val1 >= val2)
                    {
                        gcc.NumericCellList[i].CellSortError = true;
                        return;
                    }
                    val1 = val2;
                }
                else if (i == gcc.NumericCellList.Count - 1)
                {
                    val2 = gcc.NumericCellList[i].Value;
                    if (val1 >= val2)
                    {
                        gcc.NumericCellList[i - 1].CellSortError = true;
                        return;
                    }
                }

            }
        }

        /// <summary>
        /// Checks every neighbouring pair and flags the upper cell of each pair that does not rise.
        /// Each cell's flag is cleared when the loop reaches it, before its own pair is tested, so
        /// flags set for it stay. 5, 3, 7 flags the 5; 1, 2, 2 flags the first 2.
        /// </summary>
        private void CheckRowHeaderData()
        {
            decimal val1 = 0;
            decimal val2 = 0;

            for (int i = 0; i < rowHeaderCells.Count; i++)
            {
                // reset row cells
                rowHeaderCells[i].CellSortError = false;
                if (i == 0)
                {
                    val1 = rowHeaderCells[i].Value;
                }
                else if (i < rowHeaderCells.Count - 1)
                {
                    val2 = rowHeaderCells[i].Value;
                    if (val1 >= val2)
                        rowHeaderCells[i - 1].CellSortError = true;
                    val1 = val2;

                }
                else if (i == rowHeaderCells.Count - 1)
                {
                    val2 = rowHeaderCells[i].Value;
                    if (val1 >= val2)
                        rowHeaderCells[i - 1].CellSortError = true;
                }
            }
        }

        /// <summary>
        /// Same check across the column headers from left to right: the left cell of each pair that
        /// does not rise is flagged.
        /// </summary>
        private void CheckColumnHeaderData()
        {
            decimal val1 = 0;
            decimal val2 = 0;

            for (int i = 0; i < columnHeaderCells.Count; i++)
            {
                // reset column cells
                columnHeaderCells[i].CellSortError = false;
                if (i == 0)
                {
                    val1 = columnHeaderCells[i].Value;
                }
                else if (i < columnHeaderCells.Count - 1)
                {
                    val2 = columnHeaderCells[i].Value;
                    if (val1 >= val2)
                        columnHeaderCells[i - 1].CellSortError = true;
                    val1 = val2;

                }
                else if (i == columnHeaderCells.Count - 1)
                {
                    val2 = columnHeaderCells[i].Value;
                    if (val1 >= val2)
                        columnHeaderCells[i - 1].CellSortError = true;
                }
            }
        }
        #endregion

        #region General Methods

        /// <summary>
        /// Returns the live list itself, so a caller that adds or removes columns through it goes
        /// around the header list, undo and the change event.
        /// </summary>
        [System.ComponentModel.Category("Columns")]
        [System.ComponentModel.Description("Columns in grid")]
        public List<GridCellColumn> GridColumns
        {
            get { return gridColumns; }
        }

        /// <summary>
        /// Empties the three lists. rows and columns keep their values, so the next header paints
        /// rebuild default cells.
        /// </summary>
        private void ClearAllGridData()
        {
            this.columnHeaderCells.Clear();
            this.rowHeaderCells.Clear();
            this.gridColumns.Clear();
        }

        /// <summary>
        /// Brings the lists to the columns and rows sizes by appending or trimming at the end; new
        /// headers take their 0-based index as value. Columns are handled first, so new rows then
        /// get a cell in every column. Any exception is swallowed, leaving the lists as far as they
        /// got.
        /// </summary>
        private void InitializeGridData()
        {
            try
            {
                // add new columns and rows as needed
                if (gridColumns.Count < this.columns)
                {
                    for (int i = gridColumns.Count; i < this.columns; i++)
                    {
                        ColumnAddInternal(i);
                    }
                }
                else if (gridColumns.Count > this.columns)
                {
                    // Trimming runs from the end, removing the header and its data column
                    // together.
                    for (int i = gridColumns.Count; i > this.columns; i--)
                    {
                        columnHeaderCells.RemoveAt(i - 1);
                        gridColumns.RemoveAt(i - 1);
                    }
                }

                if (rowHeaderCells.Count < rows)
                {
                    for (int i = rowHeaderCells.Count; i < rows; i++)
                    {
                        RowAddInternal(i);
                    }
                }
                else if (rowHeaderCells.Count > rows)
                {
                    for (int i = rowHeaderCells.Count; i > rows; i--)
                    {
                        rowHeaderCells.RemoveAt(i - 1);
                        for (int j = 0; j < columnHeaderCells.Count; j++)
                        {
                            gridColumns[j].NumericCellList.RemoveAt(i - 1);
                        }

                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Exports one data cell as a single byte after scaling by 10 to the power of the decimal
        /// places used for that column: 1.5 with one place gives 15. The cast drops any remaining
        /// fraction and throws OverflowException outside 0 to 255. Returns null when the column or
        /// row does not exist.
        /// </summary>
        public byte[] ByteExportCellDataAsByteArray(int row, int col)
        {
            if (col >= gridColumns.Count)
                return null;

            GridCellColumn gcc = gridColumns[col];
            if (row >= gcc.NumericCellList.Count)
                return null;

            decimal cellPlaces = this.cellDecimalPlaces;

            if (gcc.ColumnFormat.EnableColumnFormat)
            {
                cellPlaces = gcc.ColumnFormat.DecimalPlaces;
            }

            decimal num = gcc.NumericCellList[row].Value;
            decimal decCnt = 1;
            for (int i = 0; i < cellPlaces; i++)
                decCnt = decCnt * 10;
            num = num * decCnt;
            return new byte[] { (byte)num };
        }

        /// <summary>
        /// Same scaling, then the two bytes from BitConverter in the machine's byte order: 12.34
        /// with two places is 1234, which is D2 04 on a little-endian machine. Values outside
        /// −32768 to 32767 throw OverflowException.
        /// </summary>
        public byte[] Int16ExportCellDataAsByteArray(int row, int col)
        {
            if (col >= gridColumns.Count)
                return null;

            GridCellColumn gcc = gridColumns[col];
            if (row >= gcc.NumericCellList.Count)
                return null;

            decimal cellPlaces = this.cellDecimalPlaces;

            if (gcc.ColumnFormat.EnableColumnFormat)
            {
                cellPlaces = gcc.ColumnFormat.DecimalPlaces;
            }


            decimal num = gcc.NumericCellList[row].Value;
            decimal decCnt = 1;
            for (int i = 0; i < cellPlaces; i++)
                decCnt = decCnt * 10;
            num = num * decCnt;

            return BitConverter.GetBytes((Int16)num);
        }

        /// <summary>
        /// Same scaling as the Int16 form; negative values and values above 65535 throw
        /// OverflowException.
        /// </summary>
        public byte[] UInt16ExportCellDataAsByteArray(int row, int col)
        {
            if (col >= gridColumns.Count)
                return null;

            GridCellColumn gcc = gridColumns[col];
            if (row >= gcc.NumericCellList.Count)
                return null;

            decimal cellPlaces = this.cellDecimalPlaces;

            if (gcc.ColumnFormat.EnableColumnFormat)
            {
                cellPlaces = gcc.ColumnFormat.DecimalPlaces;
            }

            decimal num = gcc.NumericCellList[row].Value;
            decimal decCnt = 1;
            for (int i = 0; i < cellPlaces; i++)
                decCnt = decCnt * 10;
            num = num * decCnt;

            return BitConverter.GetBytes((UInt16)num);
        }

        /// <summary>
        /// Same scaling, four bytes; the range is that of Int32.
        /// </summary>
        public byte[] Int32ExportCellDataAsByteArray(int row, int col)
        {
            if (col >= gridColumns.Count)
                return null;

            GridCellColumn gcc = gridColumns[col];
            if (row >= gcc.NumericCellList.Count)
                return null;

            decimal cellPlaces = this.cellDecimalPlaces;

            if (gcc.ColumnFormat.EnableColumnFormat)
            {
                cellPlaces = gcc.ColumnFormat.DecimalPlaces;
            }

            decimal num = gcc.NumericCellList[row].Value;
            decimal decCnt = 1;
            for (int i = 0; i < cellPlaces; i++)
                decCnt = decCnt * 10;
            num = num * decCnt;

            return BitConverter.GetBytes((Int32)num);
        }

        /// <summary>
        /// Same scaling, four bytes; negative scaled values throw OverflowException.
        /// </summary>
        public byte[] UInt32ExportCellDataAsByteArray(int row, int col)
        {
            if (col >= gridColumns.Count)
                return null;

            GridCellColumn gcc = gridColumns[col];
            if (row >= gcc.NumericCellList.Count)
                return null;

            decimal cellPlaces = this.cellDecimalPlaces;

            if (gcc.ColumnFormat.EnableColumnFormat)
            {
                cellPlaces = gcc.ColumnFormat.DecimalPlaces;
            }

            decimal num = gcc.NumericCellList[row].Value;
            decimal decCnt = 1;
            for (int i = 0; i < cellPlaces; i++)
                decCnt = decCnt * 10;
            num = num * decCnt;

            return BitConverter.GetBytes((UInt32)num);
        }

        /// <summary>
        /// Unlike the wider row header exports, the single-byte form does not scale by
        /// RowHeaderDecimalPlaces: 7.9 gives 7.
        /// </summary>
        public byte[] ByteExportRowHeaderCellDataAsByteArray(int row)
        {
            if (row >= rowHeaderCells.Count)
                return null;

            decimal num = rowHeaderCells[row].Value;
            return new byte[] { (byte)num };
        }

        /// <summary>
        /// Scales by RowHeaderDecimalPlaces, then converts as the data cell exports do; returns
        /// null for a row past the end.
        /// </summary>
        public byte[] Int16ExportRowHeaderCellDataAsByteArray(int row)
        {
            if (row >= rowHeaderCells.Count)
                return null;

            decimal num = rowHeaderCells[row].Value;
            decimal decCnt = 1;
            for (int i = 0; i < rowHeaderDecimalPlaces; i++)
                decCnt = decCnt * 10;
            num = num * decCnt;

            return BitConverter.GetBytes((Int16)num);
        }

        public byte[] UInt16ExportRowHeaderCellDataAsByteArray(int row)
        {
            if (row >= rowHeaderCells.Count)
                return null;

            decimal num = rowHeaderCells[row].Value;
            decimal decCnt = 1;
            for (int i = 0; i < rowHeaderDecimalPlaces; i++)
                decCnt = decCnt * 10;
            num = num * decCnt;

            return BitConverter.GetBytes((UInt16)num);
        }

        public byte[] Int32ExportRowHeaderCellDataAsByteArray(int row)
        {
            if (row >= rowHeaderCells.Count)
                return null;

            decimal num = rowHeaderCells[row].Value;
            decimal decCnt = 1;
            for (int i = 0; i < rowHeaderDecimalPlaces; i++)
                decCnt = decCnt * 10;
            num = num * decCnt;

            return BitConverter.GetBytes((Int32)num);
        }

        public byte[] UInt32ExportRowHeaderCellDataAsByteArray(int row)
        {
            if (row >= rowHeaderCells.Count)
                return null;

            decimal num = rowHeaderCells[row].Value;
            decimal decCnt = 1;
            for (int i = 0; i < rowHeaderDecimalPlaces; i++)
                decCnt = decCnt * 10;
            num = num * decCnt;

            return BitConverter.GetBytes((UInt32)num);
        }

        /// <summary>
        /// As with row headers, the single-byte form is not scaled by the decimal places.
        /// </summary>
        public byte[] ByteExportColumnHeaderCellDataAsByteArray(int col)
        {
            if (col >= columnHeaderCells.Count)
                return null;

            decimal num = columnHeaderCells[col].Value;
            return new byte[] { (byte)num };
        }

        /// <summary>
        /// Scales by ColumnHeaderDecimalPlaces, then converts as the data cell exports do; returns
        /// null for a column past the end.
        /// </summary>
        public byte[] Int16ExportColumnHeaderCellDataAsByteArray(int col)
        {
            if (col >= columnHeaderCells.Count)
                return null;

            decimal num = columnHeaderCells[col].Value;
            decimal decCnt = 1;
            for (int i = 0; i < columnHeaderDecimalPlaces; i++)
                decCnt = decCnt * 10;
            num = num * decCnt;

            return BitConverter.GetBytes((Int16)num);
        }

        public byte[] UInt16ExportColumnHeaderCellDataAsByteArray(int col)
        {
            if (col >= columnHeaderCells.Count)
                return null;

            decimal num = columnHeaderCells[col].Value;
            decimal decCnt = 1;
            for (int i = 0; i < columnHeaderDecimalPlaces; i++)
                decCnt = decCnt * 10;
            num = num * decCnt;

            return BitConverter.GetBytes((UInt16)num);
        }

        public byte[] Int32ExportColumnHeaderCellDataAsByteArray(int col)
        {
            if (col >= columnHeaderCells.Count)
                return null;

            decimal num = columnHeaderCells[col].Value;
            decimal decCnt = 1;
            for (int i = 0; i < columnHeaderDecimalPlaces; i++)
                decCnt = decCnt * 10;
            num = num * decCnt;

            return BitConverter.GetBytes((Int32)num);
        }

        public byte[] UInt32ExportColumnHeaderCellDataAsByteArray(int col)
        {
            if (col >= columnHeaderCells.Count)
                return null;

            decimal num = columnHeaderCells[col].Value;
            decimal decCnt = 1;
            for (int i = 0; i < columnHeaderDecimalPlaces; i++)
                decCnt = decCnt * 10;
            num = num * decCnt;

            return BitConverter.GetBytes((UInt32)num);
        }

        #region Clipboard and csv Parsing Methods
        /// <summary>
        /// Writes the selection in row-major order, as BuildSelectionList sorts it: values in one
        /// row are joined by tabs and a line break starts each new row, so a 2×2 block becomes two
        /// lines of two tab-separated values. Values use decimal.ToString in the current culture.
        /// The selection need not be a rectangle; each run of one Row becomes a line.
        /// </summary>
        private void CopySelectedCellsToClipBoard()
        {
            // disable paste before doing copy
            menuItemColumnHeaderPaste.Enabled = false;
            // The header paint items are disabled before the empty-selection check, so even a copy
            // that finds nothing leaves them off until a header copy item re-enables them.
            menuItemRowHeaderPaste.Enabled = false;

            // check for no selection
            if (SelectedCells.Count == 0)
            {
                // With nothing selected the clipboard is left unchanged.
                MessageBox.Show("No table cells selected!", "Information...",
                                     MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            StringBuilder sbTable = new StringBuilder();
            string strCellData = "";

            #region Add data using newline and tab seperators
            // The last cell gets no trailing line break, so the text ends with its value.
            for (int i = 0; i < selectedCellList.Count; i++)
            {
                if ((selectedCellList.Count == 1) || (i == selectedCellList.Count - 1))
                {
                    // single cell
                    decimal val = selectedCellList[i].Value;
                    strCellData = val.ToString();
                    sbTable.Append(strCellData);
                }
                else if (selectedCellList[i].Row != selectedCellList[i + 1].Row)
                {
                    // end of row
                    decimal val = selectedCellList[i].Value;
                    strCellData = val.ToString();
                    sbTable.Append(strCellData);
                    sbTable.AppendLine();
                }
                else
                {
                    // not end of row, but add tab delimiter
                    strCellData = selectedCellList[i].Value.ToString();
                    strCellData += "\t";
                    sbTable.Append(strCellData);
                }
            }
            #endregion

            #region Add data using tab delimiters

            // encode for clipboard - serve in multiple formats
            byte[] stringData = System.Text.Encoding.Default.GetBytes(sbTable.ToString());
            // The same bytes, made with Encoding.Default, go out under two format names on one
            // stream, plus the plain text; ParseClipboardData reads the Csv format back as UTF-8.
            System.IO.MemoryStream ms = new System.IO.MemoryStream(stringData);
            DataObject CsvData = new DataObject();

            CsvData.SetData("CSV", ms);
            CsvData.SetData("Csv", ms);
            CsvData.SetText(sbTable.ToString());

            // The second argument asks the clipboard to keep the data after this application
            // exits.
            Clipboard.SetDataObject(CsvData, true);
            #endregion
        }

        /// <summary>
        /// Tries commas first and falls back to tabs. Text copied from this grid has tabs inside
        /// each line, so the comma pass leaves fields like "1" tab "2" that fail the numeric filter
        /// and are all dropped, and the tab pass succeeds; a single column of numbers parses on the
        /// first pass. After a successful parse, OnGridChange and a repaint follow even when
        /// nothing was written.
        /// </summary>
        private void PasteClipboardData()
        {
            bool validParseType = ParseClipboardData(',');
            // no parse, so try tab
            if (!validParseType)
            {
                validParseType = ParseClipboardData('\t');
            }

            if (!validParseType)
                return;

            PasteDataToGrid();

            if (OnGridChange != null)
                GridChange(new EventArgs());

            InvalidateAllPanels();
        }

        /// <summary>
        /// Reads only the Csv clipboard format, as a stream decoded as UTF-8, splits it into lines,
        /// parses fields with ReadCsv, and drops every empty line and every line whose first field
        /// is not a decimal number. Any exception, including a Csv entry that is not a stream, ends
        /// in false with parsedData cleared.
        /// </summary>
        private bool ParseClipboardData(char seperator)
        {
            try
            {
                if (Clipboard.GetDataObject() != null)
                {
                    IDataObject data = Clipboard.GetDataObject();
                    System.IO.Stream ms = (System.IO.Stream)data.GetData(DataFormats.CommaSeparatedValue);
                    UTF8Encoding utf8 = new UTF8Encoding();

                    if (ms != null)
                    {
                        System.IO.StreamReader sr = new System.IO.StreamReader(ms, utf8);
                        string strParseData = sr.ReadToEnd();

                        // Lines split on CR LF and the platform newline; a lone LF stays inside a
                        // line.
                        string[] seps = new string[] { Environment.NewLine, "\r\n" };
                        string[] data1 = strParseData.Split(seps, StringSplitOptions.None);
                        parsedData = ReadCsv(data1, seperator);

                        // look for header or non data at beginning of the data stream
                        // if the first line doesn't begin with a decimal number, remove it from the pasted data list
                        List<int> headerRows = new List<int>();

                        // Restarting at 0 after each removal rescans from the top, so non-numeric
                        // lines anywhere go, not only a leading header line.
                        int idx = 0;
                        while (idx < parsedData.Count)
                        {
                            if (parsedData[idx].Count > 0)
                            {
                                string firstParse = parsedData[idx][0];
                                decimal dummyParse;
                                bool validValue = decimal.TryParse(firstParse, out dummyParse);
                                if (validValue == false)
                                {
                                    parsedData.RemoveAt(idx);
                                    idx = 0;
                                }
                                else
                                    idx++;
                            }
                            else
                            {
                                parsedData.RemoveAt(idx);
                                idx = 0;
                            }
                        }



                        // get rows/cols to determine selected area vs data size
                        if (parsedData.Count > 0)
                        {
                            // The field count comes from the first remaining line; ReadCsv already
                            // dropped lines whose count differed from the first line it read.
                            numberOfRowsInClipboardData = parsedData.Count;
                            List<string> firstRow = parsedData[0];
                            numberOfColumnsInClipboardData = firstRow.Count;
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
        /// Writes the parsed block with its top-left value at the first selected cell, the leftmost
        /// cell of the topmost selected row. The size of the selection does not limit the block.
        /// Values that fall outside the grid or do not parse are skipped. Cells are written through
        /// Value directly, so clamping waits for the next paint; PasteClipboardData then raises
        /// OnGridChange once.
        /// </summary>
        private void PasteDataToGrid()
        {
            if (parsedData == null)
            {
                MessageBox.Show("Error - no valid clipboard data", "Data error...",
                                      MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // store current changes for potetial undo
            this.SetUndoList();

            // Undo is saved before the selection is checked, so a paste with nothing selected
            // still uses an undo slot.
            try
            {
                // The paste anchor; null means nothing is selected, and the paste writes nothing.
                GridCell gcnSelected = this.SelectedCell;
                if (gcnSelected == null)
                    return;

                int colStart = gcnSelected.Column;
                int rowStart = gcnSelected.Row;
                GridCellColumn gcc = null;

                // Columns run outer and rows inner, and each column restarts at the anchor's row.
                for (int i = 0; i < numberOfColumnsInClipboardData; i++)
                {

                    if (colStart < gridColumns.Count)
                        gcc = gridColumns[colStart];
                    else
                        gcc = null;

                    rowStart = gcnSelected.Row;
                    for (int j = 0; j < numberOfRowsInClipboardData; j++)
                    {
                        // The bounds test lets a shorter line skip its missing fields instead of
                        // throwing.
                        if ((j < parsedData.Count) && (i < parsedData[j].Count))
                        {
                            string strParsedValue = parsedData[j][i];
                            decimal pasteVal;
                            bool validData = decimal.TryParse(strParsedValue, out pasteVal);

                            if ((validData) && (gcc != null) && (rowStart < gcc.NumericCellList.Count))
                            {
                                gcc.NumericCellList[rowStart].Value = pasteVal;
                            }
                        }
                        rowStart++;
                    }
                    colStart++;
                }
            }
            catch
            {
                MessageBox.Show("Error - pasting data from clipboard.", "Data error...",
                                     MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Splits each line at separators outside double quotes, counting quotes: a separator
        /// splits only while the count so far is even. Fields pass through trimQuotes. A trailing
        /// separator gives no empty last field, so "1,2," has two fields while "1,,2" has three.
        /// Lines whose field count differs from the first line are discarded, so the first line
        /// sets the width.
        /// </summary>
        private List<List<string>> ReadCsv(string[] data, char separator)
        {
            List<List<string>> records = new List<List<string>>();
            foreach (string line in data)
            {
                int n = 0;
                int start = 0;
                int carrays = 0;
                List<string> parsedLine = new List<string>();

                for (int ptr = 0; ptr < line.Length; ptr++)
                {
                    char character = line[ptr];

                    if (character == '\"')
                    {
                        n++;
                    }
                    else if (character == separator && n % 2 == 0)
                    {
                        string text = trimQuotes(line.Substring(start, ptr - start));
                        // A field that is exactly a backslash followed by 0 is left out of the
                        // line.
                        if (text != "\\0") parsedLine.Add(text);
                        start = ptr + 1;
                    }
                }

                // The text after the last separator becomes the final field; nothing is added when
                // the line ended on a separator.
                if (start != line.Length)
                {
                    string text = trimQuotes(line.Substring(start, line.Length - start));
                    if (text != "\\0") parsedLine.Add(text);
                }

                records.Add(parsedLine);

                // drop lines whose field count differs from the first line
                if ((records.Count > 1) && (records[0].Count != records[records.Count - 1].Count))
                    records.RemoveAt(records.Count - 1);

            }

            return records;
        }

        /// <summary>
        /// When the field starts with a quote and is longer than two characters, the first and last
        /// characters are removed; doubled quotes then become single ones. A quoted x,y becomes
        /// x,y, and a field of exactly two quote characters becomes one quote.
        /// </summary>
        string trimQuotes(string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;
            if (text[0] == '"' && text.Length > 2)
                return text.Substring(1, text.Length - 2).Replace("\"\"", "\"");
            return text.Replace("\"\"", "\"");
        }

        /// <summary>
        /// Plain ASCII conversions; characters outside ASCII become question marks when encoded.
        /// </summary>
        private byte[] GetBytes(string str)
        {
            return Encoding.ASCII.GetBytes(str);
        }

        private string GetString(byte[] bytes)
        {
            return Encoding.ASCII.GetString(bytes);
        }

        /// <summary>
        /// Removes every NUL character wherever it appears, not only trailing ones.
        /// </summary>
        private string GetStringTrimZero(byte[] bytes)
        {
            string str = Encoding.ASCII.GetString(bytes);
            str = str.Replace("\0", "");
            return str;
        }

        /// <summary>
        /// Builds comma-separated text: a first line of column headers, the Title for formatted
        /// columns and the formatted value otherwise, then one line per row of data values in
        /// decimal.ToString form under the current culture.
        /// </summary>
        public string GridToCsv()
        {
            StringBuilder CommadCsvData = new StringBuilder();
            string strCellData = "";

            #region Add Column Headers
            for (int i = 0; i < columnHeaderCells.Count; i++)
            {
                GridCellColumn gcc = gridColumns[i];

                if (gcc.ColumnFormat.EnableColumnFormat)
                {
                    strCellData = gcc.ColumnFormat.Title;
                }
                else
                {
                    decimal val = columnHeaderCells[i].Value;
                    strCellData = val.ToString(stringColumnHeaderCellFormat);
                }

                if (i != columnHeaderCells.Count - 1)
                {
                    CommadCsvData.Append(strCellData + ",");
                }
                else if (i == columnHeaderCells.Count - 1)
                {
                    // single cell
                    CommadCsvData.Append(strCellData);
                }
            }
            #endregion

            CommadCsvData.AppendLine();

            #region Add grid data
            // The loop counters reuse the names rows and columns, so the bounds are written as
            // this.rows and this.columns.
            for (int rows = 0; rows < this.rows; rows++)
            {
                for (int columns = 0; columns < this.columns; columns++)
                {
                    GridCellColumn gcc = gridColumns[columns];

                    // A comma follows every value except the one in the last column.
                    if (columns != gridColumns.Count - 1)
                        CommadCsvData.Append(gcc.NumericCellList[rows].Value.ToString() + ",");
                    else if (columns == gridColumns.Count - 1)
                        CommadCsvData.Append(gcc.NumericCellList[rows].Value.ToString());
                }
                CommadCsvData.AppendLine();
            }
            #endregion

            return CommadCsvData.ToString();
        }

        /// <summary>
        /// Load CSV data into the grid
        /// </summary>
        /// <param name="stringCsvData">String representation of CSV data</param>
        /// <param name="minFields">Minimum number of grid cells per line of CSV data</param>
        /// <param name="maxFields">Maximum number of grid cells per line of CSV data</param>
        /// <returns>true if the data was loaded</returns>
        public bool CsvDataToGrid(string stringCsvData, int minFields, int maxFields)
        {
            // Rejects data whose row count is outside the row limits, or whose field count is
            // outside minFields..maxFields, before anything changes. Setting Rows keeps the existing
            // cells and only adds or trims rows at the end. Columns missing from the data
            // therefore keep their old values. Values beyond the column count are ignored by
            // SetCellValue, which raises OnGridChange for each value that changes.
            try
            {
                // Lines split on CR LF as in ParseClipboardData, and fields only on commas.
                string[] seps = new string[] { Environment.NewLine, "\r\n" };
                string[] data1 = stringCsvData.Split(seps, StringSplitOptions.None);
                List<List<string>> parsedData = ReadCsv(data1, ',');

                // look for header or non data at beginning of the data stream
                // if the first line doesn't begin with a decimal number, remove it from the pasted data list
                List<int> headerRows = new List<int>();

                // Same filter as the clipboard parse: empty lines and lines whose first field is
                // not a number are removed wherever they are.
                int idx = 0;
                while (idx < parsedData.Count)
                {
                    if (parsedData[idx].Count > 0)
                    {
                        string firstParse = parsedData[idx][0];
                        decimal dummyParse;
                        bool validValue = decimal.TryParse(firstParse, out dummyParse);
                        if (validValue == false)
                        {
                            parsedData.RemoveAt(idx);
                            idx = 0;
                        }
                        else
                            idx++;
                    }
                    else
                    {
                        parsedData.RemoveAt(idx);
                        idx = 0;
                    }
                }

                // get rows/cols to determine selected area vs data size
                int dataRows = parsedData.Count;
                // The row count is checked first, so text with no numeric rows is refused here
                // (the minimum is at least 1) before the first row is read.
                if (dataRows < this.minimumNumberOfRows || dataRows > this.maximumNumberOfRows)
                {
                    // The check runs on the filtered count, so a header line does not count as a
                    // data row.
                    MessageBox.Show("Error - number of data rows!", "Data format error...",
                                              MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
                // The first remaining line sets the width, because ReadCsv drops lines of any
                // other width.
                List<string> parseColumns = parsedData[0];
                int dataColumns = parseColumns.Count;

                if (dataColumns < minFields || dataColumns > maxFields)
                {
                    MessageBox.Show("Error - invalid number of data fields!", "Data format error...",
                                              MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }

                // Undo is saved before Rows resizes the grid, and the catch restores that snapshot
                // with GetUndoList if anything later throws.
                this.SetUndoList();
                this.Rows = dataRows;

                #region Load Parsed Data into Grid
                int rowCnt = 0;
                // The row index follows the filtered lines, so a removed header line leaves no
                // gap.
                foreach (List<string> stringList in parsedData)
                {
                    for (int c = 0; c < stringList.Count; c++)
                    {
                        string strParsedValue = stringList[c];
                        decimal pasteVal;
                        bool validData = decimal.TryParse(strParsedValue, out pasteVal);
                        if (validData)
                            SetCellValue(new Point(c, rowCnt), pasteVal);
                    }
                    rowCnt++;
                }
                #endregion
                return true;
            }
            catch
            {
                MessageBox.Show("Error while parsing CSV file data!", "Data parse error...",
                                                 MessageBoxButtons.OK, MessageBoxIcon.Error);
                // Returns the grid to the state saved just before loading started.
                this.GetUndoList();
                return false;
            }
        }

        #endregion

        #region Undo / Redo
        /// <summary>
        /// Pushes a snapshot of the headers and data columns into slot undoPtr. When all five slots
        /// are full, each slot is copied with DeepCopy into the one below and the oldest is lost,
        /// so the newest five states are kept. A grid with no rows or columns, or with header and
        /// column lists of different lengths, clears every slot instead.
        /// </summary>
        public void SetUndoList()
        {
            // don't copy if no cells are there yet...
            int colCount = this.columnHeaderCells.Count;
            int rowCount = this.rowHeaderCells.Count;

            if ((colCount <= 0) || (rowCount <= 0) || (colCount != this.gridColumns.Count))
            {
                for (int x = 0; x < numberOfUndoLevels; x++)
                {
                    columnUndoList[x].Clear();
                    rowUndoList[x].Clear();
                    gridColumnsUndoList[x].Clear();

                    undoPtr = 0;
                }
                return;
            }

            // save grid state for undo/redo here
            // use stack method like notepad does - push and pop out new stuff
            // this keeps most recent stuff at front and goes back in time from there

            if (undoPtr == gridColumnsUndoList.Length)
            {
                // With undoPtr at 5, slot 1 moves to 0, 2 to 1, 3 to 2 and 4 to 3; undoPtr drops
                // to 4, slot 4 is refilled below, and undoPtr ends at 5 again.
                for (int i = 0; i < gridColumnsUndoList.Length - 1; i++)
                {
                    columnUndoList[i] = BinarySerializationDeepCopy.ExtObject.DeepCopy<List<GridCell>>(columnUndoList[i + 1]);
                    rowUndoList[i] = BinarySerializationDeepCopy.ExtObject.DeepCopy<List<GridCell>>(rowUndoList[i + 1]);
                    gridColumnsUndoList[i] = BinarySerializationDeepCopy.ExtObject.DeepCopy<List<GridCellColumn>>(gridColumnsUndoList[i + 1]);
                }
                undoPtr--;
            }

            columnUndoList[undoPtr].Clear();
            rowUndoList[undoPtr].Clear();
            gridColumnsUndoList[undoPtr].Clear();

            for (int r = 0; r < rowHeaderCells.Count; r++)
            {
                GridCell rowFill = rowHeaderCells[r].CloneUndo();
                rowUndoList[undoPtr].Add(rowFill);
            }

            for (int c = 0; c < gridColumns.Count; c++)
            {
                GridCell colFill = columnHeaderCells[c].CloneUndo();
                columnUndoList[undoPtr].Add(colFill);
                GridCellColumn gcc = BinarySerializationDeepCopy.ExtObject.DeepCopy<GridCellColumn>(gridColumns[c]);
                gridColumnsUndoList[undoPtr].Add(gcc);
            }
            // undoPtr ends one past the slot just written; the test keeps it at most
            // numberOfUndoLevels.
            if (undoPtr < gridColumnsUndoList.Length) undoPtr++;
        }

        /// <summary>
        /// Steps undoPtr back one and moves that slot's header cells and columns into the live
        /// lists, then takes rows and columns from their counts. With undoPtr at 0 nothing happens.
        /// The selection is cleared and OnGridChange raised, but nothing is repainted here; the
        /// callers repaint.
        /// </summary>
        public void GetUndoList()
        {
            undoPtr--;
            if (undoPtr < 0)
            {
                undoPtr = 0;
                // if negative, out of range - reset and return
                return;
            }

            this.columnHeaderCells.Clear();
            this.rowHeaderCells.Clear();
            this.gridColumns.Clear();

            foreach (GridCell gc in columnUndoList[undoPtr])
            {
                this.columnHeaderCells.Add(gc);
            }

            foreach (GridCell gc in rowUndoList[undoPtr])
            {
                this.rowHeaderCells.Add(gc);
            }

            foreach (GridCellColumn gcc in gridColumnsUndoList[undoPtr])
            {
                this.gridColumns.Add(gcc);
            }

            // rows and columns are reset from the restored lists, so undoing a structural change
            // also restores the grid size.
            this.columns = columnHeaderCells.Count;
            this.rows = rowHeaderCells.Count;

            this.DeselectEntireGrid();

            if (OnGridChange != null)
            {
                EventArgs e = new EventArgs();
                GridChange(e);
            }
        }
        #endregion

        #endregion

        #region Selection Routines
        /// <summary>
        /// Counts selected column headers; used as the count for the structural column menu items.
        /// </summary>
        private int GetSelectedColumnCount()
        {
            int count = 0;
            for (int i = 0; i < columnHeaderCells.Count; i++)
            {
                if (columnHeaderCells[i].Selected)
                    count++;
            }
            return count;
        }

        /// <summary>
        /// Index of the first selected column header, or -1 when none is selected, which the column
        /// methods treat as out of range.
        /// </summary>
        private int GetFirstSelectedColumn()
        {
            for (int i = 0; i < columnHeaderCells.Count; i++)
            {
                if (columnHeaderCells[i].Selected)
                    return i;
            }
            return -1;
        }


        /// <summary>
        /// Marks the header and every data cell in the column at cell.Column, then repaints; row
        /// headers are left unselected.
        /// </summary>
        private void SelectEntireColumn(GridCell cell)
        {
            cell.Selected = true;
            GridCellColumn gcc = gridColumns[cell.Column];

            for (int i = 0; i < gcc.NumericCellList.Count; i++)
            {
                gcc.NumericCellList[i].Selected = true;
            }

            this.InvalidateAllPanels();
        }

        /// <summary>
        /// Clears the header and every data cell of its column, then repaints.
        /// </summary>
        private void DeselectEntireColumn(GridCell cell)
        {
            cell.Selected = false;
            GridCellColumn gcc = gridColumns[cell.Column];
            for (int i = 0; i < gcc.NumericCellList.Count; i++)
            {
                gcc.NumericCellList[i].Selected = false;
            }
            this.InvalidateAllPanels();
        }

        /// <summary>
        /// Counts selected row headers; used as the count for the structural row menu items.
        /// </summary>
        private int GetSelectedRowCount()
        {
            int count = 0;
            for (int i = 0; i < rowHeaderCells.Count; i++)
            {
                if (rowHeaderCells[i].Selected)
                    count++;
            }
            return count;
        }

        /// <summary>
        /// Index of the first selected row header, or -1 when none is selected.
        /// </summary>
        private int GetFirstSelectedRow()
        {
            for (int i = 0; i < rowHeaderCells.Count; i++)
            {
                if (rowHeaderCells[i].Selected)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Marks the header and the cell at cell.Row in every column, then repaints.
        /// </summary>
        private void SelectEntireRow(GridCell cell)
        {
            cell.Selected = true;
            int row = cell.Row;
            foreach (GridCellColumn gcc in gridColumns)
            {
                gcc.NumericCellList[row].Selected = true;
            }
            this.InvalidateAllPanels();

        }

        /// <summary>
        /// Clears the header and the cell at cell.Row in every column, then repaints.
        /// </summary>
        private void DeselectEntireRow(GridCell cell)
        {
            cell.Selected = false;
            int row = cell.Row;
            foreach (GridCellColumn gcc in gridColumns)
            {
                gcc.NumericCellList[row].Selected = false;
            }
            this.InvalidateAllPanels();
        }

        /// <summary>
        /// Marks every header and data cell, without a repaint of its own; the corner click handler
        /// repaints after calling it.
        /// </summary>
        private void SelectEntireGrid()
        {
            foreach (GridCell gc in columnHeaderCells)
            {
                gc.Selected = true;
            }

            foreach (GridCell gc in rowHeaderCells)
            {
                gc.Selected = true;
            }

            foreach (GridCellColumn gcc in gridColumns)
            {
                foreach (GridCell gc in gcc.NumericCellList)
                {
                    gc.Selected = true;
                }
            }
        }

        /// <summary>
        /// Clears Selected and Editing everywhere, then StopEditingCell commits any pending edit
        /// text through UpdateCellValue. Mouse clicks, arrow moves, undo and the row and column
        /// methods all start here, so moving away commits an edit; only Escape discards it.
        /// </summary>
        private void DeselectEntireGrid()
        {
            foreach (GridCell gc in columnHeaderCells)
            {
                gc.Selected = false;
                gc.Editing = false;
            }

            foreach (GridCell gc in rowHeaderCells)
            {
                gc.Selected = false;
                gc.Editing = false;
            }

            foreach (GridCellColumn gcc in gridColumns)
            {
                foreach (GridCell gc in gcc.NumericCellList)
                {
                    gc.Selected = false;
                    gc.Editing = false;
                }
            }

            StopEditingCell();
        }

        /// <summary>
        /// Clears the selection, committing any edit, and selects the inclusive rectangle between
        /// the two corners, ordering each pair first: start (3,5) and end (1,2) select columns 1 to
        /// 3 and rows 2 to 5. X is the column and Y the row. Headers stay unselected and nothing is
        /// repainted here.
        /// </summary>
        private void SelectCells(int startX, int startY, int endX, int endY)
        {
            int xStart, xEnd;
            int yStart, yEnd;

            // always deselect grid first before selecting specific cells
            DeselectEntireGrid();

            // whith x cells go left to right
            if (startX == endX)
            {
                xStart = startX;
                xEnd = endX;
            }
            else if (startX < endX)
            {
                xStart = startX;
                xEnd = endX;
            }
            else						// ( startX > endX )
            {
                xStart = endX;
                xEnd = startX;
            }

            // with y cells go top to bottom
            if (startY == endY)
            {
                yStart = startY;
                yEnd = endY;
            }
            else if (startY < endY)
            {
                yStart = startY;
                yEnd = endY;
            }
            else	// startY > endY
            {
                yStart = endY;
                yEnd = startY;
            }

            for (int i = xStart; i <= xEnd; i++)
            {
                for (int j = yStart; j <= yEnd; j++)
                {
                    gridColumns[i].NumericCellList[j].Selected = true;
                }
            }
        }

        /// <summary>
        /// The first entry of the sorted selection, which is the leftmost cell of the topmost
        /// selected row, or null; every read rebuilds the list.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public GridCell SelectedCell
        {
            get
            {
                this.BuildSelectionList();
                if (selectedCellList.Count > 0)
                    selectedCell = selectedCellList[0];
                else
                    selectedCell = null;
                return selectedCell;
            }

        }
        /// <summary>
        /// Each read runs BuildSelectionList, which refills the previously returned list in column
        /// order and then replaces the field with a new sorted list, so a returned list should not
        /// be kept across reads.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public List<GridCell> SelectedCells
        {
            get
            {
                this.BuildSelectionList();
                return this.selectedCellList;
            }
        }

        /// <summary>
        /// Collects selected data cells column by column, then sorts by Row. OrderBy is stable, so
        /// the column order survives within each row: cells at (column 1, row 0), (0, 1) and (0, 0)
        /// come out as (0, 0), (1, 0), (0, 1).
        /// </summary>
        private void BuildSelectionList()
        {
            selectedCellList.Clear();

            for (int i = 0; i < gridColumns.Count; i++)
            {
                GridCellColumn gcc = gridColumns[i];
                for (int j = 0; j < gcc.NumericCellList.Count; j++)
                {
                    if (gcc.NumericCellList[j].Selected)
                    {
                        selectedCellList.Add(gcc.NumericCellList[j]);
                    }
                }
            }

            List<GridCell> newList = selectedCellList.OrderBy(b => b.Column).OrderBy(c => c.Row).ToList();
            selectedCellList = newList;
        }

        /// <summary>
        /// Width of the selection's bounding box, not the number of selected columns: cells in
        /// columns 0 and 3 give 4. Returns 0 with nothing selected.
        /// </summary>
        public int SelectedColumns()
        {
            this.BuildSelectionList();
            if (this.selectedCellList.Count == 0)
                return 0;

            int minCol = Int32.MaxValue;
            int maxCol = 0;

            foreach (GridCell gc in this.selectedCellList)
            {
                if (gc.Column < minCol)
                    minCol = gc.Column;
                if (gc.Column > maxCol)
                    maxCol = gc.Column;
            }
            return (maxCol - minCol + 1);
        }

        /// <summary>
        /// Height of the selection's bounding box: cells in rows 2 and 5 give 4. Returns 0 with
        /// nothing selected.
        /// </summary>
        public int SelectedRows()
        {
            this.BuildSelectionList();
            if (this.selectedCellList.Count == 0)
                return 0;

            int minRow = Int32.MaxValue;
            int maxRow = 0;

            foreach (GridCell gc in this.selectedCellList)
            {
                if (gc.Row < minRow)
                    minRow = gc.Row;
                if (gc.Row > maxRow)
                    maxRow = gc.Row;
            }
            return (maxRow - minRow + 1);
        }

        /// <summary>
        /// First selected row header in list order, or null.
        /// </summary>
        private GridCell GetFirstSelectedRowHeaderCell()
        {
            foreach (GridCell gc in rowHeaderCells)
            {
                if (gc.Selected)
                    return gc;
            }
            return null;

        }

        /// <summary>
        /// First selected column header in list order, or null.
        /// </summary>
        private GridCell GetFirstSelectedColumnHeaderCell()
        {
            foreach (GridCell gc in columnHeaderCells)
            {
                if (gc.Selected)
                    return gc;
            }
            return null;
        }

        /// <summary>
        /// Moves a one-cell selection up one row from SelectedCell, the top-left cell of the
        /// selection. If Shift+arrows moved the key cursor away from the anchor, the selection
        /// collapses to the key cursor cell instead of stepping. The new cell becomes both anchor
        /// and key cursor. Returns false, changing nothing, at the top row or with nothing
        /// selected.
        /// </summary>
        private bool MoveSelectedCellUp()
        {
            if (this.SelectedCell != null)
            {
                // gcSel is only read for Row and Column before it is replaced by a cell taken from
                // gridColumns.
                GridCell gcSel = new GridCell(SelectedCell);
                if (gcSel.Row > 0)
                {
                    // Clearing the selection also commits any pending edit, which is how arrow
                    // keys end an edit.
                    DeselectEntireGrid();

                    if (!cellSelectStart.Equals(cellKeySelect) && cellKeySelect.X >= 0)
                    {
                        gcSel = gridColumns[cellKeySelect.X].NumericCellList[cellKeySelect.Y];
                    }
                    else
                    {
                        int rowPtr = gcSel.Row - 1;
                        gcSel = gridColumns[gcSel.Column].NumericCellList[rowPtr];
                    }

                    gcSel.Selected = true;
                    selectedCellList.Clear();
                    selectedCellList.Add(gcSel);
                    cellSelectStart.X = gcSel.Column;
                    cellSelectStart.Y = gcSel.Row;
                    cellKeySelect.X = gcSel.Column;
                    cellKeySelect.Y = gcSel.Row;

                    Point loc;

                    // Scrolls one cell height up when the new cell's top is above the visible
                    // part. Scrolled 52 down, a cell at Y 26 is hidden, so the scroll moves to 26.
                    // AutoScrollPosition is set with positive offsets although it reads back
                    // negative, hence the sign flips.
                    if (gcSel.MouseHitArea.Y < this.gridPanel.ClientRectangle.Y + -this.gridPanel.AutoScrollPosition.Y)
                    {
                        Point scroll = this.gridPanel.AutoScrollPosition;
                        loc = new Point(-scroll.X, -this.gridPanel.AutoScrollPosition.Y - cellSize.Height);
                        this.gridPanel.AutoScrollPosition = loc;
                     }

                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// The downward mirror of MoveSelectedCellUp, bounded by the row count of the selected
        /// cell's column.
        /// </summary>
        private bool MoveSelectedCellDown()
        {
            if (this.SelectedCell != null)
            {
                GridCell gcSel = new GridCell(SelectedCell);
                if (gcSel.Row < gridColumns[gcSel.Column].NumericCellList.Count - 1)
                {
                    DeselectEntireGrid();

                    if (!cellSelectStart.Equals(cellKeySelect) && cellKeySelect.X >= 0)
                    {
                        gcSel = gridColumns[cellKeySelect.X].NumericCellList[cellKeySelect.Y];
                    }
                    else
                    {
                        int rowPtr = gcSel.Row + 1;
                        gcSel = gridColumns[gcSel.Column].NumericCellList[rowPtr];
                    }

                    gcSel.Selected = true;
                    selectedCellList.Clear();
                    selectedCellList.Add(gcSel);
                    cellSelectStart.X = gcSel.Column;
                    cellSelectStart.Y = gcSel.Row;
                    cellKeySelect.X = gcSel.Column;
                    cellKeySelect.Y = gcSel.Row;

                    Point loc;
                    // Scrolls one cell height down when the new cell's bottom edge passes the
                    // panel's height plus the scroll offset; unscrolled in a 200-high panel, a
                    // cell spanning 182 to 208 triggers a scroll to 26.
                    if (gcSel.MouseHitArea.Y + gcSel.MouseHitArea.Height > this.gridPanel.Height + -this.gridPanel.AutoScrollPosition.Y)
                    {
                        Point scroll = this.gridPanel.AutoScrollPosition;
                        loc = new Point(-scroll.X, -this.gridPanel.AutoScrollPosition.Y + cellSize.Height);
                        this.gridPanel.AutoScrollPosition = loc;
                    }

                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Moves one column right, or collapses to the key cursor like the up move; scrolls by
        /// cellSize.Width when the new cell's right edge passes the visible width.
        /// </summary>
        private bool MoveSelectedCellRight()
        {
            if (this.SelectedCell != null)
            {
                GridCell gcSel = new GridCell(SelectedCell);
                if (gcSel.Column < gridColumns.Count - 1)
                {
                    DeselectEntireGrid();

                    int colPtr = gcSel.Column + 1;

                    // In the collapse case colPtr becomes the key cursor's column, and the row
                    // read next comes from the key cell, so the lookup below returns that same
                    // cell.
                    if (!cellSelectStart.Equals(cellKeySelect) && cellKeySelect.X >= 0)
                    {
                        gcSel = gridColumns[cellKeySelect.X].NumericCellList[cellKeySelect.Y];
                        colPtr = cellKeySelect.X;
                    }

                    GridCellColumn gcc = gridColumns[colPtr];
                    gcSel = gcc.NumericCellList[gcSel.Row];

                    gcSel.Selected = true;
                    selectedCellList.Clear();
                    selectedCellList.Add(gcSel);
                    cellSelectStart.X = gcSel.Column;
                    cellSelectStart.Y = gcSel.Row;
                    cellKeySelect.X = gcSel.Column;
                    cellKeySelect.Y = gcSel.Row;

                    Point loc;
                    if (gcSel.MouseHitArea.X + gcSel.MouseHitArea.Width > this.gridPanel.Width + -this.gridPanel.AutoScrollPosition.X)
                    {
                        int horzValue = cellSize.Width;
                        Point scroll = this.gridPanel.AutoScrollPosition;
                        loc = new Point(-scroll.X + horzValue, -this.gridPanel.AutoScrollPosition.Y);
                        this.gridPanel.AutoScrollPosition = loc;
                    }

                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// The leftward mirror of MoveSelectedCellRight; scrolls left by cellSize.Width when the
        /// new cell starts left of the visible area.
        /// </summary>
        private bool MoveSelectedCellLeft()
        {
            if (this.SelectedCell != null)
            {
                GridCell gcSel = new GridCell(SelectedCell);
                int minCellNumber = 0;
                if (gcSel.Column > minCellNumber)
                {
                    DeselectEntireGrid();

                    int colPtr = gcSel.Column - 1;

                    if (!cellSelectStart.Equals(cellKeySelect) && cellKeySelect.X >= 0)
                    {
                        gcSel = gridColumns[cellKeySelect.X].NumericCellList[cellKeySelect.Y];
                        colPtr = cellKeySelect.X;
                    }

                    GridCellColumn gcc = gridColumns[colPtr];
                    gcSel = gcc.NumericCellList[gcSel.Row];

                    gcSel.Selected = true;
                    selectedCellList.Clear();
                    selectedCellList.Add(gcSel);
                    cellSelectStart.X = gcSel.Column;
                    cellSelectStart.Y = gcSel.Row;
                    cellKeySelect.X = gcSel.Column;
                    cellKeySelect.Y = gcSel.Row;

                    Point loc;

                    if (gcSel.MouseHitArea.X < this.gridPanel.ClientRectangle.X + -this.gridPanel.AutoScrollPosition.X)
                    {
                        int horzValue = cellSize.Width;
                        Point scroll = this.gridPanel.AutoScrollPosition;
                        loc = new Point(-scroll.X - horzValue, -this.gridPanel.AutoScrollPosition.Y);
                        this.gridPanel.AutoScrollPosition = loc;
                        
                    }

                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Shift+Up: moves only the key cursor and reselects the rectangle from the anchor to it,
        /// so the anchor stays put. With anchor and cursor at (1,3), two presses select column 1,
        /// rows 1 to 3. Refuses when there is no key cursor, as after Escape.
        /// </summary>
        private bool MoveSelectionCellUp()
        {
            if (this.SelectedCell != null)
            {
                // don't allow move if key press hasn't been moved first
                if (cellKeySelect.Y < 0)
                    return false;

                GridCell gcSel = new GridCell(SelectedCell);
                if (cellKeySelect.Y > 0)
                {
                    DeselectEntireGrid();

                    cellKeySelect.Y -= 1;
                    gcSel = gridColumns[cellKeySelect.X].NumericCellList[cellKeySelect.Y];
                    gcSel.Selected = true;

                    // SelectCells clears and rebuilds the whole rectangle, so the Selected flag
                    // set just before is redone here.
                    this.SelectCells(cellSelectStart.X, cellSelectStart.Y, gcSel.Column, gcSel.Row);

                    Point loc;

                    if (gcSel.MouseHitArea.Y < this.gridPanel.ClientRectangle.Y + -this.gridPanel.AutoScrollPosition.Y)
                    {
                        Point scroll = this.gridPanel.AutoScrollPosition;
                        loc = new Point(-scroll.X, -this.gridPanel.AutoScrollPosition.Y - cellSize.Height);
                        this.gridPanel.AutoScrollPosition = loc;
                    }

                    return true;
                }
                return false;
            }
            return false;

        }

        /// <summary>
        /// Shift+Down: same as Shift+Up in the other direction, bounded by the row count of the
        /// selected cell's column.
        /// </summary>
        private bool MoveSelectionCellDown()
        {
            if (this.SelectedCell != null)
            {
                // don't allow move if key press hasn't been moved first
                if (cellKeySelect.Y < 0)
                    return false;

                GridCell gcSel = new GridCell(SelectedCell);
                if (cellKeySelect.Y < gridColumns[gcSel.Column].NumericCellList.Count - 1)
                {
                    this.DeselectEntireGrid();

                    cellKeySelect.Y += 1;
                    gcSel = gridColumns[cellKeySelect.X].NumericCellList[cellKeySelect.Y];
                    gcSel.Selected = true;

                    this.SelectCells(cellSelectStart.X, cellSelectStart.Y, gcSel.Column, gcSel.Row);

                    Point loc;

                    if (gcSel.MouseHitArea.Y + gcSel.MouseHitArea.Height > this.gridPanel.Height + -this.gridPanel.AutoScrollPosition.Y)
                    {
                        Point scroll = this.gridPanel.AutoScrollPosition;
                        loc = new Point(-scroll.X, -this.gridPanel.AutoScrollPosition.Y + cellSize.Height);
                        this.gridPanel.AutoScrollPosition = loc;
                    }

                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Shift+Right: moves the key cursor one column right and reselects the rectangle from the
        /// anchor.
        /// </summary>
        private bool MoveSelectionCellRight()
        {
            if (this.SelectedCell != null)
            {
                // don't allow move if key press hasn't been moved first
                if (cellKeySelect.X < 0)
                    return false;

                GridCell gcSel = new GridCell(SelectedCell);
                if (cellKeySelect.X < gridColumns.Count - 1)
                {
                    this.DeselectEntireGrid();

                    cellKeySelect.X += 1;
                    gcSel = gridColumns[cellKeySelect.X].NumericCellList[cellKeySelect.Y];
                    gcSel.Selected = true;

                    this.SelectCells(cellSelectStart.X, cellSelectStart.Y, gcSel.Column, gcSel.Row);

                    Point loc;

                    if (gcSel.MouseHitArea.X + gcSel.MouseHitArea.Width > this.gridPanel.Width + -this.gridPanel.AutoScrollPosition.X)
                    {
                        GridCellColumn gcc = gridColumns[cellKeySelect.X];
                        int horzValue = cellSize.Width;
                        Point scroll = this.gridPanel.AutoScrollPosition;
                        loc = new Point(-scroll.X + horzValue, -this.gridPanel.AutoScrollPosition.Y);
                        this.gridPanel.AutoScrollPosition = loc;
                    }

                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Shift+Left: moves the key cursor one column left and reselects the rectangle from the
        /// anchor.
        /// </summary>
        private bool MoveSelectionCellLeft()
        {
            if (this.SelectedCell != null)
            {
                // don't allow move if key press hasn't been moved first
                if (cellKeySelect.X < 0)
                    return false;

                GridCell gcSel = new GridCell(SelectedCell);
                int minCellNumber = 0;
                if (cellKeySelect.X > minCellNumber)
                {
                    this.DeselectEntireGrid();

                    int oldCol = gcSel.Column;
                    cellKeySelect.X -= 1;
                    gcSel = gridColumns[cellKeySelect.X].NumericCellList[cellKeySelect.Y];
                    gcSel.Selected = true;

                    this.SelectCells(cellSelectStart.X, cellSelectStart.Y, gcSel.Column, gcSel.Row);

                    Point loc;

                    if (gcSel.MouseHitArea.X < this.gridPanel.ClientRectangle.X + -this.gridPanel.AutoScrollPosition.X)
                    {
                        GridCellColumn gcc = gridColumns[cellKeySelect.X];
                        int horzValue = cellSize.Width;
                        Point scroll = this.gridPanel.AutoScrollPosition;
                        loc = new Point(-scroll.X - horzValue, -this.gridPanel.AutoScrollPosition.Y);
                        this.gridPanel.AutoScrollPosition = loc;
                    }

                    return true;
                }
                return false;
            }
            return false;
        }

        #endregion

        #region Edit / Selection Cell Routines

        /// <summary>
        /// Puts the cell into edit mode with empty text and the cursor after the end, so typing
        /// replaces the shown value instead of adding to it. A snapshot is saved first, so Ctrl+Z
        /// after committing goes back to the value before the edit.
        /// </summary>
        private void StartEditingCell(GridCell cell)
        {
            cell.Editing = true;
            cell.Selected = true;
            editingCell = cell;
            editingCell.StringEditing = "";
            editingCell.CharPtr = -1;

            SetUndoList();
            InvalidateAllPanels();
        }

        private void StopEditingCell()
        {
            if (editingCell != null)
            {
                decimal parsedValue;
                // Empty or unparseable text leaves the value unchanged. A parsed value goes
                // through UpdateCellValue and may raise OnGridChange; clamping to the limits waits
                // for the next paint. The editor takes '.' as its only decimal mark, so the text
                // is read in the invariant culture.
                bool validValue = decimal.TryParse(editingCell.StringEditing, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out parsedValue);
                if (validValue)
                {
                    UpdateCellValue(editingCell, parsedValue);
                }
                editingCell.Editing = false;
                editingCell = null;
            }
        }

        /// <summary>
        /// Applies one typed character to the edit text. A second '.' or '-' is ignored. With
        /// CharPtr −1 the character is appended, otherwise it overwrites the character CharPtr
        /// counts back from the end. A '-' is then moved to the front, so "12" followed by '-'
        /// gives "-12". With no cell in edit mode, the first selected cell starts editing and gets
        /// the character, so typing on a selected cell opens an edit.
        /// </summary>
        private void AddKeyToString(char c)
        {

            if (editingCell != null)
            {
                // don't add more than one decimal point to a line of text
                if ((c == '.') && (editingCell.StringEditing.IndexOf('.') > -1))
                    return;

                // don't add more than one negative before the number
                if ((c == '-') && (editingCell.StringEditing.IndexOf('-') > -1))
                    return;

                if (editingCell.CharPtr == -1)
                {
                    editingCell.StringEditing += c;
                }
                else if ((editingCell.CharPtr >= 0) && (editingCell.CharPtr < editingCell.StringEditing.Length))
                {
                    // CharPtr counts from the end, so for "123" a CharPtr of 0 gives position 2
                    // and the '3' is overwritten.
                    int pos = editingCell.StringEditing.Length - 1 - editingCell.CharPtr;
                    if (pos < 0) pos = 0;
                    System.Text.StringBuilder sb = new StringBuilder(editingCell.StringEditing);
                    sb[pos] = c;
                    editingCell.StringEditing = sb.ToString();
                }

                // if string already has a negative sign - assume the minus sign will be added as the first char
                if ((c == '-') && (editingCell.StringEditing.IndexOf('-') > -1))
                {
                    // Remove with one argument cuts from pos to the end; after an append the '-'
                    // is the last character, so only it goes before it is put in front.
                    int pos = editingCell.StringEditing.IndexOf('-');
                    if (pos == 0)
                    {
                        InvalidateAllPanels();
                        return;
                    }
                    editingCell.StringEditing = editingCell.StringEditing.Remove(pos);
                    editingCell.StringEditing = editingCell.StringEditing.Insert(0, "-");
                }
            }
            else
            {
                // this code will not normally get executed, since the edit
                // mode is selected event based and will have a cell in edit mode
                // and ready to receive below.  I didn't want to drop key presses
                // from arriving at the grid.

                GridCell gc = SelectedCell;

                // DeselectEntireGrid clears every flag, StartEditingCell then marks only this
                // cell, and the repeated call finds editingCell set and appends the character.
                if (gc != null)
                {
                    selectedCellList.Clear();
                    selectedCellList.Add(gc);
                    DeselectEntireGrid();
                    StartEditingCell(gc);
                    AddKeyToString(c);
                }

            }

            InvalidateAllPanels();
        }




        #endregion

        #region Mouse and Key Events
        /// <summary>
        /// Only digits, '.' and '-' reach the edit text; other characters pass through unhandled.
        /// Backspace, Enter and the other keys are handled in OnKeyDown.
        /// </summary>
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);

            if (Char.IsDigit(e.KeyChar))
            {
                AddKeyToString(e.KeyChar);
                e.Handled = true;
            }

            if (e.KeyChar == '.')
            {
                AddKeyToString(e.KeyChar);
                e.Handled = true;
            }

            if (e.KeyChar == '-')
            {
                AddKeyToString(e.KeyChar);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Only answers: returning true marks the key as input for this control, which stops
        /// arrows, Tab, Enter, Escape and Backspace from being used for dialog navigation. The
        /// commands run in OnKeyDown, once per key press.
        /// </summary>
        protected override bool IsInputKey(Keys keyData)
        {
            switch (keyData & Keys.KeyCode)
            {
                case Keys.Left: case Keys.Right: case Keys.Up: case Keys.Down:
                case Keys.Tab: case Keys.Escape: case Keys.Enter: case Keys.Back:
                    return true;
            }
            return base.IsInputKey(keyData);
        }

        /// <summary>
        /// Base handlers run first, then the grid commands; the bool from GridKeyDown is not used
        /// and e.Handled is not set.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            GridKeyDown(e.KeyData);
        }

        /// <summary>
        /// The key handler: the commands run here.
        /// </summary>
        private bool GridKeyDown(Keys keyData)
        {
            // Only the modifier bits are kept here, to choose between the Shift, Control and plain
            // branches.
            Keys tempKeyData = keyData & Keys.Modifiers;

            // The modifiers are compared for equality. Shift together with Control therefore matches
            // neither branch, and the key is handled as unmodified below. With Shift alone, arrows
            // grow the range from cellSelectStart to the key cursor instead of moving a single
            // cell.
            if (tempKeyData == Keys.Shift)
            {
                // If shift + some other key was pressed, we do not want to do any commands
                // So check for the base key code.
                Keys baseKeyData = keyData & Keys.KeyCode;

                // Shift with an arrow extends the range; other Shift keys run no command.
                switch (baseKeyData)
                {
                    case Keys.Left:
                        if (this.SelectedCell != null)
                        {
                            if (MoveSelectionCellLeft())
                                InvalidateAllPanels();
                        }
                        return true;

                    case Keys.Right:
                        if (this.SelectedCell != null)
                        {
                            if (MoveSelectionCellRight())
                                InvalidateAllPanels();
                        }
                        return true;

                    case Keys.Up:
                        if (this.SelectedCell != null)
                        {
                            if (MoveSelectionCellUp())
                                InvalidateAllPanels();
                        }
                        return true;

                    case Keys.Down:
                        if (this.SelectedCell != null)
                        {
                            if (MoveSelectionCellDown())
                                InvalidateAllPanels();
                        }
                        return true;

                    default:
                        return base.IsInputKey(keyData);
                }
            }
            else if (tempKeyData == Keys.Control)
            {
                // Ctrl+C, Ctrl+V and Ctrl+Z act; Ctrl with an arrow is taken and does nothing.
                Keys key = (keyData & Keys.KeyCode);

                switch (key)
                {
                    case Keys.C:
                        CopySelectedCellsToClipBoard();
                        return true;

                    case Keys.V:
                        PasteClipboardData();
                        return true;

                    case Keys.Z:
                        GetUndoList();
                        InvalidateAllPanels();
                        return true;

                    case Keys.Left:
                        return true;

                    case Keys.Right:
                        return true;

                    case Keys.Up:
                        return true;

                    case Keys.Down:
                        return true;

                    default:

                        return base.IsInputKey(keyData);
                }
            }
            else
            {
                // handle return as a STOP editing command
                Keys key = (keyData & Keys.KeyCode);
                // Plain keys: Escape cancels, arrows and Tab move, Backspace deletes, Enter
                // commits.
                switch (key)
                {
                    // While editing, drops the typed text and leaves the value as it was;
                    // otherwise clears the selection and the key cursor, which also blocks
                    // Shift+arrow selection until a new click.
                    case Keys.Escape:
                        if (editingCell != null)
                        {
                            editingCell.Editing = false;
                            editingCell = null;
                            InvalidateAllPanels();
                        }
                        else if (this.SelectedCell != null)
                        {
                            this.DeselectEntireGrid();
                            this.cellKeySelect.X = -1;
                            this.cellKeySelect.Y = -1;

                            this.InvalidateAllPanels();
                        }
                        return true;

                    // The move itself commits the edit through DeselectEntireGrid, so the
                    // StopEditingCell here finds nothing to do; at the top row the move fails and
                    // the edit stays open.
                    case Keys.Up:
                        if (editingCell != null)
                        {
                            if (MoveSelectedCellUp())
                            {
                                StopEditingCell();
                                InvalidateAllPanels();
                            }
                        }
                        else if (this.SelectedCell != null)
                        {
                            if (MoveSelectedCellUp())
                                InvalidateAllPanels();
                        }
                        return true;

                    case Keys.Down:
                        if (editingCell != null)
                        {
                            if (MoveSelectedCellDown())
                            {
                                StopEditingCell();
                                InvalidateAllPanels();
                            }
                        }
                        else if (this.SelectedCell != null)
                        {
                            if (MoveSelectedCellDown())
                                InvalidateAllPanels();
                        }
                        return true;


                    // Removes the last character whatever CharPtr is; nothing happens on empty
                    // text.
                    case Keys.Back:
                        if (editingCell != null)
                        {
                            if (editingCell.StringEditing.Length > 0)
                            {
                                editingCell.StringEditing = editingCell.StringEditing.Remove(editingCell.StringEditing.Length - 1);
                                InvalidateAllPanels();
                            }
                        }
                        return true;

                    // Commits the edit and leaves the cell selected, since StartEditingCell set
                    // Selected and nothing clears it here.
                    case Keys.Enter:
                        if (editingCell != null)
                        {
                            StopEditingCell();
                            InvalidateAllPanels();
                        }
                        return true;

                    // Tab moves right like the Right arrow and stops at the last column.
                    case Keys.Tab:
                        if (editingCell != null)
                        {
                            if (MoveSelectedCellRight())
                            {
                                StopEditingCell();
                                InvalidateAllPanels();
                            }
                        }
                        else if (this.SelectedCell != null)
                        {
                            if (MoveSelectedCellRight())
                                InvalidateAllPanels();
                        }

                        return true;

                    case Keys.Right:
                        if (editingCell != null)
                        {
                            if (MoveSelectedCellRight())
                            {
                                StopEditingCell();
                                InvalidateAllPanels();
                            }
                        }
                        else if (this.SelectedCell != null)
                        {
                            if (MoveSelectedCellRight())
                                InvalidateAllPanels();
                        }
                        return true;

                    case Keys.Left:
                        if (editingCell != null)
                        {
                            if (MoveSelectedCellLeft())
                            {
                                StopEditingCell();
                                InvalidateAllPanels();
                            }
                        }
                        else if (this.SelectedCell != null)
                        {
                            if (MoveSelectedCellLeft())
                                InvalidateAllPanels();
                        }
                        return true;

                    default:
                        break;
                }
                // The value is returned to GridKeyDown's caller only, which does not use it.
                return base.IsInputKey(keyData);
            }
        }



        #region Method Handling Column and Row Header Mouse Events

        /// <summary>
        /// A left click on the corner selects the whole grid; any click ends a drag in progress.
        /// Unlike the other panels it does not take focus.
        /// </summary>
        private void panelGridHeader_GridSubPanelOnMouseDown(object sender, MouseEventArgs e)
        {
            mouseSelectionHit = false;
            mouseColumnSelect = false;
            mouseRowSelect = false;

            if ((e.Button == MouseButtons.Left))
            {
                SelectEntireGrid();
                InvalidateAllPanels();
            }
        }

        /// <summary>
        /// Hover state for the corner is a single flag; the corner repaints on enter and leave.
        /// </summary>
        private void panelGridHeader_GridSubPanelOnMouseLeave(object sender, EventArgs e)
        {
            this.gridHeaderMouseOver = false;
            panelGridHeader.Invalidate();
        }

        private void panelGridHeader_GridSubPanelOnMouseEnter(object sender, EventArgs e)
        {
            this.gridHeaderMouseOver = true;
            panelGridHeader.Invalidate();
        }

        /// <summary>
        /// Takes focus and converts the pointer to content coordinates: scrolled 80 pixels, a click
        /// at X 10 becomes 90. On a left click the selection is cleared and the column under the
        /// pointer is selected whole, becoming anchor and key cursor and starting a column drag.
        /// </summary>
        private void panelGridColumnHeader_GridSubPanelOnMouseDown(object sender, MouseEventArgs e)
        {
            this.Focus();

            mouseDownColumnHeader.X = e.Location.X;
            mouseDownColumnHeader.Y = e.Location.Y;
            mouseDownScrollColumnHeader.X = e.Location.X;
            mouseDownScrollColumnHeader.Y = e.Location.Y;

            // need to adjust selection when scrolled to area
            mouseDownScrollColumnHeader.X = mouseDownScrollColumnHeader.X + -gridPanel.AutoScrollPosition.X;

            if ((e.Button == MouseButtons.Left))
            {
                // Clearing the selection first also commits any edit in progress.
                DeselectEntireGrid();

                for (int i = 0; i < this.columnHeaderCells.Count; i++)
                {
                    GridCell gc = columnHeaderCells[i];

                    if (gc.MouseHitArea.Contains(mouseDownScrollColumnHeader))
                    {
                        mouseColumnSelect = true;
                        cellSelectStart.X = i;
                        cellSelectStart.Y = 0;
                        cellKeySelect.X = i;
                        cellKeySelect.Y = 0;
                        SelectEntireColumn(gc);
                    }
                }
            }
        }

        /// <summary>
        /// Ends whichever drag was active.
        /// </summary>
        private void panelGridColumnHeader_GridSubPanelOnMouseUp(object sender, MouseEventArgs e)
        {
            mouseSelectionHit = false;
            mouseColumnSelect = false;
            mouseRowSelect = false;
        }

        /// <summary>
        /// During a column drag, finds the header under the pointer and selects every column from
        /// the anchor to it, deselecting the rest; past either side of gridPanel it steps the
        /// scroll, paced by the timer. Without a drag it sets the hover flag on the header under
        /// the pointer.
        /// </summary>
        private void panelGridColumnHeader_GridSubPanelOnMouseMove(object sender, MouseEventArgs e)
        {
            mouseDownScrollColumnHeader.X = e.Location.X;
            mouseDownScrollColumnHeader.Y = e.Location.Y;

            // need to adjust selection when scrolled to area
            mouseDownScrollColumnHeader.X = mouseDownScrollColumnHeader.X + -gridPanel.AutoScrollPosition.X;

            if (mouseColumnSelect)
            {
                for (int i = 0; i < this.columnHeaderCells.Count; i++)
                {
                    GridCell gc = columnHeaderCells[i];

                    // Only the X range is tested, so dragging above or below the header strip
                    // still tracks columns.
                    if ((gc.MouseHitArea.X <= mouseDownScrollColumnHeader.X) && (gc.MouseHitArea.X + gc.MouseHitArea.Width >= mouseDownScrollColumnHeader.X))
                    {
                        // With the anchor at column 2 and the pointer over column 0, columns 0 to
                        // 2 end up selected and all others cleared.
                        if (i == this.cellSelectStart.X)
                        {
                            // selected column is the same as when the selection began, deselect the rest
                            for (int j = 0; j < columnHeaderCells.Count; j++)
                            {
                                GridCell gcTemp = columnHeaderCells[j];
                                if (j != i)
                                    DeselectEntireColumn(gcTemp);
                            }
                        }
                        else if (i < cellSelectStart.X)
                        {
                            for (int j = 0; j < columnHeaderCells.Count; j++)
                            {
                                GridCell gcTemp = columnHeaderCells[j];
                                if ((j >= i) && (j <= cellSelectStart.X))
                                    SelectEntireColumn(gcTemp);
                                else
                                    DeselectEntireColumn(gcTemp);
                            }
                        }
                        else if (i > cellSelectStart.X)
                        {
                            for (int j = 0; j < columnHeaderCells.Count; j++)
                            {
                                GridCell gcTemp = columnHeaderCells[j];
                                if ((j >= cellSelectStart.X) && (j <= i))
                                    SelectEntireColumn(gcTemp);
                                else
                                    DeselectEntireColumn(gcTemp);
                            }
                        }
                    }
                }
                if (e.X > gridPanel.Width)
                {
                    ScrollRight();
                }
                else if (e.X < 0)
                {
                    ScrollLeft();
                }
            }
            else
            {
                // test for a mouse over condition
                for (int i = 0; i < this.columnHeaderCells.Count; i++)
                {
                    GridCell gc = columnHeaderCells[i];

                    if (gc.MouseHitArea.Contains(mouseDownScrollColumnHeader))
                    {
                        gc.MouseOver = true;
                        panelGridColumnHeader.Invalidate();
                    }
                    else
                        gc.MouseOver = false;
                }
            }
        }

        /// <summary>
        /// Clears every column header hover flag so none stays highlighted after the pointer
        /// leaves.
        /// </summary>
        private void panelGridColumnHeader_GridSubPanelOnMouseLeave(object sender, EventArgs e)
        {
            foreach (GridCell gc in columnHeaderCells)
            {
                gc.MouseOver = false;
            }
            panelGridColumnHeader.Invalidate();
        }

        /// <summary>
        /// Clears the selection and puts the header under the pointer into edit mode unless
        /// ColumnHeaderReadOnly is set; that header becomes anchor and key cursor. The mouse down
        /// before the double click already selected the column, so it is cleared here.
        /// </summary>
        private void panelGridColumnHeader_GridSubPanelOnMouseDoubleClick(object sender, MouseEventArgs e)
        {
            this.Focus();

            mouseDownColumnHeader.X = e.Location.X;
            mouseDownColumnHeader.Y = e.Location.Y;
            mouseDownScrollColumnHeader.X = e.Location.X;
            mouseDownScrollColumnHeader.Y = e.Location.Y;

            // need to adjust selection when scrolled to area
            mouseDownScrollColumnHeader.X = mouseDownScrollColumnHeader.X + -gridPanel.AutoScrollPosition.X;

            DeselectEntireGrid();

            for (int i = 0; i < this.columnHeaderCells.Count; i++)
            {
                GridCell gc = columnHeaderCells[i];

                if (gc.MouseHitArea.Contains(mouseDownScrollColumnHeader))
                {
                    DeselectEntireColumn(gc);
                    cellSelectStart.X = i;
                    cellSelectStart.Y = 0;
                    cellKeySelect.X = i;
                    cellKeySelect.Y = 0;

                    if (!this.columnHeaderReadOnly)
                        this.StartEditingCell(gc);
                }
            }
        }

        /// <summary>
        /// The row header counterpart of the column header mouse down: focus, scroll-corrected Y,
        /// clear, then select the row under the pointer and start a row drag.
        /// </summary>
        private void panelGridRowHeader_GridSubPanelOnMouseDown(object sender, MouseEventArgs e)
        {
            this.Focus();

            mouseDownRowHeader.X = e.Location.X;
            mouseDownRowHeader.Y = e.Location.Y;
            mouseDownScrollRowHeader.X = e.Location.X;
            mouseDownScrollRowHeader.Y = e.Location.Y;

            // need to adjust selection when scrolled to area
            mouseDownScrollRowHeader.Y = mouseDownScrollRowHeader.Y + -gridPanel.AutoScrollPosition.Y;

            if ((e.Button == MouseButtons.Left))
            {
                DeselectEntireGrid();

                for (int i = 0; i < this.rowHeaderCells.Count; i++)
                {
                    GridCell gc = rowHeaderCells[i];

                    if (gc.MouseHitArea.Contains(mouseDownScrollRowHeader))
                    {
                        mouseRowSelect = true;
                        cellSelectStart.X = 0;
                        cellSelectStart.Y = i;
                        cellKeySelect.X = 0;
                        cellKeySelect.Y = i;
                        SelectEntireRow(gc);
                    }
                }
            }
        }

        /// <summary>
        /// During a row drag, selects every row from the anchor to the one under the pointer by its
        /// Y range alone, and auto-scrolls past the top or bottom of gridPanel; otherwise tracks
        /// hover.
        /// </summary>
        private void panelGridRowHeader_GridSubPanelOnMouseMove(object sender, MouseEventArgs e)
        {
            mouseDownScrollRowHeader.X = e.Location.X;
            mouseDownScrollRowHeader.Y = e.Location.Y;
            mouseDownScrollRowHeader.Y = mouseDownScrollRowHeader.Y + -gridPanel.AutoScrollPosition.Y;

            if (mouseRowSelect)
            {
                for (int i = 0; i < this.rowHeaderCells.Count; i++)
                {
                    if ((rowHeaderCells[i].MouseHitArea.Y <= mouseDownScrollRowHeader.Y) && (rowHeaderCells[i].MouseHitArea.Y + rowHeaderCells[i].MouseHitArea.Height >= mouseDownScrollRowHeader.Y))
                    {
                        if (i == this.cellSelectStart.Y)
                        {
                            // selected row is the same as when the selection began, deselect the rest
                            for (int j = 0; j < rowHeaderCells.Count; j++)
                            {
                                if (j != i)
                                    DeselectEntireRow(rowHeaderCells[j]);
                            }
                        }
                        else if (i < cellSelectStart.Y)
                        {
                            for (int j = 0; j < rowHeaderCells.Count; j++)
                            {
                                if ((j >= i) && (j <= cellSelectStart.Y))
                                    SelectEntireRow(rowHeaderCells[j]);
                                else
                                    DeselectEntireRow(rowHeaderCells[j]);
                            }
                        }
                        else if (i > cellSelectStart.Y)
                        {
                            for (int j = 0; j < rowHeaderCells.Count; j++)
                            {
                                if ((j >= cellSelectStart.Y) && (j <= i))
                                    SelectEntireRow(rowHeaderCells[j]);
                                else
                                    DeselectEntireRow(rowHeaderCells[j]);
                            }
                        }
                    }
                }
                if (e.Y > gridPanel.Height)
                {
                    ScrollDown();
                }
                else if (e.Y < 0)
                {
                    ScrollUp();
                }
            }

            else
            {
                // test for a mouse over condition
                for (int i = 0; i < this.rowHeaderCells.Count; i++)
                {
                    GridCell gc = rowHeaderCells[i];

                    if (gc.MouseHitArea.Contains(mouseDownScrollRowHeader))
                    {
                        gc.MouseOver = true;
                        panelGridRowHeader.Invalidate();
                    }
                    else
                        gc.MouseOver = false;
                }
            }
        }

        /// <summary>
        /// Ends whichever drag was active.
        /// </summary>
        private void panelGridRowHeader_GridSubPanelOnMouseUp(object sender, MouseEventArgs e)
        {
            mouseSelectionHit = false;
            mouseColumnSelect = false;
            mouseRowSelect = false;
        }

        /// <summary>
        /// Clears every row header hover flag when the pointer leaves.
        /// </summary>
        private void panelGridRowHeader_GridSubPanelOnMouseLeave(object sender, EventArgs e)
        {
            foreach (GridCell gc in rowHeaderCells)
            {
                gc.MouseOver = false;
            }
            panelGridRowHeader.Invalidate();
        }

        /// <summary>
        /// Clears the selection and edits the row header under the pointer unless RowHeaderReadOnly
        /// is set. With auto fill on, the committed value is replaced by the row number at the next
        /// paint.
        /// </summary>
        private void panelGridRowHeader_GridSubPanelOnMouseDoubleClick(object sender, MouseEventArgs e)
        {
            this.Focus();

            mouseDownRowHeader.X = e.Location.X;
            mouseDownRowHeader.Y = e.Location.Y;
            mouseDownScrollRowHeader.X = e.Location.X;
            mouseDownScrollRowHeader.Y = e.Location.Y;

            // need to adjust selection when scrolled to area
            mouseDownScrollRowHeader.Y = mouseDownScrollRowHeader.Y + -gridPanel.AutoScrollPosition.Y;

            DeselectEntireGrid();

            for (int i = 0; i < this.rowHeaderCells.Count; i++)
            {
                GridCell gc = rowHeaderCells[i];

                if (gc.MouseHitArea.Contains(mouseDownScrollRowHeader))
                {
                    DeselectEntireRow(gc);
                    cellSelectStart.X = 0;
                    cellSelectStart.Y = i;
                    cellKeySelect.X = 0;
                    cellKeySelect.Y = i;

                    if (!this.rowHeaderReadOnly)
                        this.StartEditingCell(gc);

                }
            }
        }

        #endregion

        #region Method Handling Cell Grid Mouse Events

        /// <summary>
        /// Hit-tests e.Location directly, since panelGridCells moves inside gridPanel and its
        /// coordinates already match the stored rectangles. A left click selects the one cell,
        /// makes it anchor and key cursor and starts a drag.
        /// </summary>
        private void panelGridCells_GridSubPanelOnMouseDown(object sender, MouseEventArgs e)
        {
            this.Focus();

            mouseDown.X = e.Location.X;
            mouseDown.Y = e.Location.Y;

            // cancel any key selected items
            cellKeySelect.X = -1;
            // Any button clears the key cursor, but only the left button clears the selection, so
            // a right click keeps it for the context menu.
            cellKeySelect.Y = -1;

            if ((e.Button == MouseButtons.Left))
            {
                DeselectEntireGrid();

                for (int i = 0; i < gridColumns.Count; i++)
                {
                    GridCellColumn gcc = gridColumns[i];
                    for (int j = 0; j < gcc.NumericCellList.Count; j++)
                    {
                        if (gcc.NumericCellList[j].MouseHitArea.Contains(e.Location))
                        {
                            gcc.NumericCellList[j].Selected = true;
                            mouseSelectionHit = true;
                            cellSelectStart.X = i;
                            cellSelectStart.Y = j;
                            cellKeySelect.X = i;
                            cellKeySelect.Y = j;
                            InvalidateAllPanels();
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// While dragging, selects the rectangle from the anchor to the cell under the pointer and
        /// auto-scrolls when the pointer is past an edge of the visible gridPanel: scrolled 100
        /// down, panel Y 350 is 250 inside gridPanel, which in a 200-high panel triggers
        /// ScrollDown. Otherwise it tracks hover.
        /// </summary>
        private void panelGridCells_GridSubPanelOnMouseMove(object sender, MouseEventArgs e)
        {
            mouseDownScroll.X = e.Location.X;
            mouseDownScroll.Y = e.Location.Y;
            mouseDownScroll.X = mouseDownScroll.X + gridPanel.AutoScrollPosition.X;
            mouseDownScroll.Y = mouseDownScroll.Y + gridPanel.AutoScrollPosition.Y;

            if (mouseSelectionHit)
            {
                // iterate through the columns to find the selected row and column
                for (int selColumns = 0; selColumns < gridColumns.Count; selColumns++)
                {
                    GridCellColumn gcc = gridColumns[selColumns];

                    for (int selRows = 0; selRows < gcc.NumericCellList.Count; selRows++)
                    {
                        // if clicked item is a cell, save it for later
                        Rectangle r = gcc.NumericCellList[selRows].MouseHitArea;


                        if (gcc.NumericCellList[selRows].MouseHitArea.Contains(e.Location))
                        {
                            // SelectCells clears and rebuilds the selection on every move over a
                            // cell, committing any edit.
                            SelectCells(cellSelectStart.X, cellSelectStart.Y, selColumns, selRows);
                            InvalidateAllPanels();
                            break;
                        }
                    }
                }


                // check to see if mouse exceeds amount of panel
                if (mouseDownScroll.Y > gridPanel.Height)
                {
                    // Only one of the two vertical directions can apply, and the scroll timer flag
                    // allows one step in total per tick.
                    ScrollDown();
                }
                else if (mouseDownScroll.Y < 0)
                {
                    ScrollUp();
                }
                if (mouseDownScroll.X > gridPanel.Width)
                {
                    ScrollRight();
                }
                else if (mouseDownScroll.X < 0)
                {
                    ScrollLeft();
                }
            }
            else
            {
                // test for a mouse over condition
                for (int selColumns = 0; selColumns < gridColumns.Count; selColumns++)
                {
                    GridCellColumn gcc = gridColumns[selColumns];

                    for (int selRows = 0; selRows < gcc.NumericCellList.Count; selRows++)
                    {
                        GridCell gc = gcc.NumericCellList[selRows];

                        if (gc.MouseHitArea.Contains(e.Location))
                        {
                            gc.MouseOver = true;
                            panelGridCells.Invalidate();
                        }
                        else
                            gc.MouseOver = false;
                    }
                }
            }
        }

        /// <summary>
        /// Ends the drag; the selection it made stays.
        /// </summary>
        private void panelGridCells_GridSubPanelOnMouseUp(object sender, MouseEventArgs e)
        {
            mouseSelectionHit = false;
            mouseColumnSelect = false;
            mouseRowSelect = false;
        }

        /// <summary>
        /// Clears every data cell hover flag and repaints the cells.
        /// </summary>
        private void panelGridCells_GridSubPanelOnMouseLeave(object sender, EventArgs e)
        {
            for (int i = 0; i < gridColumns.Count; i++)
            {
                GridCellColumn gcc = gridColumns[i];
                for (int j = 0; j < gcc.NumericCellList.Count; j++)
                {
                    GridCell gc = gcc.NumericCellList[j];
                    gc.MouseOver = false;
                }
            }

            panelGridCells.Invalidate();
        }

        /// <summary>
        /// Starts editing the cell under the pointer, which also saves an undo snapshot; it becomes
        /// anchor and key cursor.
        /// </summary>
        private void panelGridCells_GridSubPanelOnMouseDoubleClick(object sender, MouseEventArgs e)
        {
            this.Focus();

            mouseDown.X = e.Location.X;
            mouseDown.Y = e.Location.Y;

            // cancel any key selected items
            cellKeySelect.X = -1;
            cellKeySelect.Y = -1;

            if ((e.Button == MouseButtons.Left))
            {
                DeselectEntireGrid();

                for (int i = 0; i < gridColumns.Count; i++)
                {
                    GridCellColumn gcc = gridColumns[i];
                    for (int j = 0; j < gcc.NumericCellList.Count; j++)
                    {
                        if (gcc.NumericCellList[j].MouseHitArea.Contains(e.Location))
                        {
                            GridCell gc = gcc.NumericCellList[j];
                            cellSelectStart.X = i;
                            cellSelectStart.Y = j;
                            cellKeySelect.X = i;
                            cellKeySelect.Y = j;
                            this.StartEditingCell(gc);
                            InvalidateAllPanels();
                            return;
                        }
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Each wheel event scrolls two cell heights, 52 pixels by default, up or down whatever the
        /// size of Delta; these page scrolls do not wait for the scroll timer.
        /// </summary>
        protected override void OnMouseWheel(MouseEventArgs e)
        {


            if (e.Delta > 0)
            {
                ScrollUpPage();
            }
            else if (e.Delta < 0)
            {
                ScrollDownPage();
            }

            base.OnMouseWheel(e);
        }
        #endregion

        #region Auto Scroll Methods
        /// <summary>
        /// Runs on a thread-pool thread, so it touches nothing but the flag.
        /// </summary>
        private void scrollTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            scrollTimerFlag = true;
        }

        /// <summary>
        /// Consumes the timer flag and moves the vertical bar one SmallChange up, not below
        /// Minimum, then runs the layout and repaints so the headers follow. Without a pending tick
        /// the call does nothing.
        /// </summary>
        private void ScrollUp()
        {
            if (scrollTimerFlag)
            {
                scrollTimerFlag = false;
                if (gridPanel.VerticalScroll.Value > this.gridPanel.VerticalScroll.Minimum)
                {
                    gridPanel.VerticalScroll.Value = gridPanel.VerticalScroll.Value = Math.Max(gridPanel.VerticalScroll.Minimum, gridPanel.VerticalScroll.Value - gridPanel.VerticalScroll.SmallChange);
                    InvalidateAllPanels();
                }
            }
        }

        /// <summary>
        /// Moves two SmallChange steps up, not below Minimum, without waiting for the timer.
        /// </summary>
        private void ScrollUpPage()
        {
            if (gridPanel.VerticalScroll.Value > this.gridPanel.VerticalScroll.Minimum)
            {
                gridPanel.VerticalScroll.Value = gridPanel.VerticalScroll.Value = Math.Max(gridPanel.VerticalScroll.Minimum, gridPanel.VerticalScroll.Value - gridPanel.VerticalScroll.SmallChange * 2);
                InvalidateAllPanels();
            }
        }

        /// <summary>
        /// Consumes the timer flag and moves one SmallChange down, not past Maximum.
        /// </summary>
        private void ScrollDown()
        {
            if (scrollTimerFlag)
            {
                scrollTimerFlag = false;
                if (gridPanel.VerticalScroll.Value < this.gridPanel.VerticalScroll.Maximum)
                {
                    gridPanel.VerticalScroll.Value = gridPanel.VerticalScroll.Value = Math.Min(gridPanel.VerticalScroll.Maximum, gridPanel.VerticalScroll.Value + gridPanel.VerticalScroll.SmallChange);
                    InvalidateAllPanels();
                }
            }
        }

        /// <summary>
        /// Moves two SmallChange steps down, not past Maximum, without waiting for the timer.
        /// </summary>
        private void ScrollDownPage()
        {
            if (gridPanel.VerticalScroll.Value < this.gridPanel.VerticalScroll.Maximum)
            {
                gridPanel.VerticalScroll.Value = gridPanel.VerticalScroll.Value = Math.Min(gridPanel.VerticalScroll.Maximum, gridPanel.VerticalScroll.Value + gridPanel.VerticalScroll.SmallChange * 2);
                InvalidateAllPanels();
            }
        }

        /// <summary>
        /// Consumes the timer flag and moves the horizontal bar one SmallChange, one default cell
        /// width, to the right.
        /// </summary>
        private void ScrollRight()
        {
            if (scrollTimerFlag)
            {
                scrollTimerFlag = false;

                if (gridPanel.HorizontalScroll.Value < this.gridPanel.HorizontalScroll.Maximum)
                {
                    gridPanel.HorizontalScroll.Value = gridPanel.HorizontalScroll.Value = Math.Min(gridPanel.HorizontalScroll.Maximum, gridPanel.HorizontalScroll.Value + gridPanel.HorizontalScroll.SmallChange);
                    InvalidateAllPanels();
                }
            }
        }

        /// <summary>
        /// Consumes the timer flag and moves the horizontal bar one SmallChange to the left, not
        /// below Minimum.
        /// </summary>
        private void ScrollLeft()
        {
            if (scrollTimerFlag)
            {
                scrollTimerFlag = false;
                if (gridPanel.HorizontalScroll.Value > this.gridPanel.HorizontalScroll.Minimum)
                {
                    gridPanel.HorizontalScroll.Value = gridPanel.HorizontalScroll.Value = Math.Max(gridPanel.HorizontalScroll.Minimum, gridPanel.HorizontalScroll.Value - gridPanel.HorizontalScroll.SmallChange);
                    InvalidateAllPanels();
                }
            }
        }

        #endregion

        /// <summary>
        /// Measures with a temporary Graphics from this control and truncates to whole pixels, so a
        /// width of 40.7 becomes 40.
        /// </summary>
        private Size CalculateStringSize(string s, Font f)
        {
            SizeF szTemp = new SizeF();

            using (Graphics g = this.CreateGraphics())
            {
                szTemp = g.MeasureString(s, f);
            }

            return new Size((int)szTemp.Width, (int)szTemp.Height);
        }

        /// <summary>
        /// Every layout pass of this control recomputes the child panel bounds.
        /// </summary>
        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            this.SetPanelLocationAndSize();
        }

        /// <summary>
        /// InvalidateAllPanels also recomputes the layout, so the grid panel follows the new client
        /// size.
        /// </summary>
        protected override void OnResize(EventArgs eventargs)
        {
            base.OnResize(eventargs);
            this.InvalidateAllPanels();
        }

        #region Invalidate Grid Control
        /// <summary>
        /// Lets a host that changed data directly, for example through GridColumns, have the layout
        /// recomputed and the grid panels repainted.
        /// </summary>
        public void InvalidateControl()
        {
            this.InvalidateAllPanels();
        }

        /// <summary>
        /// Runs the full layout before invalidating, so size changes show up; the toolbar panel is
        /// not invalidated.
        /// </summary>
        private void InvalidateAllPanels()
        {
            SetPanelLocationAndSize();
            panelGridCells.Invalidate();
            panelGridColumnHeader.Invalidate();
            panelGridHeader.Invalidate();
            panelGridRowHeader.Invalidate();
        }
        #endregion

        #region Events used to update data on the host program

        /// <summary>
        /// Raised from the cell paint for each data cell on every paint while CellCheckMinMax is
        /// on.
        /// </summary>
        public event EventHandler<GridMinMaxCheckArgs> GridMinMaxCheck;
        protected virtual void OnGridMinMaxCheck(GridMinMaxCheckArgs e)
        {
            EventHandler<GridMinMaxCheckArgs> handler = GridMinMaxCheck;
            if (handler != null)
                handler(this, e);
        }

        /// <summary>
        /// Raised through GridChange after edits, toolbar changes, structural changes, paste, CSV
        /// loading, undo and clamping during paint; callers test it for null before calling.
        /// </summary>
        public event EventHandler<EventArgs> OnGridChange;
        protected virtual void GridChange(EventArgs e)
        {
            EventHandler<EventArgs> handler = OnGridChange;
            if (handler != null)
                handler(this, e);
        }

        #endregion

        /// <summary>
        /// None draws no border, Rectangle draws a plain outline, and Rounded draws the path from
        /// RoundedRect with a radius of 4.
        /// </summary>
        public enum CellBorderStyle
        {
            None = 0,
            Rectangle = 1,
            Rounded = 2,
        }
    }
    #endregion
}
