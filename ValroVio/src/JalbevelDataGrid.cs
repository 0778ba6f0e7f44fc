/*
 * A Windows Forms control that shows an editable numeric grid built from several GridSubPanel
 * children: cells, column and row headers, their titles, a header corner, a tool strip area and
 * filler space. It also saves and restores a few of its view settings as XML. The constructor
 * creates the undo buffers, creates each sub panel and routes its paint and mouse events to
 * handlers on this control, and starts two repeating timers. It then builds the tool strip,
 * editing controls, context menus and the surface chart. Saving writes a Config_Version block and
 * a Config_Data block; loading reads the version first and passes the document to the reader for
 * that version. That reader applies each value only if it parses.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Timers;
using System.Windows.Forms;
using System.Xml.Linq;

namespace ValroVio
{
    [ToolboxItem(true)]
    public partial class JalbevelDataGrid : Control
    {
        //////////////////////////////////////////////////////////////////////
        //
        // fields
        //
        #region fields

        private const int CELL_WIDTH = 80;
        /// <summary>
        /// The starting cell size is CELL_WIDTH by CELL_HEIGHT, which is 80 by 26.
        /// </summary>
        private const int CELL_HEIGHT = 26;
        private const int CELL_MIN_HEIGHT = 16;
        private const int CELL_MAX_HEIGHT = 32;
        private const int CELL_MIN_WIDTH = 40;
        private const int CELL_MAX_WIDTH = 240;
        /// <summary>
        /// Sets the length of all three undo arrays below, and the constructor loop fills one slot
        /// in each per level, so this one number changes all three together.
        /// </summary>
        private const int numberOfUndoLevels = 5;

        /// <summary>
        /// Written into Config_Version by CreateConfigDocument. LoadGridConfiguration only acts on
        /// 100, so a file saved with any other value here loads nothing until a matching case is
        /// added.
        /// </summary>
        private int version = 100;

        private NumericUpDown numericUpDownGridMath = new NumericUpDown();
        private Button buttonAdd = new Button();
        private Button buttonSubtract = new Button();
        private Button buttonEqual = new Button();
        private Label labelPercentage = new Label();
        private NumericUpDown numericUpDownPercentage = new NumericUpDown();
        private Button buttonPercentageIncrease = new Button();
        private Button buttonPercentageDecrease = new Button();
        private int controlLocationY = 40;
        private int controlOffsetX = 40;

        /// <summary>
        /// The editing defaults are 0 to 100 with one decimal place, and a step of 0.1 matches that
        /// one decimal place.
        /// </summary>
        private decimal editingMinimum;
        private decimal editingMaximum = 100m;
        private int editingDecimalPlaces = 1;
        private decimal editingIncrement = 0.1m;

        private ToolStrip toolstripGrid = new ToolStrip();
        private ToolStripButton buttonUndo = new ToolStripButton();
        private ToolStripSeparator seperator1 = new ToolStripSeparator();
        private ToolStripButton buttonCopy = new ToolStripButton();
        private ToolStripButton buttonPaste = new ToolStripButton();
        private ToolStripSeparator seperator2 = new ToolStripSeparator();
        private ToolStripButton buttonScaledBackground = new ToolStripButton();
        private ToolStripSeparator seperator3 = new ToolStripSeparator();
        private ToolStripButton buttonShowChart3d = new ToolStripButton();
        private ToolStripButton buttonResetChart3d = new ToolStripButton();
        private ToolStripButton buttonBoundingBoxChart3d = new ToolStripButton();
        private ToolStripSeparator seperator4 = new ToolStripSeparator();
        private ToolStripButton buttonInformation = new ToolStripButton();

        private ContextMenuStrip contextMenuGridHeader = new ContextMenuStrip();
        private ToolStripMenuItem menuItemGridHeaderCopy;
        private ToolStripMenuItem menuItemGridHeaderPaste;
        private ContextMenuStrip contextMenuColumnHeader = new ContextMenuStrip();
        private ToolStripMenuItem menuItemColumnHeaderCopy;
        private ToolStripMenuItem menuItemColumnHeaderPaste;
        private ToolStripMenuItem menuItemColumnHeaderDuplicate;
        private ToolStripMenuItem menuItemColumnHeaderInsert;
        private ToolStripMenuItem menuItemColumnHeaderDelete;
        private ContextMenuStrip contextMenuRowHeader = new ContextMenuStrip();
        private ToolStripMenuItem menuItemRowHeaderCopy;
        private ToolStripMenuItem menuItemRowHeaderPaste;
        private ToolStripMenuItem menuItemRowHeaderDuplicate;
        private ToolStripMenuItem menuItemRowHeaderInsert;
        private ToolStripMenuItem menuItemRowHeaderDelete;
        private ContextMenuStrip contextMenuGrid = new ContextMenuStrip();
        private ToolStripMenuItem menuItemGridCopy;
        private ToolStripMenuItem menuItemGridPaste;
        private ToolStripMenuItem menuItemGridUndo;

        private readonly Color mColor1 = Color.FromArgb(255, 0, 255, 0);
        private readonly Color mColor2 = Color.FromArgb(255, 255, 255, 0);
        private readonly Color mColor3 = Color.FromArgb(255, 255, 0, 0);

        /// <summary>
        /// Only panelGridCells is placed inside this auto-scrolling panel. The headers, titles and
        /// other sub panels are direct children of the control, so the panel's own scrolling moves
        /// only the cells.
        /// </summary>
        private Panel gridPanel;
        private GridSubPanel panelControls;
        private GridSubPanel panelExtraSpace;
        private GridSubPanel panelGridCells;
        private GridSubPanel panelGridColumnHeader;
        private GridSubPanel panelGridColumnTitle;
        private GridSubPanel panelGridHeader;
        private GridSubPanel panelGridRowHeader;
        private GridSubPanel panelGridRowTitle;

        /// <summary>
        /// Elapsed comes on the UI thread once the handle exists: the constructor makes the
        /// control its SynchronizingObject.
        /// </summary>
        private System.Timers.Timer cursorTimer = new System.Timers.Timer(350d);
        private bool cursorVisible;

        /// <summary>
        /// Created with the control and added to its Controls at the end of the constructor. Its
        /// visibility is stored separately in chart3dVisible, and the loader sets both.
        /// </summary>
        private JalbevelSurfaceChartControl.JalbevelSurfaceChart chart3d = new JalbevelSurfaceChartControl.JalbevelSurfaceChart();
        private bool chart3dVisible;

        private string gridTitle = "Grid Title";
        private bool scaledBackColor = true;

        /// <summary>
        /// The cell defaults are a range of 0 to 10 with zero decimal places, and the format "0"
        /// matches those zero places.
        /// </summary>
        private bool cellCheckMinMax = true;
        private bool setNewCellMinimumValue;
        private decimal cellMinimumValue;
        private bool setNewCellMaximumValue;
        private decimal cellMaximumValue = 10m;
        private int cellDecimalPlaces;
        private string stringCellFormat = "0";

        /// <summary>
        /// Saved and restored through the XML config. The loader writes any integer that parses
        /// straight into this size, with no range check against the CELL_MIN and CELL_MAX
        /// constants.
        /// </summary>
        private Size cellSize = new Size(CELL_WIDTH, CELL_HEIGHT);
        private Color cellEditingBackcolor = Color.LawnGreen;
        private Color cellEditingForecolor = Color.Black;
        private Color cellEditingCursorColor = Color.White;
        private Color cellBackcolor = Color.White;
        private Color cellBordercolor = Color.Black;
        private CellBorderStyle cellBorderStyle = CellBorderStyle.Rectangle;
        private Color cellTextcolor = Color.Black;
        private Font cellFont = new Font("Microsoft Sans Serif", 12f, FontStyle.Regular, GraphicsUnit.Point);
        private Color cellSelectedBackcolor = Color.DeepSkyBlue;
        private Color cellSelectedTextcolor = Color.Black;
        /// <summary>
        /// The alpha of 100 here is the same as cellMouseOverOpacity.
        /// </summary>
        private Color cellMouseOverBackcolor = Color.FromArgb(100, Color.Silver);
        private byte cellMouseOverOpacity = 100;
        /// <summary>
        /// Built in the constructor to centre text both horizontally and vertically in a cell.
        /// </summary>
        private StringFormat stringFormatCell;
        private NumericCell editingCell;

        private Color headerBackcolor = Color.Silver;
        private Color headerBordercolor = Color.Black;
        private CellBorderStyle headerBorderStyle = CellBorderStyle.Rounded;
        private Color headerTextcolor = Color.Black;
        private Font headerFont = new Font("Microsoft Sans Serif", 12f, FontStyle.Regular, GraphicsUnit.Point);
        private string headerText = "Grid";
        private Color headerCellMouseOverBackcolor = Color.FromArgb(100, Color.White);
        private byte headerCellMouseOverOpacity = 120;

        private Color columnHeaderBackcolor = Color.Silver;
        private Color columnHeaderBordercolor = Color.Black;
        private CellBorderStyle columnHeaderBorderStyle = CellBorderStyle.Rounded;
        private Color columnCellTextcolor = Color.Black;
        private Font columnHeaderFont = new Font("Arial", 12f, FontStyle.Bold | FontStyle.Italic, GraphicsUnit.Point);
        private Color columnHeaderSelectedBackcolor = Color.Gray;
        private Color columnHeaderSelectedTextcolor = Color.White;
        /// <summary>
        /// The column headers default to whole numbers in the range 0 to 20000, and the format "0"
        /// matches zero decimal places.
        /// </summary>
        private int columnHeaderDecimalPlaces;
        private string stringColumnHeaderCellFormat = "0";
        private bool columnHeaderCheckMinMax = true;
        private decimal columnHeaderMinimumValue;
        private decimal columnHeaderMaximumValue = 20000m;
        private bool columnHeaderCheckAscending = true;
        private Color columnHeaderErrorBackcolor = Color.Red;
        private Color columnHeaderErrorTextcolor = Color.White;
        /// <summary>
        /// The alpha of 120 is the same as columnHeaderCellMouseOverOpacity.
        /// </summary>
        private Color columnHeaderCellMouseOverBackcolor = Color.FromArgb(120, Color.White);
        private byte columnHeaderCellMouseOverOpacity = 120;

        private Color rowHeaderBackcolor = Color.Silver;
        private Color rowHeaderBordercolor = Color.Black;
        private CellBorderStyle rowHeaderBorderStyle = CellBorderStyle.Rounded;
        private Color rowHeaderTextcolor = Color.Black;
        private Font rowHeaderFont = new Font("Arial", 12f, FontStyle.Bold | FontStyle.Italic, GraphicsUnit.Point, 0);
        private Color rowHeaderSelectedBackcolor = Color.Gray;
        private Color rowHeaderSelectedTextcolor = Color.White;
        /// <summary>
        /// The row headers use the same defaults as the columns: no decimals, the format "0", and a
        /// range of 0 to 20000.
        /// </summary>
        private int rowHeaderDecimalPlaces;
        private string stringRowHeaderCellFormat = "0";
        private bool rowHeaderCheckMinMax = true;
        private decimal rowHeaderMinimumValue;
        private decimal rowHeaderMaximumValue = 20000m;
        private bool rowHeaderCheckAscending = true;
        private Color rowHeaderErrorBackcolor = Color.Red;
        private Color rowHeaderErrorTextcolor = Color.White;
        private Color rowHeaderCellMouseOverBackcolor = Color.FromArgb(120, Color.White);
        private byte rowHeaderCellMouseOverOpacity = 120;

        private bool rowHeaderReadOnly;
        private bool columnHeaderReadOnly;

        /// <summary>
        /// The grid starts with 10 rows, which is also the minimum, and the maximum is 30.
        /// </summary>
        private int rows = 10;
        private int minimumNumberOfRows = 10;
        private int maximumNumberOfRows = 30;
        private string rowHeaderTitle = "Row Header Title";
        private Font rowTitleFont = new Font("Arial Rounded MT Bold", 14.25f, FontStyle.Regular, GraphicsUnit.Point, 0);

        /// <summary>
        /// The columns start with the same counts as the rows: 10, with a minimum of 10 and a
        /// maximum of 30.
        /// </summary>
        private int columns = 10;
        private int minimumNumberOfColumns = 10;
        private int maximumNumberOfColumns = 30;
        private string columnHeaderTitle = "Column Header Title";
        private Font columnTitleFont = new Font("Arial Rounded MT Bold", 14.25f, FontStyle.Regular, GraphicsUnit.Point, 0);

        /// <summary>
        /// The header values are kept apart from the body. Each body column is a NumericCellColumn
        /// in gridColumns.
        /// </summary>
        private List<NumericCell> columnHeaderCells = new List<NumericCell>();
        private List<NumericCell> rowHeaderCells = new List<NumericCell>();
        private List<NumericCellColumn> gridColumns = new List<NumericCellColumn>();

        /// <summary>
        /// Shared state for clipboard data: the row and column counts and the parsed table of
        /// strings.
        /// </summary>
        private int numberOfRowsInClipboardData;
        private int numberOfColumnsInClipboardData;
        private List<List<string>> parsedData;

        /// <summary>
        /// Three parallel arrays with one slot per undo level. Each level has a column-header list,
        /// a row-header list and a body list of lists. The constructor fills every slot, so none
        /// starts null.
        /// </summary>
        private List<NumericCell>[] columnUndoList = new List<NumericCell>[numberOfUndoLevels];
        private List<NumericCell>[] rowUndoList = new List<NumericCell>[numberOfUndoLevels];
        private List<List<NumericCell>>[] gridUndoList = new List<List<NumericCell>>[numberOfUndoLevels];
        private int undoPtr;

        /// <summary>
        /// Selection state: where a drag began, the current cell and the list of selected cells,
        /// plus flags for whether a drag started on the cells, a column header or a row header.
        /// </summary>
        private Point cellSelectStart = new Point();
        private NumericCell selectedCell;
        private List<NumericCell> selectedCellList = new List<NumericCell>();
        private Point cellKeySelect = new Point();
        private bool mouseSelectionHit;
        private bool mouseColumnSelect;
        private bool mouseRowSelect;

        private Point mouseDownGridHeader = new Point();
        private bool gridHeaderMouseOver;

        /// <summary>
        /// Column and row resize drag state: the hit rectangle and the width or height at the start
        /// of the drag.
        /// </summary>
        private bool mouseColumnResizeSelect;
        private Rectangle rectColumnResize = new Rectangle();
        private int currentColumnWidth;
        private bool mouseRowResizeSelect;
        private Rectangle rectRowResize = new Rectangle();
        private int currentRowHeight;

        /// <summary>
        /// Each mouse-down point is kept next to the scroll position at that moment, one pair each
        /// for the column headers, the row headers and the cells.
        /// </summary>
        private Point mouseDownColumnHeader = new Point();
        private Point mouseDownScrollColumnHeader = new Point();
        private Point mouseDownRowHeader = new Point();
        private Point mouseDownScrollRowHeader = new Point();
        private Point mouseDown = new Point();
        private Point mouseDownScroll = new Point();

        /// <summary>
        /// Fires every 80 ms on a thread-pool thread; it only sets scrollTimerFlag.
        /// </summary>
        private System.Timers.Timer scrollTimer = new System.Timers.Timer(80d);
        private bool scrollTimerFlag;

        #endregion

        public JalbevelDataGrid()
        {
            // Selectable together with TabStop lets the control take keyboard focus.
            this.SetStyle(ControlStyles.Selectable, true);
            this.TabStop = true;

            int i;
            // Every undo slot gets empty lists before any use, so code that reads a level finds
            // lists rather than null.
            for (i = 0; i < numberOfUndoLevels; i++)
            {
                columnUndoList[i] = new List<NumericCell>();
                rowUndoList[i] = new List<NumericCell>();
                gridUndoList[i] = new List<List<NumericCell>>();
            }

            // Each sub panel is created with this control as its owner, and its paint event goes
            // to a handler on this class. The panels draw nothing themselves here.
            panelControls = new GridSubPanel(this);
            panelControls.GridSubPanelOnPaint += panelControls_GridSubPanelOnPaint;
            panelExtraSpace = new GridSubPanel(this);
            panelExtraSpace.GridSubPanelOnPaint += panelExtraSpace_GridSubPanelOnPaint;
            panelGridCells = new GridSubPanel(this);
            panelGridCells.GridSubPanelOnPaint += panelGridCells_GridSubPanelOnPaint;
            panelGridColumnHeader = new GridSubPanel(this);
            panelGridColumnHeader.GridSubPanelOnPaint += panelGridColumnHeader_GridSubPanelOnPaint;
            panelGridColumnTitle = new GridSubPanel(this);
            panelGridColumnTitle.GridSubPanelOnPaint += panelGridColumnTitle_GridSubPanelOnPaint;
            panelGridHeader = new GridSubPanel(this);
            panelGridHeader.GridSubPanelOnPaint += panelGridHeader_GridSubPanelOnPaint;
            panelGridRowHeader = new GridSubPanel(this);
            panelGridRowHeader.GridSubPanelOnPaint += panelGridRowHeader_GridSubPanelOnPaint;
            panelGridRowTitle = new GridSubPanel(this);
            panelGridRowTitle.GridSubPanelOnPaint += panelGridRowTitle_GridSubPanelOnPaint;
            // Scroll events from the cell area go to gridPanel_Scroll. The headers sit outside
            // gridPanel, so they do not move with the scrollbars on their own.
            gridPanel = new Panel();
            gridPanel.Controls.Add(panelGridCells);
            gridPanel.AutoScroll = true;
            gridPanel.Scroll += gridPanel_Scroll;
            this.Controls.Add(panelControls);
            this.Controls.Add(panelExtraSpace);
            this.Controls.Add(panelGridColumnHeader);
            this.Controls.Add(panelGridColumnTitle);
            this.Controls.Add(panelGridHeader);
            this.Controls.Add(panelGridRowHeader);
            this.Controls.Add(panelGridRowTitle);
            this.Controls.Add(gridPanel);
            // SendToBack moves a control to the back of the z-order. After both calls
            // panelExtraSpace is at the very back and gridPanel is just in front of it, with the
            // other panels above both.
            gridPanel.SendToBack();
            panelExtraSpace.SendToBack();

            // Only the header corner takes MouseEnter. The header, row, column and cell panels
            // also take MouseLeave, and the column, row and cell panels take double clicks.
            panelGridHeader.GridSubPanelOnMouseDown += panelGridHeader_GridSubPanelOnMouseDown;
            panelGridHeader.GridSubPanelOnMouseUp += panelGridHeader_GridSubPanelOnMouseUp;
            panelGridHeader.GridSubPanelOnMouseMove += panelGridHeader_GridSubPanelOnMouseMove;
            panelGridHeader.GridSubPanelOnMouseEnter += panelGridHeader_GridSubPanelOnMouseEnter;
            panelGridHeader.GridSubPanelOnMouseLeave += panelGridHeader_GridSubPanelOnMouseLeave;

            panelGridColumnHeader.GridSubPanelOnMouseDown += panelGridColumnHeader_GridSubPanelOnMouseDown;
            panelGridColumnHeader.GridSubPanelOnMouseUp += panelGridColumnHeader_GridSubPanelOnMouseUp;
            panelGridColumnHeader.GridSubPanelOnMouseMove += panelGridColumnHeader_GridSubPanelOnMouseMove;
            panelGridColumnHeader.GridSubPanelOnMouseLeave += panelGridColumnHeader_GridSubPanelOnMouseLeave;
            panelGridColumnHeader.GridSubPanelOnMouseDoubleClick += panelGridColumnHeader_GridSubPanelOnMouseDoubleClick;

            panelGridRowHeader.GridSubPanelOnMouseDown += panelGridRowHeader_GridSubPanelOnMouseDown;
            panelGridRowHeader.GridSubPanelOnMouseUp += panelGridRowHeader_GridSubPanelOnMouseUp;
            panelGridRowHeader.GridSubPanelOnMouseMove += panelGridRowHeader_GridSubPanelOnMouseMove;
            panelGridRowHeader.GridSubPanelOnMouseLeave += panelGridRowHeader_GridSubPanelOnMouseLeave;
            panelGridRowHeader.GridSubPanelOnMouseDoubleClick += panelGridRowHeader_GridSubPanelOnMouseDoubleClick;

            panelGridCells.GridSubPanelOnMouseDown += panelGridCells_GridSubPanelOnMouseDown;
            panelGridCells.GridSubPanelOnMouseUp += panelGridCells_GridSubPanelOnMouseUp;
            panelGridCells.GridSubPanelOnMouseMove += panelGridCells_GridSubPanelOnMouseMove;
            panelGridCells.GridSubPanelOnMouseLeave += panelGridCells_GridSubPanelOnMouseLeave;
            panelGridCells.GridSubPanelOnMouseDoubleClick += panelGridCells_GridSubPanelOnMouseDoubleClick;

            stringFormatCell = new StringFormat();
            stringFormatCell.Alignment = StringAlignment.Center;
            stringFormatCell.LineAlignment = StringAlignment.Center;

            // Both timers start at construction and repeat, before the control is shown. The
            // blink repaints the panels, so its Elapsed is marshalled to the UI thread.
            cursorTimer.Elapsed += cursorTimer_Elapsed;
            cursorTimer.AutoReset = true;
            cursorTimer.SynchronizingObject = this;
            cursorTimer.Enabled = true;

            scrollTimer.Elapsed += scrollTimer_Elapsed;
            scrollTimer.AutoReset = true;
            scrollTimer.Enabled = true;

            // The tool strip's buttons are set up before it is placed on panelControls.
            InitializeToolstrip();
            panelControls.Controls.Add(toolstripGrid);

            InitializeEditingControls();
            InitializeGridHeaderContextMenu();
            InitializeColumnHeaderContextMenu();
            InitializeRowHeaderContextMenu();
            InitializeGridContextMenu();
            // The chart is configured before it is added to Controls.
            InitializeChart3d();
            Controls.Add(chart3d);

            // The size is set last, after every child exists, so any resize or layout work it
            // triggers sees the full set of panels.
            Size = new Size(800, 400);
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


        //////////////////////////////////////////////////////////////////////
        //
        // panel events
        //
        #region panel events

        private void panelGridCells_GridSubPanelOnKeyPress(object sender, KeyPressEventArgs e)
        {
            // Moves focus from the sub panel back to the control, so later keys arrive at the
            // control.
            this.Focus();
        }

        #endregion

        //////////////////////////////////////////////////////////////////////
        //
        // general events
        //
        #region general events

        protected override void OnLeave(EventArgs e)
        {
            // Leaving the control clears the whole selection after base.OnLeave has raised Leave.
            base.OnLeave(e);
            DeselectEntireGrid();
        }

        #endregion

        #region save and load configurations

        /// <summary>
        /// Saves CreateConfigDocument's output to filePath plus a backslash, fileName and ".xml",
        /// so fileName is given without an extension. For example, "cfg" and "grid" give
        /// "cfg\grid.xml".
        /// </summary>
        public void SaveGridConfiguration(string filePath, string fileName)
        {
            // Any exception from building, creating the folder or writing is swallowed, so the
            // caller gets no sign that the save failed.
            try
            {
                XDocument xDoc = CreateConfigDocument();

                // A missing folder is created first, together with any missing parent folders.
                if (!Directory.Exists(filePath))
                {
                    Directory.CreateDirectory(filePath);
                }

                xDoc.Save(filePath + "\\" + fileName + ".xml");
            }
            catch { }
        }

        /// <summary>
        /// Builds a root Numeric_Grid_Configuration holding two blocks. Config_Version holds the
        /// version number, and Config_Data holds cell size, scaled background, chart visibility,
        /// bounding box and the three chart rotations. Each value is written with ToString.
        /// </summary>
        public XDocument CreateConfigDocument()
        {
            XDocument xDoc = new XDocument();
            XElement xNGElement = new XElement("Numeric_Grid_Configuration");
            XElement xNGVersionElement = new XElement("Config_Version");
            xNGVersionElement.Add(new XElement("Version", version.ToString()));
            xNGElement.Add(xNGVersionElement);
            
            XElement xNGConfigFormElement = new XElement("Config_Data");
            // Each float and bool is written with the current culture's ToString. The loader
            // parses with the current culture too, so a file round-trips under the same culture.
            xNGConfigFormElement.Add(new XElement("Cell_Width", cellSize.Width.ToString()));
            xNGConfigFormElement.Add(new XElement("Cell_Height", cellSize.Height.ToString()));
            xNGConfigFormElement.Add(new XElement("Scaled_Background", scaledBackColor.ToString()));
            xNGConfigFormElement.Add(new XElement("Chart3d_Visible", chart3dVisible.ToString()));
            xNGConfigFormElement.Add(new XElement("Chart3d_Show_Bounding_Box", chart3d.ShowBoundingBox.ToString()));
            xNGConfigFormElement.Add(new XElement("Chart3d_RotateX", chart3d.C3ViewAngle.RotateX.ToString()));
            xNGConfigFormElement.Add(new XElement("Chart3d_RotateY", chart3d.C3ViewAngle.RotateY.ToString()));
            xNGConfigFormElement.Add(new XElement("Chart3d_RotateZ", chart3d.C3ViewAngle.RotateZ.ToString()));
            xNGElement.Add(xNGConfigFormElement);

            xDoc.Add(xNGElement);
            return xDoc;
        }

        /// <summary>
        /// Reads the file, finds its version and passes the document to the loader for that
        /// version. All errors are swallowed, so a bad or partial file leaves the settings
        /// unchanged up to the point of failure.
        /// </summary>
        public void LoadGridConfiguration(string filePath, string fileName)
        {
            try
            {
                // A missing folder returns at once. A missing file in an existing folder throws
                // inside the try and is swallowed.
                if (!Directory.Exists(filePath))
                {
                    return;
                }

                XDocument xDoc = XDocument.Load(filePath + "\\" + fileName + ".xml");
                string configVersion = "";
                // If there are several Config_Version elements, the last one wins. A
                // Config_Version with no Version child throws when the query is enumerated.
                var configVersionQuery = from r in xDoc.Descendants("Config_Version")
                                         select new
                                         {
                                             Version = r.Element("Version").Value
                                         };

                foreach (var item in configVersionQuery)
                {
                    configVersion = item.Version;
                }

                // With no Config_Version at all, configVersion stays empty, int.Parse throws and
                // the catch ends the load with nothing applied.
                int versionNumber = int.Parse(configVersion);

                // Only version 100 has a reader. Any other number falls through and nothing is
                // loaded.
                switch (versionNumber)
                {
                    case 100:
                        LoadConfigDataVersion100(xDoc);
                        break;
                    default:
                        break;
                }
            }
            catch { }
        }

        /// <summary>
        /// Public and can be called directly, with no try/catch of its own. If a Config_Data lacks
        /// any of the eight child elements, the query throws NullReferenceException when
        /// enumerated. That exception reaches a direct caller, but LoadGridConfiguration swallows
        /// it.
        /// </summary>
        public void LoadConfigDataVersion100(XDocument xDoc)
        {
            string xCell_Width = "";
            string xCell_Height = "";
            string xScaled_Background = "";
            string xChart3d_Visible = "";
            string xChart3d_Show_Bounding_Box = "";
            string xChart3d_RotateX = "";
            string xChart3d_RotateY = "";
            string xChart3d_RotateZ = "";

            // Each Config_Data element is projected into the eight strings. The foreach copies
            // them out, so the last Config_Data in the document wins.
            var configDataQuery = from r in xDoc.Descendants("Config_Data")
                                  select new
                                  {
                                      Cell_Width = r.Element("Cell_Width").Value,
                                      Cell_Height = r.Element("Cell_Height").Value,
                                      Scaled_Background = r.Element("Scaled_Background").Value,
                                      Chart3d_Visible = r.Element("Chart3d_Visible").Value,
                                      Chart3d_Show_Bounding_Box = r.Element("Chart3d_Show_Bounding_Box").Value,
                                      Chart3d_RotateX = r.Element("Chart3d_RotateX").Value,
                                      Chart3d_RotateY = r.Element("Chart3d_RotateY").Value,
                                      Chart3d_RotateZ = r.Element("Chart3d_RotateZ").Value
                                  };

            foreach (var item in configDataQuery)
            {
                xCell_Width = item.Cell_Width;
                xCell_Height = item.Cell_Height;
                xScaled_Background = item.Scaled_Background;
                xChart3d_Visible = item.Chart3d_Visible;
                xChart3d_Show_Bounding_Box = item.Chart3d_Show_Bounding_Box;
                xChart3d_RotateX = item.Chart3d_RotateX;
                xChart3d_RotateY = item.Chart3d_RotateY;
                xChart3d_RotateZ = item.Chart3d_RotateZ;
            }

            // These scratch values are reused by every TryParse below.
            int intValue = 0;
            bool boolValue = false;
            float floatValue = 0;

            // Each setting is applied only when its string parses. An empty string, as left when
            // no Config_Data exists, fails to parse and keeps the current value.
            if (int.TryParse(xCell_Width, out intValue))
            {
                cellSize.Width = intValue;
            }
            if (int.TryParse(xCell_Height, out intValue))
            {
                cellSize.Height = intValue;
            }
            if (bool.TryParse(xScaled_Background, out boolValue))
            {
                scaledBackColor = boolValue;
            }
            // Sets both the stored flag and the chart's Visible, so the saved state and what is on
            // screen match.
            if (bool.TryParse(xChart3d_Visible, out boolValue))
            {
                chart3dVisible = boolValue;
                chart3d.Visible = boolValue;
            }
            if (bool.TryParse(xChart3d_Show_Bounding_Box, out boolValue))
            {
                chart3d.ShowBoundingBox = boolValue;
            }
            // The three rotations are set one by one on C3ViewAngle, and any one that fails to
            // parse keeps its old angle.
            if (float.TryParse(xChart3d_RotateX, out floatValue))
            {
                chart3d.C3ViewAngle.RotateX = floatValue;
            }
            if (float.TryParse(xChart3d_RotateY, out floatValue))
            {
                chart3d.C3ViewAngle.RotateY = floatValue;
            }
            if (float.TryParse(xChart3d_RotateZ, out floatValue))
            {
                chart3d.C3ViewAngle.RotateZ = floatValue;
            }

            // Repaints the panels so the new cell size, background mode and chart settings show.
            InvalidateAllPanels();
        }

        #endregion
    }
}
