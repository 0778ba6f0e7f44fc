/*
 * Draws time-series charts in one WinForms control: a strip of clickable title tiles on top, one
 * full chart with axes, cursor line and start/end markers below it, and the other enabled charts'
 * lines overlaid on that chart. A bottom row holds a time label, zoom buttons and a scroll bar.
 * Callers add charts with AddChart and fill their data. Every paint rebuilds a bitmap, lays out
 * rectangles, reads the visible window back from the scroll bar and draws. Mouse and key handlers
 * change the shared window, cursor and layout fields, then repaint, testing against hit rectangles
 * stored by the last paint.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;
using System.Drawing.Imaging;
using System.Xml.Serialization;
using System.Drawing.Drawing2D;

namespace DataChartControl
{
	public partial class DataChart : Control
	{
		/// <summary>
		/// None lets OnMouseMove choose the pointer shape. OnMouseDown sets one of the other two to
		/// start a drag, which lasts until OnMouseUp resets it.
		/// </summary>
		private enum MouseHitStyle { None, ChartResize, CursorMove };
		
		/// <summary>
		/// Last mouse position of a drag; MouseChartResize uses its Y to turn each move into a
		/// relative height change.
		/// </summary>
		private Point pointOldMousePosition = new Point();
		/// <summary>
		/// Charts in the order they were added; title tiles are laid out in this order, and
		/// selection cycling walks it.
		/// </summary>
		private List<ChartObject> dataChartList = new List<ChartObject>();
		/// <summary>
		/// Rebuilt by GroupCharts on every paint with enabled charts first, then selected ones, so
		/// the first entry is the one drawn with axes and titles.
		/// </summary>
		private List<ChartObject> orderedList;
		/// <summary>
		/// GetChartConfig clears, refills and returns this one list, so a list returned earlier
		/// changes on the next call.
		/// </summary>
		List<ChartConfig> dataChartConfigList = new List<ChartConfig>(); 
		private Pen penBorder = new Pen(Color.LightGray, 1);
		private SolidBrush brushChartBackground = new SolidBrush(Color.Black);
		private Pen penGridLine = new Pen(Color.DimGray, 1);
		private SolidBrush brushTickFont = new SolidBrush(Color.White);
		private SolidBrush brushTitleFont = new SolidBrush(Color.Black);
		private SolidBrush brushSelectedTitleFont = new SolidBrush(Color.White);
		private SolidBrush brushSelectedTitleBackground = new SolidBrush(Color.LightGray);
		private SolidBrush brushDataColor = new SolidBrush(Color.White);
		private Pen penCursor = new Pen(Color.White, 2);
		private Pen penStartCursor = new Pen(Color.White, 1);
		private Pen penEndCursor = new Pen(Color.White, 1);
		private Rectangle rectChartArea = new Rectangle();
		private Rectangle rectTitleArea = new Rectangle();

		private MouseHitStyle mouseHit;
		private Rectangle rectPlotArea = new Rectangle();
		private Rectangle rectChartPlot = new Rectangle();
		private Rectangle rectChartTitlePlot = new Rectangle();
		/// <summary>
		/// Box of the selected chart's title in the plot title row, stored by
		/// DrawSelectedChartTitle; a left click in it passes the selection to the next enabled
		/// chart.
		/// </summary>
		private Rectangle rectSelectedTitleHitTest = new Rectangle();
		/// <summary>
		/// Whole plot rectangle of the first drawn chart, stored by DrawChart; a left click inside
		/// it jumps the cursor there and starts a drag.
		/// </summary>
		private Rectangle rectCursorHitTest = new Rectangle();
		private Rectangle rectCurrentTime = new Rectangle();
		private Rectangle rectMinimumValue = new Rectangle();
		private Rectangle rectMaximumValue = new Rectangle();
		private Bitmap bmpChart;
		/// <summary>
		/// Pixel height of the title strip. Dragging its lower edge keeps it between
		/// titleHeightMinimum and titleHeightMaximum, while the public setter takes any value.
		/// </summary>
		private int heightTitleArea = 120;
		private int titleWidth = 260;
		private int titleHeightMinimum = 90;
		private int titleHeightMaximum = 260;
		private StringFormat titleFormat = new StringFormat();
		/// <summary>
		/// Height of the bottom row of controls; it is also taken off the chart and plot areas so
		/// charts end above that row.
		/// </summary>
		private int controlHeight = 23;
		private float minimumValue = 0;
		private float maximumValue = 0;
		/// <summary>
		/// The axis limits are the full extent that scrolling and zooming may reach. plotMinX and
		/// plotMaxX are the visible window inside them, which Point2D maps onto the plot width.
		/// </summary>
		private float axisMinX = 0;
		private float axisMaxX = 10;
		private float xTick = .01f;
		private float plotMinX;
		private float plotMaxX;
		/// <summary>
		/// Narrowest visible window ZoomIn will accept.
		/// </summary>
		private float plotRangeMin = .1f;
		/// <summary>
		/// A cleared start or end time is stored as 0 with its show flag false; GetMinMaxValue
		/// reads both being 0 as no time range.
		/// </summary>
		private float startTime = 0;
		private float endTime = 0;
		private bool showStartTime = false;
		private bool showEndTime = false;
		private int rightMargin = 20;
		private int leftMargin = 80;
		private int topMargin = 10;
		private int bottomMargin = 25;
		/// <summary>
		/// Width of the visible window. Zoom changes it, and the zoom, scroll and key moves keep
		/// plotMaxX - plotMinX equal to it.
		/// </summary>
		private float plotRange;
		private int totalChartWidth;
		private int totalChartHeight;
		/// <summary>
		/// Index into listZoom chosen by ZoomBestFit; it selects the tick spacing and the cursor
		/// step and snap sizes in use.
		/// </summary>
		private int zoomIndex;
		private bool isXGrid = true;
		private bool isYGrid = true;
		private string formatAxisX = "0.000";
		/// <summary>
		/// Row and column of the next title tile, advanced by DrawChartTitles as it places tiles in
		/// columns.
		/// </summary>
		private int titleIndexY;
		private int titleIndexX;
		private Font tickFont = new Font("Microsoft Sans Serif", 9, FontStyle.Regular);
		private Font titleFont = new Font("Microsoft Sans Serif", 12, FontStyle.Regular);
		private string stringTitle = "";
		private SizeF titleFontSize = new SizeF();
		private string stringMinValue = "";
		private SizeF minValueFontSize = new SizeF();
		private string stringMaxValue = "";
		private SizeF maxValueFontSize = new SizeF();
		private string stringTime = "";
		private SizeF timeFontSize = new SizeF();
		private Label labelCurrentTime;
		private Button buttonZoomIn;
		private Button buttonZoomOut;
		private HScrollBar hScrollBar;
		/// <summary>
		/// Zoom levels from coarsest to finest tick spacing, filled by InitializeZoom; ZoomBestFit
		/// relies on this descending order.
		/// </summary>
		private List<ZoomObject> listZoom = new List<ZoomObject>();
		/// <summary>
		/// ZoomBestFit picks a tick spacing no larger than a fifth of the visible window, so about
		/// five or more ticks show.
		/// </summary>
		private int zoomMaxTicks = 5;
		/// <summary>
		/// Cursor time on the X axis. OnPaint rounds it to three decimals each time it paints.
		/// </summary>
		private float cursorPosition=0;
		private ContextMenuStrip contextMenuStripChart;
		private ToolStripMenuItem contextMenuStripItemSetStartTime;
		private ToolStripMenuItem contextMenuStripItemSetEndTime;
		private ToolStripSeparator contextMenuStripItemSeperator;
		private ToolStripMenuItem contextMenuStripItemGoToStartTime;
		private ToolStripMenuItem contextMenuStripItemClearStartTime;
		private ToolStripMenuItem contextMenuStripItemClearEndTime;
		/// <summary>
		/// TranslateHorizontalScroll returns at once while this is true; SetHorizontalScroll holds
		/// it true while it changes the scroll bar range.
		/// </summary>
		private bool hScrollUpdateInProgress=false;
		private bool largeDataSetFlag = false;

		public DataChart()
		{
			InitializeComponent();

			// With these styles, OnPaint draws every pixel itself from one bitmap and Windows does
			// no separate background erase.
			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.SupportsTransparentBackColor, false);
			SetStyle(ControlStyles.Opaque, true);
			SetStyle(ControlStyles.OptimizedDoubleBuffer, true);

			this.MinimumSize = new Size(400, 200);

			// InitializeZoom must run before ZoomBestFit, which indexes listZoom. With the default
			// axis 0 to 10, the window is the whole axis, the cursor starts at 5 and ZoomBestFit
			// picks the tick of 2.
			InitializeZoom();
			plotMinX = axisMinX;
			plotMaxX = axisMaxX;
			plotRange = axisMaxX - axisMinX;
			CenterCursor();
			ZoomBestFit();

			// The child controls are created only after InitializeComponent, whose size change
			// already raises OnResize; ThisSizeChanged therefore checks each control for null.
			AddCommonControls();

			penGridLine.DashStyle = System.Drawing.Drawing2D.DashStyle.DashDot;

			titleFormat.Alignment = StringAlignment.Near;
		}

		/// <summary>
		/// Creates the bottom-row label, zoom buttons and scroll bar, and the right-click menu.
		/// Only sizes are set here; positions come from ThisSizeChanged on each resize. The scroll
		/// bar keeps a range of 0 until the first paint calls SetHorizontalScroll.
		/// </summary>
		private void AddCommonControls()
		{
			labelCurrentTime = new Label();
			labelCurrentTime.Text = "Current Time = ";
			labelCurrentTime.BorderStyle = BorderStyle.FixedSingle;
			labelCurrentTime.AutoSize = false;
			labelCurrentTime.Size = new Size(200, controlHeight-1);
			labelCurrentTime.TextAlign = ContentAlignment.MiddleLeft;
			this.Controls.Add(labelCurrentTime);
			labelCurrentTime.MouseEnter +=new EventHandler(labelCurrentTime_MouseEnter);

			buttonZoomIn = new Button();
			buttonZoomIn.Text = "Zoom In";
			buttonZoomIn.Size = new Size(100, controlHeight);
			buttonZoomIn.BackColor = SystemColors.Control;
			this.Controls.Add(buttonZoomIn);
			buttonZoomIn.Click += new EventHandler(buttonZoomIn_Click);
			buttonZoomIn.MouseEnter += new EventHandler(buttonZoomIn_MouseEnter);

			buttonZoomOut = new Button();
			buttonZoomOut.Text = "Zoom Out";
			buttonZoomOut.Size = new Size(100, controlHeight);
			buttonZoomOut.BackColor = SystemColors.Control;
			this.Controls.Add(buttonZoomOut);
			buttonZoomOut.Click += new EventHandler(buttonZoomOut_Click);
			buttonZoomOut.MouseEnter += new EventHandler(buttonZoomOut_MouseEnter);

			hScrollBar = new HScrollBar();
			hScrollBar.Height = controlHeight;
			hScrollBar.Value = 0;
			hScrollBar.Minimum = 0;
			hScrollBar.Maximum = 0;
			this.Controls.Add(hScrollBar);
			hScrollBar.ValueChanged += new EventHandler(hScrollBar_ValueChanged);
			hScrollBar.MouseEnter += new EventHandler(hScrollBar_MouseEnter);

			contextMenuStripChart = new ContextMenuStrip();

			contextMenuStripItemSetStartTime = new ToolStripMenuItem("Set Start Time");
			contextMenuStripItemSetEndTime = new ToolStripMenuItem("Set End Time");
			contextMenuStripItemSeperator = new ToolStripSeparator();
			contextMenuStripItemGoToStartTime = new ToolStripMenuItem("Go to Start Time");
			contextMenuStripItemClearStartTime = new ToolStripMenuItem("Clear Start Time");
			contextMenuStripItemClearEndTime = new ToolStripMenuItem("Clear End Time");

			contextMenuStripChart.Items.Add(contextMenuStripItemSetStartTime);
			contextMenuStripItemSetStartTime.Click += new EventHandler(contextMenuStripItemSetStartTime_Click);
			contextMenuStripChart.Items.Add(contextMenuStripItemSetEndTime);
			contextMenuStripItemSetEndTime.Click += new EventHandler(contextMenuStripItemSetEndTime_Click);
			contextMenuStripChart.Items.Add(contextMenuStripItemSeperator);
			contextMenuStripChart.Items.Add(contextMenuStripItemGoToStartTime);
			contextMenuStripItemGoToStartTime.Click += new EventHandler(contextMenuStripItemGoToStartTime_Click);
			contextMenuStripChart.Items.Add(contextMenuStripItemSeperator);
			contextMenuStripChart.Items.Add(contextMenuStripItemClearStartTime);
			contextMenuStripItemClearStartTime.Click += new EventHandler(contextMenuStripItemClearStartTime_Click);
			contextMenuStripChart.Items.Add(contextMenuStripItemClearEndTime);
			contextMenuStripItemClearEndTime.Click += new EventHandler(contextMenuStripItemClearEndTime_Click);

			this.ContextMenuStrip = contextMenuStripChart;
		}

		// don't let cursor set
		private void labelCurrentTime_MouseEnter(object sender, EventArgs e)
		{
			// Child controls show this control's pointer unless they set one, so a split pointer
			// left by CheckMouseCursor would otherwise stay over them.
			this.Cursor = Cursors.Default;
		}

		// don't let cursor set
		private void hScrollBar_MouseEnter(object sender, EventArgs e)
		{
			this.Cursor = Cursors.Default;
		}

		// don't let cursor set
		private void buttonZoomOut_MouseEnter(object sender, EventArgs e)
		{
			this.Cursor = Cursors.Default;
		}

		// don't let cursor set
		private void buttonZoomIn_MouseEnter(object sender, EventArgs e)
		{
			this.Cursor = Cursors.Default;
		}

		/// <summary>
		/// Adds an empty chart under the given name and returns it for the caller to fill with data
		/// and limits. Names are not checked for duplicates, and SetChartConfig applies a setting
		/// to every chart with a matching name.
		/// </summary>
		public ChartObject AddChart(string chartName)
		{
			ChartObject newChart = new ChartObject(chartName);

			dataChartList.Add(newChart);

			return newChart;
		}

		public List<ChartConfig> GetChartConfig()
		{
			dataChartConfigList.Clear();

			// copy chart config to list
			foreach (ChartObject chart in dataChartList)
			{
				// Charts without any data series are left out, and colour and thickness are read
				// from the first series only.
				if (chart.ChartData.DataSeriesList.Count > 0)
				{
					dataChartConfigList.Add( new ChartConfig (
						chart.ChartName,
						chart.ChartHeight,
						chart.ChartData.DataSeriesList[0].LineStyle.LineColor,
						chart.ChartData.DataSeriesList[0].LineStyle.Thickness,
						chart.ChartEnabled,
						chart.Selected) );
				}
			}

			return dataChartConfigList;
		}

		public void SetChartConfig(List<ChartConfig> list)
		{
			if (list == null)
				return;

			// Each config is applied to every chart whose name matches and that has at least one
			// series. Configs naming no chart are ignored, and a later config with the same name
			// overwrites an earlier one.
			foreach (ChartConfig config in list)
			{
				// copy config to chart list
				foreach (ChartObject chart in dataChartList)
				{
					if (chart.ChartName == config.ChartName)
					{
						if (chart.ChartData.DataSeriesList.Count > 0)
						{
							chart.ChartHeight = config.ChartHeight;
							chart.ChartData.DataSeriesList[0].LineStyle.LineColor = config.LineColor;
							chart.ChartData.DataSeriesList[0].LineStyle.Thickness = config.LineThickness;
							chart.ChartEnabled = config.ChartEnabled;
							chart.Selected = config.ChartSelected;
						}
					}
				}
			}

			Invalidate();
		}

		public float AxisMinX
		{
			get { return axisMinX; }
			// Moves only the left edge of the window with the axis; plotRange, the cursor and the
			// tick level stay as they were. Refresh repaints at once.
			set
			{
				axisMinX = value;
				plotMinX = axisMinX;
				this.Refresh();
			}
		}

		public float AxisMaxX
		{
			get { return axisMaxX; }
			set
			{
				axisMaxX = value;
				plotMaxX = axisMaxX;
				this.Refresh();
			}
		}

		public float XTick
		{
			get { return xTick; }
			set { xTick = value; }
		}

		public bool LargeDataSetFlag
		{
			get { return largeDataSetFlag; }
			set { largeDataSetFlag = value; }
		}

		public float CursorPosition
		{
			get { return cursorPosition; }
			set { cursorPosition = value; }
		}

		/// <summary>
		/// Resets the view to the whole axis from axisMinX to xMax, centres the cursor and picks
		/// the tick level. For axis 0 to 600 this gives plotRange 600 and cursor 300. A fifth of
		/// the window is 120, so the first level no wider than that gives xTick 120.
		/// </summary>
		public void SetMaxAxisX(float xMax)
		{
			axisMaxX = xMax;
			plotMinX = axisMinX;
			plotMaxX = axisMaxX;
			plotRange = axisMaxX - axisMinX;
			CenterCursor();
			ZoomBestFit();

			this.Refresh();
		}

		
		/// <summary>
		/// The setter neither clamps nor repaints; the new height shows on the next paint.
		/// </summary>
		public int HeightTitleArea
		{
			get { return heightTitleArea; }
			set { heightTitleArea = value; }
		}

		private void contextMenuStripItemSetStartTime_Click(object sender, EventArgs e)
		{
			FormTimeEntry formTimeEntry = new FormTimeEntry();
			formTimeEntry.SetText("Confirm run start time.");
			formTimeEntry.Time = cursorPosition;
			formTimeEntry.ShowDialog();

			// Only an accepted dialog changes anything. The entered time is clamped into the axis,
			// and an end time that is no longer after the new start is cleared. The control
			// repaints either way.
			if (formTimeEntry.Result)
			{
				float newStartTime = formTimeEntry.Time;
		
				if (newStartTime < axisMinX)
					newStartTime = axisMinX;
 
				if (newStartTime > axisMaxX)
					newStartTime = axisMaxX;

				startTime = newStartTime;
				showStartTime = true;

				if (endTime <= startTime)
				{
					endTime = 0;
					showEndTime = false;
				}
			}

			Refresh();
		}

		private void contextMenuStripItemSetEndTime_Click(object sender, EventArgs e)
		{
			FormTimeEntry formTimeEntry = new FormTimeEntry();
			formTimeEntry.SetText("Confirm run end time.");
			formTimeEntry.Time = cursorPosition;
			formTimeEntry.ShowDialog();

			if (formTimeEntry.Result)
			{
				float newEndTime = formTimeEntry.Time;

				if (newEndTime < axisMinX)
					newEndTime = axisMinX;

				if (newEndTime > axisMaxX)
					newEndTime = axisMaxX;

				// The end must lie after the start. When no start is set the start is 0, so an end
				// of 0 or less is refused too. A refused end also clears any end time set before.
				if (newEndTime <= startTime)
				{
					MessageBox.Show("Run end time must be greater than the start time.", "End Time Error", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
					endTime = 0;
					showEndTime = false;
				}
				else
				{
					endTime = newEndTime;
					showEndTime = true;
				}
			}

			Refresh();
		}

		/// <summary>
		/// Puts the cursor on the start time, which is 0 when none is set. The window moves only
		/// when that time lies left of it. It then begins one ZoomCursorInc before the start, no
		/// earlier than the axis, and keeps its width. The scroll value is updated because each
		/// paint reads the window back from the scroll bar.
		/// </summary>
		private void contextMenuStripItemGoToStartTime_Click(object sender, EventArgs e)
		{
			cursorPosition = startTime;

			if (cursorPosition < plotMinX)
			{
				plotMinX = cursorPosition;
				plotMinX -= listZoom[zoomIndex].ZoomCursorInc;

				if (plotMinX < this.AxisMinX)
					plotMinX = this.AxisMinX;

				plotMaxX = plotMinX + plotRange;

				SetHorizontalScrollValue();
			}

			Refresh();
		}

		private void contextMenuStripItemClearStartTime_Click(object sender, EventArgs e)
		{
			startTime = 0;
			showStartTime = false;

			Refresh();
		}

		private void contextMenuStripItemClearEndTime_Click(object sender, EventArgs e)
		{
			endTime = 0;
			showEndTime = false;

			Refresh();
		}

		/// <summary>
		/// Midpoint of the visible window; window 2 to 8 gives 5.
		/// </summary>
		private void CenterCursor()
		{
			cursorPosition = ((plotMaxX - plotMinX) / 2) + plotMinX;
		}

		/// <summary>
		/// Each level holds a tick spacing and the cursor step for a plain arrow key, which is also
		/// the scroll step when the cursor leaves the window. It also holds finer steps for Ctrl
		/// and Shift, and ZoomCursorSnap, the decimal places a mouse-placed cursor is rounded to.
		/// Levels are added from widest to narrowest tick.
		/// </summary>
		private void InitializeZoom()
		{
			ZoomObject zoom = new ZoomObject();
			zoom.ZoomTick = 1200f;
			zoom.ZoomCursorInc = zoom.ZoomTick / 2f;
			zoom.ZoomCursorIncCtrl = zoom.ZoomCursorInc / 10f;
			zoom.ZoomCursorIncShift = 1f;
			zoom.ZoomCursorSnap = 0;
			zoom.ZoomScrollSnap = 0;
			listZoom.Add(zoom);

			zoom = new ZoomObject();
			zoom.ZoomTick = 600f;
			zoom.ZoomCursorInc = zoom.ZoomTick / 2f;
			zoom.ZoomCursorIncCtrl = zoom.ZoomCursorInc / 10f;
			zoom.ZoomCursorIncShift = 1f;
			zoom.ZoomCursorSnap = 0;
			zoom.ZoomScrollSnap = 0;
			listZoom.Add(zoom);

			zoom = new ZoomObject();
			zoom.ZoomTick = 300f;
			zoom.ZoomCursorInc = zoom.ZoomTick / 5f;
			zoom.ZoomCursorIncCtrl = 5f;
			zoom.ZoomCursorIncShift = 1f;
			zoom.ZoomCursorSnap = 0;
			zoom.ZoomScrollSnap = 0;
			listZoom.Add(zoom);

			zoom = new ZoomObject();
			zoom.ZoomTick = 120f;
			zoom.ZoomCursorInc = 1f;
			zoom.ZoomCursorIncCtrl = 0.1f;
			zoom.ZoomCursorIncShift = .01f;
			zoom.ZoomCursorSnap = 1;
			zoom.ZoomScrollSnap = 0;
			listZoom.Add(zoom);

			zoom = new ZoomObject();
			zoom.ZoomTick = 60f;
			zoom.ZoomCursorInc = 1f;
			zoom.ZoomCursorIncCtrl = 0.1f;
			zoom.ZoomCursorIncShift = .01f;
			zoom.ZoomCursorSnap = 1;
			zoom.ZoomScrollSnap = 0;
			listZoom.Add(zoom);

			zoom = new ZoomObject();
			zoom.ZoomTick = 30f;
			zoom.ZoomCursorInc = 1f;
			zoom.ZoomCursorIncCtrl = 0.1f;
			zoom.ZoomCursorIncShift = .01f;
			zoom.ZoomCursorSnap = 1;
			zoom.ZoomScrollSnap = 0;
			listZoom.Add(zoom);

			zoom = new ZoomObject();
			zoom.ZoomTick = 20f;
			zoom.ZoomCursorInc = 1f;
			zoom.ZoomCursorIncCtrl = 0.1f;
			zoom.ZoomCursorIncShift = .01f;
			zoom.ZoomCursorSnap = 1;
			zoom.ZoomScrollSnap = 0;
			listZoom.Add(zoom);

			zoom = new ZoomObject();
			zoom.ZoomTick = 10f;
			zoom.ZoomCursorInc = 1f;
			zoom.ZoomCursorIncCtrl = 0.1f;
			zoom.ZoomCursorIncShift = .01f;
			zoom.ZoomCursorSnap = 1;
			zoom.ZoomScrollSnap = 0;
			listZoom.Add(zoom);

			zoom = new ZoomObject();
			zoom.ZoomTick = 5f;
			zoom.ZoomCursorInc = 1f;
			zoom.ZoomCursorIncCtrl = 0.1f;
			zoom.ZoomCursorIncShift = .01f;
			zoom.ZoomCursorSnap = 1;
			zoom.ZoomScrollSnap = 0;
			listZoom.Add(zoom);

			zoom = new ZoomObject();
			zoom.ZoomTick = 2f;
			zoom.ZoomCursorInc = 0.1f;
			zoom.ZoomCursorIncCtrl = 0.01f;
			zoom.ZoomCursorIncShift = 0.001f;
			zoom.ZoomCursorSnap = 2;
			zoom.ZoomScrollSnap = 0;
			listZoom.Add(zoom);

			zoom = new ZoomObject();
			zoom.ZoomTick = 1.75f;
			zoom.ZoomCursorInc = 0.1f;
			zoom.ZoomCursorIncCtrl = 0.01f;
			zoom.ZoomCursorIncShift = 0.001f;
			zoom.ZoomCursorSnap = 2;
			zoom.ZoomScrollSnap = 1;
			listZoom.Add(zoom);

			zoom = new ZoomObject();
			zoom.ZoomTick = 1.5f;
			zoom.ZoomCursorInc = 0.1f;
			zoom.ZoomCursorIncCtrl = 0.01f;
			zoom.ZoomCursorIncShift = 0.001f;
			zoom.ZoomCursorSnap = 2;
			zoom.ZoomScrollSnap = 1;
			listZoom.Add(zoom);

			zoom = new ZoomObject();
			zoom.ZoomTick = 1.25f;
			zoom.ZoomCursorInc = 0.1f;
			zoom.ZoomCursorIncCtrl = 0.01f;
			zoom.ZoomCursorIncShift = 0.001f;
			zoom.ZoomCursorSnap = 2;
			zoom.ZoomScrollSnap = 1;
			listZoom.Add(zoom);

			zoom = new ZoomObject();
			zoom.ZoomTick = 1f;
			zoom.ZoomCursorInc = 0.1f;
			zoom.ZoomCursorIncCtrl = 0.01f;
			zoom.ZoomCursorIncShift = 0.001f;
			zoom.ZoomCursorSnap = 2;
			zoom.ZoomScrollSnap = 1;
			listZoom.Add(zoom);

			zoom = new ZoomObject();
			zoom.ZoomTick = 0.75f;
			zoom.ZoomCursorInc = 0.1f;
			zoom.ZoomCursorIncCtrl = 0.01f;
			zoom.ZoomCursorIncShift = 0.001f;
			zoom.ZoomCursorSnap = 2;
			zoom.ZoomScrollSnap = 1;
			listZoom.Add(zoom);

			zoom = new ZoomObject();
			zoom.ZoomTick = 0.5f;
			zoom.ZoomCursorInc = 0.1f;
			zoom.ZoomCursorIncCtrl = 0.01f;
			zoom.ZoomCursorIncShift = 0.001f;
			zoom.ZoomCursorSnap = 2;
			zoom.ZoomScrollSnap = 1;
			listZoom.Add(zoom);

			zoom = new ZoomObject();
			zoom.ZoomTick = 0.25f;
			zoom.ZoomCursorInc = 0.1f;
			zoom.ZoomCursorIncCtrl = 0.01f;
			zoom.ZoomCursorIncShift = 0.001f;
			zoom.ZoomCursorSnap = 2;
			zoom.ZoomScrollSnap = 2;
			listZoom.Add(zoom);


			zoom = new ZoomObject();
			zoom.ZoomTick = 0.1f;
			zoom.ZoomCursorInc = 0.01f;
			zoom.ZoomCursorIncCtrl = 0.005f;
			zoom.ZoomCursorIncShift = 0.001f;
			zoom.ZoomCursorSnap = 3;
			zoom.ZoomScrollSnap = 2;
			listZoom.Add(zoom);

			zoom = new ZoomObject();
			zoom.ZoomTick = 0.05f;
			zoom.ZoomCursorInc = 0.01f;
			zoom.ZoomCursorIncCtrl = 0.005f;
			zoom.ZoomCursorIncShift = 0.001f;
			zoom.ZoomCursorSnap = 3;
			zoom.ZoomScrollSnap = 2;
			listZoom.Add(zoom);

			zoom = new ZoomObject();
			zoom.ZoomTick = 0.025f;
			zoom.ZoomCursorInc = 0.01f;
			zoom.ZoomCursorIncCtrl = 0.005f;
			zoom.ZoomCursorIncShift = 0.001f;
			zoom.ZoomCursorSnap = 3;
			zoom.ZoomScrollSnap = 2;
			listZoom.Add(zoom);

			zoom = new ZoomObject();
			zoom.ZoomTick = 0.01f;
			zoom.ZoomCursorInc = 0.01f;
			zoom.ZoomCursorIncCtrl = 0.005f;
			zoom.ZoomCursorIncShift = 0.001f;
			zoom.ZoomCursorSnap = 3;
			zoom.ZoomScrollSnap = 2;
			listZoom.Add(zoom);
		}

		private void ZoomBestFit()
		{
			// A fifth of the visible window is the widest tick allowed. Window 10 gives 2, and the
			// first level at or below 2 is the 2 level. Window 0.03 gives 0.006, which no level
			// meets, so the finest level, 0.01, is kept.
			float ticksMax = (plotMaxX - plotMinX) / zoomMaxTicks;

			// finest zoom level when no coarser level fits
			zoomIndex = listZoom.Count - 1;

			for (int i = 0; i < listZoom.Count; i++)
			{
				ZoomObject zoom = listZoom[i];

				if (zoom.ZoomTick <= ticksMax)
				{
					zoomIndex = i;
					break;
				}
			}

			xTick = listZoom[zoomIndex].ZoomTick;
		}

		private void buttonZoomOut_Click(object sender, EventArgs e)
		{
			ZoomOut();
			this.Focus();
		}

		private void ZoomOut()
		{
			// Widens the window by a quarter, rounded to three decimals and capped at the axis
			// span, then centres it on the cursor and pushes it back inside the axis. For axis 0
			// to 20, window 10 and cursor 5: the range becomes 12.5, the left edge -1.25 is raised
			// to 0, and the window is 0 to 12.5.
			plotRange *= 1.25f;
			plotRange = (float) Math.Round(plotRange, 3);

			if (plotRange > (this.axisMaxX - this.axisMinX))
				plotRange = this.axisMaxX - this.axisMinX;

			plotMinX = cursorPosition - (plotRange / 2);
			plotMinX = (float) Math.Round(plotMinX, 3);

			if (plotMinX < this.axisMinX)
				plotMinX = this.axisMinX;

			plotMaxX = plotMinX + plotRange;

			if (plotMaxX > this.axisMaxX)
			{
				plotMaxX = this.axisMaxX;
				plotMinX = plotMaxX - plotRange;
			}

			// The tick level, scroll range and scroll value follow the new window. The scroll
			// value must match it, because the next paint rebuilds the window from the scroll bar.
			ZoomBestFit();
			SetHorizontalScroll();
			SetHorizontalScrollValue();
			Invalidate();
		}

		private void buttonZoomIn_Click(object sender, EventArgs e)
		{
			ZoomIn();
			this.Focus();
		}

		private void ZoomIn()
		{
			float preZoomRange = plotRange;

			// Narrows the window to three quarters, rounded to three decimals. A result under
			// plotRangeMin restores the old width and returns with nothing else changed; a window
			// of 0.12 would become 0.09 and is refused.
			plotRange *= .75f;
			plotRange = (float) Math.Round(plotRange, 3);

			if (plotRange < plotRangeMin)
			{
				plotRange = preZoomRange;
				return;
			}

			// Centring and clamping run as in ZoomOut; a narrower window always fits the axis once
			// its edges are pushed inside it.
			plotMinX = cursorPosition - (plotRange / 2);
			plotMinX = (float) Math.Round(plotMinX, 3);

			if (plotMinX < this.axisMinX)
				plotMinX = this.axisMinX;

			plotMaxX = plotMinX + plotRange;

			if (plotMaxX > this.axisMaxX)
			{
				plotMaxX = this.axisMaxX;
				plotMinX = plotMaxX - plotRange;
			}

			ZoomBestFit();
			SetHorizontalScroll();
			SetHorizontalScrollValue();
			Invalidate();
		}

		private void hScrollBar_ValueChanged(object sender, EventArgs e)
		{
			// The new value becomes a window only during paint, in TranslateHorizontalScroll.
			Invalidate();
		}

		private void TranslateHorizontalScroll()
		{
			if (hScrollUpdateInProgress)
				return;

			// Scroll units are thousandths of an axis unit, matching SetHorizontalScroll: value
			// 2500 with an axis starting at 0 sets the left edge to 2.5. The right edge is then
			// held at the axis end by moving the left edge back.
			float plotMove = hScrollBar.Value * .001f;
			plotMinX = this.axisMinX + plotMove;
			plotMinX = (float) Math.Round(plotMinX, 3);

			plotMaxX = plotMinX + plotRange;
			if (plotMaxX > this.axisMaxX)
			{
				plotMaxX = this.axisMaxX;
				plotMinX = plotMaxX - plotRange;
			}
		}

		private void SetHorizontalScrollValue()
		{
			// Inverse of TranslateHorizontalScroll: the window's offset from the axis start,
			// scaled by Maximum over the span. With Maximum 20000 for span 20, a left edge of 2.5
			// gives 2500. Any code that moves the window must call this, or the next paint
			// restores the old position from the scroll bar.
			int scrollPosition = (int) ((plotMinX - axisMinX) * (hScrollBar.Maximum / (axisMaxX - axisMinX)));

			if (scrollPosition < hScrollBar.Minimum)
				scrollPosition = hScrollBar.Minimum;

			if (scrollPosition > hScrollBar.Maximum)
				scrollPosition = hScrollBar.Maximum;

			hScrollBar.Value = scrollPosition;
		}

		/// <summary>
		/// Only answers: arrows, Escape, Enter, Home and End reach the control instead of moving
		/// focus. The keys are acted on in OnKeyDown, once per key press.
		/// </summary>
		protected override bool IsInputKey(Keys keyData)
		{
			switch (keyData & Keys.KeyCode)
			{
				case Keys.Left: case Keys.Right: case Keys.Up: case Keys.Down:
				case Keys.Escape: case Keys.Enter: case Keys.Home: case Keys.End:
					return true;
			}
			return base.IsInputKey(keyData);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			// The return value of ChartKeyDown is not used; only its side effects matter here.
			ChartKeyDown(e.KeyData);
		}

		/// <summary>
		/// The cursor moves and zooms happen here. A modifier branch applies only when that single
		/// modifier is held.
		/// </summary>
		private bool ChartKeyDown(Keys keyData)
		{
			// Ctrl and Shift together, or any other combination, match neither single-modifier
			// branch and fall to the plain-key branch.
			Keys modKey = keyData & Keys.Modifiers;

			if (modKey == Keys.Shift)
			{
				switch (keyData & Keys.KeyCode)
				{
					case Keys.Left:
						// Shift moves the cursor by the finest step, but once the cursor leaves
						// the window it scrolls by the plain step. At the 2-tick level that is
						// 0.001 per press and a 0.1 scroll.
						KeyboardCursorMove(-listZoom[zoomIndex].ZoomCursorIncShift, -listZoom[zoomIndex].ZoomCursorInc);
						return true;

					case Keys.Right:
						KeyboardCursorMove(listZoom[zoomIndex].ZoomCursorIncShift, listZoom[zoomIndex].ZoomCursorInc);
						return true;

					default:
						return base.IsInputKey(keyData);
				}
			}
			else if (modKey == Keys.Control)
			{
				switch (keyData & Keys.KeyCode)
				{
					case Keys.Left:
						KeyboardCursorMove(-listZoom[zoomIndex].ZoomCursorIncCtrl, -listZoom[zoomIndex].ZoomCursorInc);
						return true;

					case Keys.Right:
						KeyboardCursorMove(listZoom[zoomIndex].ZoomCursorIncCtrl, listZoom[zoomIndex].ZoomCursorInc);
						return true;

					// Ctrl+Up and Ctrl+Down, like Escape, Enter, Home and End below, are consumed
					// with no action.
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
				switch (keyData & Keys.KeyCode)
				{
					case Keys.Escape:
						return true;

					case Keys.Enter:
						return true;

					case Keys.Left:
						KeyboardCursorMove(-listZoom[zoomIndex].ZoomCursorInc, -listZoom[zoomIndex].ZoomCursorInc);
						return true;

					case Keys.Right:
						KeyboardCursorMove(listZoom[zoomIndex].ZoomCursorInc, listZoom[zoomIndex].ZoomCursorInc);
						return true;

					case Keys.Home:
						return true;

					case Keys.End:
						return true;

					case Keys.I:
						ZoomIn();
						return true;

					case Keys.O:
						ZoomOut();
						return true;

					default:
						return base.IsInputKey(keyData);
				}
			}
		}

		/// <summary>
		/// Moves the cursor by move. When it passes an edge of the window, the window shifts by
		/// scrollMove, and both the window and the cursor are kept inside the axis. At the 2-tick
		/// level, with window 0 to 10 and axis to 20, Right at cursor 9.95 gives 10.05, so the
		/// window becomes 0.1 to 10.1.
		/// </summary>
		private void KeyboardCursorMove(float move, float scrollMove)
		{
			cursorPosition += move;

			if (cursorPosition < plotMinX)
			{
				plotMinX += scrollMove;

				if (plotMinX < axisMinX)
					plotMinX = axisMinX;

				plotMaxX = plotMinX + plotRange;

				if (cursorPosition < axisMinX)
					cursorPosition = axisMinX;

				SetHorizontalScrollValue();
			}

			if (cursorPosition > plotMaxX)
			{
				plotMaxX += scrollMove;

				if (plotMaxX > axisMaxX)
					plotMaxX = axisMaxX;

				plotMinX = plotMaxX - plotRange;

				if (cursorPosition > axisMaxX)
					cursorPosition =axisMaxX;

				SetHorizontalScrollValue();
			}
			Invalidate();
		}

		/// <summary>
		/// The wheel neither zooms nor scrolls; only the base handling runs.
		/// </summary>
		protected override void OnMouseWheel(MouseEventArgs e)
		{
			base.OnMouseWheel(e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			// The pointer shape is updated only while no drag is active. During a drag, the kind
			// chosen on mouse down decides what each move does.
			if (mouseHit == MouseHitStyle.None)
				CheckMouseCursor(e);

			switch (mouseHit)
			{
				case MouseHitStyle.CursorMove:
					MouseCursorMove(e);
					break;

				case MouseHitStyle.ChartResize:
					MouseChartResize(e);
					break;
			}

			base.OnMouseMove(e);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			// The arrow keys move the cursor, as after the Zoom buttons.
			this.Focus();

			// Left-button hits are tried in a fixed order and the first match wins: the cursor
			// line of an enabled chart, the title-height strip, a title tile, the selected chart's
			// title box, then the plot area. All of these rectangles come from the last paint.
			if (e.Button == MouseButtons.Left)
			{
				// check for cursor hit
				foreach (ChartObject chart in dataChartList)
				{
					Rectangle rect = chart.RectCursorHitTest;

					if (rect.Contains(e.Location) && chart.ChartEnabled)
					{
						mouseHit = MouseHitStyle.CursorMove;

						pointOldMousePosition.X = e.X;
						pointOldMousePosition.Y = e.Y;

						return;
					}
				}

				// check for chart height sizing hit
				foreach (ChartObject chart in dataChartList)
				{
					Rectangle rect = chart.RectChartHeightTest;

					if (rect.Contains(e.Location))
					{
						mouseHit = MouseHitStyle.ChartResize;

						pointOldMousePosition.X = e.X;
						pointOldMousePosition.Y = e.Y;

						return;
					}
				}

				// check for chart name switch
				for (int i = 0; i < dataChartList.Count; i++)
				{
					ChartObject chart = dataChartList[i];
					Rectangle rect = chart.RectTitleHitTest;

					if (rect.Contains(e.Location))
					{
						// Clicking a disabled tile enables it and makes it the only selected
						// chart. Clicking an enabled one disables it and, if it was selected,
						// passes the selection on.
						if (!chart.ChartEnabled)
						{
							// deselect all charts
							for (int j = 0; j < dataChartList.Count; j++)
							{
								ChartObject testChart = dataChartList[j];
								testChart.Selected = false;
							}

							// select clicked chart
							chart.ChartEnabled = true;
							chart.Selected = true;
							Invalidate();
						}
						else
						{
							chart.ChartEnabled = false;

							if (chart.Selected)
								SelectNextChart();

							Invalidate();
						}
						return;
					}
				}

				// check for chart name selected click
				if (rectSelectedTitleHitTest.Contains(e.Location))
				{
					// When no other chart can take the selection, the click falls through to the
					// plot-area check.
					if (SelectNextChart())
					{
						Invalidate();
						return;
					}
				}

				// check for cursor jump hit
				if (rectCursorHitTest.Contains(e.Location))
				{
					MouseCursorJump(e);
					mouseHit = MouseHitStyle.CursorMove;

					pointOldMousePosition.X = e.X;
					pointOldMousePosition.Y = e.Y;

					return;
				}
			}
			else if (e.Button == MouseButtons.Right)
			{
				// check for chart name 'options' right click
				foreach (ChartObject chart in dataChartList)
				{
					// The loop keeps going after a match, so every tile containing the point opens
					// the options dialog.
					if (chart.RectTitleHitTest.Contains(e.Location))
					{
						ChartOptions(chart);
						Invalidate();
					}
				}
			}
		}

		/// <summary>
		/// Clears the first selected chart and selects the next enabled chart after it, wrapping to
		/// the start of the list; with A selected, B disabled and C enabled, C becomes selected. It
		/// returns false when nothing was selected or no other chart is enabled. In the second case
		/// the old chart stays deselected until DrawCharts selects the first drawn chart.
		/// </summary>
		private bool SelectNextChart()
		{
			for (int i = 0; i < dataChartList.Count; i++)
			{
				ChartObject chart = dataChartList[i];

				if (chart.Selected)
				{
					chart.Selected = false;

					for (int j = i + 1; j < dataChartList.Count; j++)
					{
						chart = dataChartList[j];

						if (chart.ChartEnabled)
						{
							chart.Selected = true;
							return true;
						}
					}

					for (int j = 0; j < i; j++)
					{
						chart = dataChartList[j];

						if (chart.ChartEnabled)
						{
							chart.Selected = true;
							return true;
						}
					}
				}
			}

			return false;
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			// Ends any drag and resets the pointer; the next move picks the shape again.
			this.Cursor = Cursors.Default;
			mouseHit = MouseHitStyle.None;

			base.OnMouseUp(e);
		}

		/// <summary>
		/// The dialog opens only for charts with a series. Its colour and thickness are written
		/// back to the first series however the dialog was closed, and the form is disposed in both
		/// cases.
		/// </summary>
		private void ChartOptions(ChartObject chart)
		{
			FormChartOptions formChartOptions = new FormChartOptions();

			if (chart.ChartData.DataSeriesList.Count > 0)
			{
				formChartOptions.LineColor = chart.ChartData.DataSeriesList[0].LineStyle.LineColor;
				formChartOptions.LineThickness = chart.ChartData.DataSeriesList[0].LineStyle.Thickness;
				formChartOptions.ShowDialog();

				chart.ChartData.DataSeriesList[0].LineStyle.LineColor = formChartOptions.LineColor;
				chart.ChartData.DataSeriesList[0].LineStyle.Thickness = formChartOptions.LineThickness;
			}
			formChartOptions.Dispose();
		}

		/// <summary>
		/// For each chart in list order, the cursor strip of an enabled chart gives the vertical
		/// split pointer and the title-height strip gives the horizontal one; no hit gives the
		/// default pointer.
		/// </summary>
		private void CheckMouseCursor(MouseEventArgs e)
		{
			foreach (ChartObject chart in dataChartList)
			{
				Rectangle rect = chart.RectCursorHitTest;

				if (rect.Contains(e.Location) && chart.ChartEnabled)
				{
					this.Cursor = Cursors.VSplit;
					return;
				}

				Rectangle rectSize = chart.RectChartHeightTest;

				if (rectSize.Contains(e.Location))
				{
					this.Cursor = Cursors.HSplit;
					return;
				}

			}

			this.Cursor = Cursors.Default;
		}

		private void MouseCursorMove(MouseEventArgs e)
		{
			// Maps the mouse X across the plot rectangle onto the window, rounds to the level's
			// snap places and clamps to the window. With the plot at X 80, 100 pixels wide, and
			// window 0 to 10, the mouse at 130 gives ratio 0.5 and time 5.00 at the 2-tick level.
			float rectWidth = rectChartPlot.Width;
			float xPoint = e.X - rectChartPlot.X;
			float xPointRatio = xPoint / rectWidth;
			float newCursorPosition = ((plotMaxX - plotMinX) * xPointRatio) + plotMinX;

			newCursorPosition = (float) Math.Round(newCursorPosition, listZoom[zoomIndex].ZoomCursorSnap);

			if (newCursorPosition < plotMinX)
				newCursorPosition = plotMinX;

			if (newCursorPosition > plotMaxX)
				newCursorPosition = plotMaxX;

			cursorPosition = newCursorPosition;

			Invalidate();
		}

		private void MouseCursorJump(MouseEventArgs e)
		{
			// Same mapping as MouseCursorMove, but the width and left edge are rebuilt from
			// rectPlotArea and the margins, which puts the left edge one pixel before
			// rectChartPlot's. Refresh paints synchronously before the handler returns.
			float rectWidth = rectPlotArea.Width - leftMargin - rightMargin;
			float xPoint = e.X;
			float xPointRatio = (xPoint - (rectPlotArea.X + leftMargin - 2)) / rectWidth;
			float newCursorPosition = ((plotMaxX - plotMinX) * xPointRatio) + plotMinX;
			newCursorPosition = (float) Math.Round(newCursorPosition, listZoom[zoomIndex].ZoomCursorSnap);

			if (newCursorPosition < plotMinX)
				newCursorPosition = plotMinX;

			if (newCursorPosition > plotMaxX)
				newCursorPosition = plotMaxX;

			cursorPosition = newCursorPosition;

			Refresh();
		}

		private void MouseChartResize(MouseEventArgs e)
		{
			// Adds each vertical move to the title strip height and stores the new Y, so movement
			// is relative. The height stays between titleHeightMinimum and titleHeightMaximum.
			int yChange = e.Y - pointOldMousePosition.Y;
			pointOldMousePosition.Y = e.Y;

			heightTitleArea += yChange;

			if (heightTitleArea < titleHeightMinimum)
				heightTitleArea = titleHeightMinimum;

			if (heightTitleArea > titleHeightMaximum)
				heightTitleArea = titleHeightMaximum;

			Invalidate();
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			ThisSizeChanged();
		}

		void ThisSizeChanged()
		{
			// The bitmap is dropped on resize, and OnPaint creates one of the new size. The null
			// checks cover resizes raised before AddCommonControls has run. Controls are placed
			// left to right on the bottom row, and the scroll bar takes the remaining width less
			// controlHeight.
			if (bmpChart != null)
			{
				bmpChart.Dispose();
				bmpChart = null;
			}

			if (labelCurrentTime != null)
				labelCurrentTime.Location = new Point(2, ClientRectangle.Height - controlHeight - 1);

			if (buttonZoomIn != null)
				buttonZoomIn.Location = new Point(labelCurrentTime.Right + 1, ClientRectangle.Height - controlHeight - 1);

			if (buttonZoomOut != null)
				buttonZoomOut.Location = new Point(buttonZoomIn.Right + 1, ClientRectangle.Height - controlHeight - 1);

			if (hScrollBar != null)
			{
				hScrollBar.Location = new Point(buttonZoomOut.Right + 1, ClientRectangle.Height - controlHeight - 1);
				hScrollBar.Width = ClientRectangle.Width - hScrollBar.Location.X - controlHeight;
			}

			Invalidate();
		}

		/// <summary>
		/// Left empty: with the Opaque style, OnPaint covers the whole client area from its bitmap,
		/// so no separate erase is needed.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs pevent)
		{
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			// A new bitmap is created on every paint, and the previous one is released first.
			if (bmpChart != null)
				bmpChart.Dispose();
			bmpChart = new Bitmap(ClientRectangle.Width, ClientRectangle.Height, PixelFormat.Format32bppPArgb);
			Graphics g = Graphics.FromImage(bmpChart);
			g.SmoothingMode = SmoothingMode.AntiAlias;
			g.InterpolationMode = InterpolationMode.NearestNeighbor;

			// Order matters. ChartBackground sets the chart and plot areas that GroupCharts reads.
			// The scroll range is set before the scroll value becomes the window. DrawCharts
			// computes each CursorDataValue in DrawLines before DrawChartTitles prints it.
			DrawBackGroundAndBorder(g);
			ChartBackground(g);
			GroupCharts();
			SetHorizontalScroll();
			TranslateHorizontalScroll();
			DrawCharts(g);
			DrawChartTitles(g);

			g.Dispose();

			// SourceCopy copies the bitmap's pixels onto the screen without blending.
			e.Graphics.CompositingMode = CompositingMode.SourceCopy;
			e.Graphics.CompositingQuality = CompositingQuality.HighQuality;
			e.Graphics.PixelOffsetMode = PixelOffsetMode.None;
			e.Graphics.SmoothingMode = SmoothingMode.None;
			e.Graphics.InterpolationMode = InterpolationMode.Default;
 
			e.Graphics.DrawImageUnscaled(bmpChart, 0, 0);
			e.Graphics.Flush();

			if (labelCurrentTime != null)
			{
				// Rounding here changes the stored cursor, not only the label.
				cursorPosition = (float) Math.Round(cursorPosition, 3);
				labelCurrentTime.Text = "Current Time = " + cursorPosition.ToString(formatAxisX);
				labelCurrentTime.Refresh();
			}
		}

		private void DrawBackGroundAndBorder(Graphics g)
		{
			g.Clear(BackColor);
			g.DrawRectangle(penBorder, ClientRectangle.X, ClientRectangle.Y, ClientRectangle.Width - 1, ClientRectangle.Height - 1);
		}

		/// <summary>
		/// Splits the client area into the title strip of heightTitleArea pixels and the chart area
		/// down to the bottom row. A client height of 400 with a 120 strip gives a chart area from
		/// Y 120 that is 400 - 23 - 120 - 2 = 255 high.
		/// </summary>
		private void ChartBackground(Graphics g)
		{
			rectTitleArea.X = 1;
			rectTitleArea.Y = 1;
			rectTitleArea.Width = ClientRectangle.Width - 1;
			rectTitleArea.Height = heightTitleArea - 1;

			rectChartArea.X = 1;
			rectChartArea.Y = heightTitleArea;
			rectChartArea.Width = ClientRectangle.Width - 1;
			rectChartArea.Height = ClientRectangle.Height - controlHeight - heightTitleArea - 2;

			g.FillRectangle(brushChartBackground, rectChartArea);

			SetPlotArea();
		}

		private void GroupCharts()
		{
			// OrderByDescending puts true first and is stable, so charts with equal flags keep
			// their added order.
			orderedList = dataChartList.OrderByDescending(b => b.ChartEnabled).ThenByDescending(b => b.Selected).ToList();

			// Every chart is given the full plot height, so the charts overlay each other.
			totalChartHeight = rectPlotArea.Height;

			totalChartWidth = (int) (rectPlotArea.Width * ((axisMaxX - axisMinX) / (plotMaxX - plotMinX)));
		}

		private void DrawChartTitles(Graphics g)
		{
			g.SetClip(rectTitleArea);

			for (int i = 0; i < dataChartList.Count; i++)
			{
				// Each chart gets the same 4-pixel strip across the lower edge of the title strip
				// as its height-resize hit area.
				dataChartList[i].RectChartHeightTest = new Rectangle(rectTitleArea.X, (rectTitleArea.Height - 2), rectTitleArea.Width, 4);

				string titleText = dataChartList[i].ChartName + " = " + dataChartList[i].CursorDataValue.ToString(dataChartList[i].YTickFormat);
				SizeF textSize = g.MeasureString(titleText, titleFont);

				if (i == 0)
				{
					titleIndexX = 0;
					titleIndexY = 1;
					dataChartList[i].RectTitleHitTest = new Rectangle(rectTitleArea.X + 20, rectTitleArea.Y + 4, titleWidth + 10, (int)textSize.Height + 4);
				}
				else
				{
					// Tiles stack down a column in steps of text height + 8, and a tile that would
					// end past heightTitleArea starts a new column. With text height 20 and a 120
					// strip, the offsets are 28, 56 and 84. At 112, 112 + 30 > 120, so the next
					// tile moves to the top of a column 320 pixels to the right.
					int yOffset = titleIndexY * ((int)textSize.Height + 8);
					titleIndexY++;

					if ((yOffset + (int)textSize.Height + 10) > heightTitleArea)
					{
						titleIndexX++;
						titleIndexY = 1;
						yOffset = 0;
					}

					int xOffset = (titleWidth + (int)textSize.Height + 40) * titleIndexX;

					dataChartList[i].RectTitleHitTest = new Rectangle(rectTitleArea.X + 20 + xOffset, rectTitleArea.Y + yOffset + 4, titleWidth + 10, (int)textSize.Height + 4);
				}

				g.DrawRectangle(Pens.Black, dataChartList[i].RectTitleHitTest);

				brushDataColor.Dispose();
				// A chart with no series yet shows the background colour, as a disabled one does.
				if (dataChartList[i].ChartEnabled && dataChartList[i].ChartData.DataSeriesList.Count > 0)
				{
					brushDataColor = new SolidBrush(dataChartList[i].
							ChartData.DataSeriesList[0].LineStyle.LineColor);
				}
				else
				{
					brushDataColor = new SolidBrush(this.BackColor);
				}

				// A square swatch of the first series colour, as tall as the tile, sits 4 pixels
				// right of each tile.
				g.FillRectangle(brushDataColor, dataChartList[i].RectTitleHitTest.X + dataChartList[i].RectTitleHitTest.Width + 4, dataChartList[i].RectTitleHitTest.Y, dataChartList[i].RectTitleHitTest.Height, dataChartList[i].RectTitleHitTest.Height);

				g.DrawString(titleText, titleFont, brushTitleFont,
					new PointF(dataChartList[i].RectTitleHitTest.X + 2, dataChartList[i].RectTitleHitTest.Y + 2), titleFormat);
			}

		}

		/// <summary>
		/// Writes the chart name vertically at X 10, centred on the plot height. The horizontal
		/// measured width stands for the vertical run length.
		/// </summary>
		private void DrawYaxisTitle(Graphics g, string text)
		{
			StringFormat stringFormat = new StringFormat(StringFormatFlags.DirectionVertical);
			SizeF textSize = g.MeasureString(text, titleFont);
			PointF point = new PointF(10, rectChartPlot.Y + rectChartPlot.Height / 2 - (textSize.Width / 2));
			g.DrawString(text, titleFont, brushSelectedTitleFont, new PointF(point.X, point.Y), stringFormat);
		}

		private void DrawCharts(Graphics g)
		{
			int yChartOffset = rectPlotArea.Y;

			// Only the first chart in orderedList is drawn with axes, title boxes, markers and
			// cursor. The rest add only their lines in the first chart's plot rectangle and are
			// deselected, which leaves one selected chart.
			for (int i = 0; i < orderedList.Count; i++)
			{
				ChartObject chart = orderedList[i];

				Rectangle rectChart = new Rectangle(0, yChartOffset, rectPlotArea.Width, totalChartHeight);

				// if first chart
				if (i == 0)
				{
					// if chart isn't selected, make it selected because always need first chart selected for 
					// grouped charting to work correctly
					if (!chart.Selected)
						chart.Selected = true;

					DrawChart(chart, g, rectChart);
				}
				else
				{
					chart.Selected = false;
					DrawGroupedChart(chart, g, rectChart, i);
				}
			}
		}

		/// <summary>
		/// Finds the lowest and highest Y of the first series for the min and max boxes. With a
		/// start or end time set, point i is taken as the sample at time i/100, so start 1.5 and
		/// end 2.5 scan points 150 to 249. An end index at or before the start, or past the last
		/// point, gives 0 and 0; a start with no end therefore shows 0 and 0. Any exception leaves
		/// the previous values.
		/// </summary>
		private void GetMinMaxValue(ChartObject chart)
		{
			try
			{
				if (chart.ChartData.DataSeriesList.Count == 0 || chart.ChartData.DataSeriesList[0].PointList.Count == 0)
				{
					minimumValue = 0f;
					maximumValue = 0f;
					return;
				}

				// if no start or end times, use entire data set
				if (startTime == 0 && endTime == 0)
				{
					minimumValue = chart.ChartData.DataSeriesList[0].PointList.Min(b => b.Y);
					maximumValue = chart.ChartData.DataSeriesList[0].PointList.Max(b => b.Y);
					return;
				}
				else
				{
					int startTimeIndex = (int) ((float) Math.Round(startTime, 2) * 100);
					int endTimeIndex = (int) ((float) Math.Round(endTime, 2) * 100);

					// no time range, minValue = maxValue = 0
					if (endTimeIndex <= startTimeIndex)
					{
						minimumValue = 0f;
						maximumValue = 0f;
						return;
					}

					if ((startTimeIndex >= 0) && (endTimeIndex < chart.ChartData.DataSeriesList[0].PointList.Count))
					{
						float minValue = float.MaxValue;
						float maxValue = float.MinValue;

						for (int i = startTimeIndex; i < endTimeIndex; i++)
						{
							if (chart.ChartData.DataSeriesList[0].PointList[i].Y < minValue)
								minValue = chart.ChartData.DataSeriesList[0].PointList[i].Y;

							if (chart.ChartData.DataSeriesList[0].PointList[i].Y > maxValue)
								maxValue = chart.ChartData.DataSeriesList[0].PointList[i].Y;
						}

						minimumValue = (float) Math.Round(minValue, 3);
						maximumValue = (float) Math.Round(maxValue, 3);
					}
					else
					{
						minimumValue = 0f;
						maximumValue = 0f;
					}
				}
			}
			catch
			{
			}
		}

		private void DrawSelectedChartTitle(ChartObject chart, Graphics g, Rectangle rectChart)
		{
			// calculate rect area for selected title and current time and min/max values
			stringTitle = chart.ChartName;
			titleFontSize = g.MeasureString(stringTitle, titleFont);

			// The box's X is the title-row width less titleWidth, the text height and 242 pixels,
			// which leaves room on its right for the min and max boxes. Its width fits the text
			// plus a square swatch at its right end. Only the name is measured for the height; the
			// value is appended afterwards.
			rectSelectedTitleHitTest = new Rectangle((int) (rectChartTitlePlot.Width - titleWidth - 2 - titleFontSize.Height - 240), rectChartTitlePlot.Y, titleWidth + (int) titleFontSize.Height + 4, (int) (titleFontSize.Height + 4));
			stringTitle = chart.ChartName + " = " + chart.CursorDataValue.ToString(chart.YTickFormat);

			g.DrawRectangle(Pens.White, rectSelectedTitleHitTest);

			brushDataColor.Dispose();
			// A chart with no series gets a swatch in the background colour.
			brushDataColor = new SolidBrush(chart.ChartData.DataSeriesList.Count > 0 ? chart.ChartData.DataSeriesList[0].LineStyle.LineColor : this.BackColor);
			g.FillRectangle(brushDataColor, rectSelectedTitleHitTest.X + rectSelectedTitleHitTest.Width - rectSelectedTitleHitTest.Height - 1, rectSelectedTitleHitTest.Y + 1, rectSelectedTitleHitTest.Height, rectSelectedTitleHitTest.Height - 2);

			g.DrawString(stringTitle, titleFont, brushSelectedTitleFont,
				new PointF(rectSelectedTitleHitTest.X + 2, rectSelectedTitleHitTest.Y + 2), titleFormat);
		}

		private void DrawSelectedChartMinMaxValues(ChartObject chart, Graphics g, Rectangle rectChart)
		{
			// min
			stringMinValue = "Min = " + minimumValue.ToString(chart.YTickFormat);
			minValueFontSize = g.MeasureString(stringMinValue, titleFont);

			// The min and max boxes are chained to the right of the title box, 10 pixels apart,
			// each sized to its measured text.
			rectMinimumValue = new Rectangle(rectSelectedTitleHitTest.X + rectSelectedTitleHitTest.Width + 10,
				rectSelectedTitleHitTest.Y, (int) (minValueFontSize.Width) + 4, (int) (minValueFontSize.Height) + 4);
			g.DrawRectangle(Pens.White, rectMinimumValue);

			g.DrawString(stringMinValue, titleFont, brushSelectedTitleFont,
				new PointF(rectMinimumValue.X + 5, rectMinimumValue.Y + 2), titleFormat);

			// max
			stringMaxValue = "Max = " + maximumValue.ToString(chart.YTickFormat);
			maxValueFontSize = g.MeasureString(stringMaxValue, titleFont);

			rectMaximumValue = new Rectangle(rectMinimumValue.X + rectMinimumValue.Width + 10,
				rectSelectedTitleHitTest.Y, (int)(maxValueFontSize.Width) + 4, (int)(maxValueFontSize.Height) + 4);
			g.DrawRectangle(Pens.White, rectMaximumValue);

			g.DrawString(stringMaxValue, titleFont, brushSelectedTitleFont,
				new PointF(rectMaximumValue.X + 5, rectMaximumValue.Y + 2), titleFormat);
		}

		private void DrawSelectedChartRunTime(ChartObject chart, Graphics g, Rectangle rectChart)
		{
			// Run time is the cursor less the start time. With no start set the start is 0, so the
			// box shows the cursor time itself.
			float runTime = cursorPosition - startTime;
			runTime = (float) Math.Round(runTime, 3);

			stringTime = runTime.ToString(this.formatAxisX);
			timeFontSize = g.MeasureString(stringTime, titleFont);

			// The box height reuses titleFontSize from the title measurement, so it matches the
			// title box.
			rectCurrentTime = new Rectangle(rectChartTitlePlot.X, rectChartTitlePlot.Y, (int) (timeFontSize.Width + 10), (int) (titleFontSize.Height + 4));

			g.DrawRectangle(Pens.White, rectCurrentTime);

			g.DrawString(stringTime, titleFont, brushSelectedTitleFont,
				new PointF(rectCurrentTime.X + 5, rectCurrentTime.Y + 2), titleFormat);
		}

		private void DrawChart(ChartObject chart, Graphics g, Rectangle rectChart)
		{
			try
			{
				g.SetClip(rectChartArea);

				// Measuring one letter gives the text line height used to lower the plot below the
				// title row.
				stringTitle = "A";
				titleFontSize = g.MeasureString(stringTitle, titleFont);

				rectChartTitlePlot.Y = rectChart.Y + (topMargin / 2);
				rectChartTitlePlot.Height = rectChart.Height - topMargin - bottomMargin;
				rectChartTitlePlot.X = rectChart.X + leftMargin;
				rectChartTitlePlot.Width = rectChart.Width - leftMargin - rightMargin;
				
				// plot rect is lower than chartTitlePlot rectangle by title height
				rectChartPlot.Y = rectChart.Y + (topMargin / 2);
				// With topMargin 10 and text height h, the title row starts 5 pixels below the
				// chart top and the plot h + 14 pixels below it.
				rectChartPlot.Y += (int) titleFontSize.Height + 4 + (topMargin / 2);
				rectChartPlot.Height = rectChartTitlePlot.Height;
				rectChartPlot.X = rectChartTitlePlot.X;
				rectChartPlot.Width = rectChartTitlePlot.Width;

				// plot rect is same size as plot area for calculating mouse down in plot area
				rectCursorHitTest.X = rectChartPlot.X;
				rectCursorHitTest.Y = rectChartPlot.Y;
				rectCursorHitTest.Width = rectChartPlot.Width;
				rectCursorHitTest.Height = rectChartPlot.Height;

				// •Draw border around plot rectangle
				g.DrawRectangle(penBorder, rectChartPlot.Left, rectChartPlot.Top, rectChartPlot.Width, rectChartPlot.Height);

				// •Draw Y axis title
				DrawYaxisTitle(g, chart.ChartName);

				// •Determine tickFont size
				SizeF tickSize = g.MeasureString("A", tickFont);
				float height = tickSize.Height;

				// •Draw vertical grid lines
				if (isYGrid)
				{
					// Vertical grid lines are spaced xTick apart from the window's left edge, not
					// from multiples of xTick, and neither edge gets one.
					for (float x = plotMinX + xTick; x < plotMaxX; x += xTick)
					{
						g.DrawLine(penGridLine, Point2D(chart.YLimMin, chart.YLimMax, new PointF(x, chart.YLimMin),
							rectChartPlot), Point2D(chart.YLimMin, chart.YLimMax, new PointF(x, chart.YLimMax), rectChartPlot));
					}
				}

				// •Draw horizontal grid lines
				if (isXGrid)
				{
					for (float y = chart.YLimMin + chart.YTick; y < chart.YLimMax; y += chart.YTick)
					{
						g.DrawLine(penGridLine, Point2D(chart.YLimMin, chart.YLimMax, new PointF(plotMinX, y),
							rectChartPlot), Point2D(chart.YLimMin, chart.YLimMax, new PointF(plotMaxX, y), rectChartPlot));
					}
				}

	
				// on start of plotMin, draw tick
				for (float x = plotMinX; x <= plotMaxX; x += xTick)
				{
					//• Draw tick marks and values along the X axis
					PointF point = Point2D(chart.YLimMin, chart.YLimMax, new PointF(x, chart.YLimMin), rectChartPlot);

					g.DrawLine(Pens.White, point, new PointF(point.X, point.Y - 5));

					StringFormat stringFormat = new StringFormat();
					stringFormat.Alignment = StringAlignment.Far;

					// Labels are right-aligned at a point shifted right by half their width, which
					// centres them under the tick.
					SizeF tickFontSize = g.MeasureString(x.ToString(formatAxisX), tickFont);

					g.DrawString(x.ToString(formatAxisX), tickFont, brushTickFont,
						new PointF(point.X + tickFontSize.Width / 2, point.Y + 5), stringFormat);
					stringFormat.Dispose();
				}

				for (float y = chart.YLimMin; y <= chart.YLimMax; y += chart.YTick)
				{
					//• Draw tick marks and values along the Y axis
					PointF point = Point2D(chart.YLimMin, chart.YLimMax, new PointF(plotMinX, y), rectChartPlot);

					g.DrawLine(Pens.White, point, new PointF(point.X + 5, point.Y));

					StringFormat stringFormat = new StringFormat();
					stringFormat.Alignment = StringAlignment.Far;

					// Y labels end 3 pixels left of the axis and are raised by half the text
					// height to centre them on the tick.
					g.DrawString(y.ToString(chart.YTickFormat), tickFont, brushTickFont,
						new PointF(point.X - 3, point.Y - height / 2), stringFormat);
					stringFormat.Dispose();
				}

				// draw line
				DrawLines(g, chart, rectChartPlot);

				// draw chart title
				GetMinMaxValue(chart);
				DrawSelectedChartTitle(chart, g, rectChart);
				DrawSelectedChartMinMaxValues(chart, g, rectChart);
				DrawSelectedChartRunTime(chart, g, rectChart);

				// start time
				if (showStartTime)
				{
					PointF startPoint = Point2D(chart.YLimMin, chart.YLimMax, new PointF(startTime, chart.YLimMin), rectChartPlot);
					PointF endPoint = Point2D(chart.YLimMin, chart.YLimMax, new PointF(startTime, chart.YLimMax), rectChartPlot);
					g.DrawLine(penStartCursor, startPoint, endPoint);
				}

				// end time
				if (showEndTime)
				{
					PointF startPoint = Point2D(chart.YLimMin, chart.YLimMax, new PointF(endTime, chart.YLimMin), rectChartPlot);
					PointF endPoint = Point2D(chart.YLimMin, chart.YLimMax, new PointF(endTime, chart.YLimMax), rectChartPlot);
					g.DrawLine(penStartCursor, startPoint, endPoint);
				}

				// clip to chart plot
				RectangleF rect = new RectangleF(rectChartPlot.Location, rectChartPlot.Size);
				// The cursor line is clipped 2 pixels outside the plot on each side.
				rect.Inflate(new System.Drawing.Size(2, 2));
				g.SetClip(rect);

				// draw current time probe
				PointF pt1 = Point2D(chart.YLimMin, chart.YLimMax, new PointF(cursorPosition, chart.YLimMin), rectChartPlot);
				PointF pt2 = Point2D(chart.YLimMin, chart.YLimMax, new PointF(cursorPosition, chart.YLimMax), rectChartPlot);
				g.DrawLine(penCursor, pt1, pt2);

				// set hit test rect
				chart.RectCursorHitTest = new Rectangle((int)pt2.X - 3, (int)pt2.Y, 6, (int)pt1.Y - (int)pt2.Y);
			}
			catch
			{
			}
		}

		/// <summary>
		/// Draws only the chart's lines, into the first chart's plot rectangle; rectChart and
		/// titlePosition are not read. Point2D scales each chart by its own Y limits, while the
		/// axis labels shown are the first chart's.
		/// </summary>
		public void DrawGroupedChart(ChartObject chart, Graphics g, RectangleF rectChart, int titlePosition)
		{
			g.SetClip(rectChartArea);

			DrawLines(g, chart, rectChartPlot);
		}

		public void DrawLines(Graphics g, ChartObject chart, RectangleF rectChart)
		{
			// The container restores the caller's clip when EndContainer runs.
			GraphicsContainer container = g.BeginContainer();
			RectangleF r = new RectangleF(rectChart.Location, rectChart.Size);
			r.Inflate(new System.Drawing.Size(2, 2));
			g.SetClip(r);

			PointF oldPoint = new PointF(0, 0);
			PointF newPoint = new PointF(0, 0);

			Point iOldPoint = new Point(0, 0);
			Point iNewPoint = new Point(0, 0);
			Point iOldOldPoint = new Point(0, 0);
			Point iOldNewPoint = new Point(0, 0);

			// do lines
			foreach (DataSeries d in chart.ChartData.DataSeriesList)
			{
				if (d.LineStyle.IsVisible)
				{
					Pen penData;

					if (chart.Selected)
					{
						penData = new Pen(d.LineStyle.LineColor, d.LineStyle.Thickness);
					}
					else
					{
						penData = new Pen(d.LineStyle.LineColor, d.LineStyle.Thickness);
					}
					penData.DashStyle = d.LineStyle.Pattern;

					// Segments run from point i-1 to point i. The loop stops once a segment starts
					// right of the window and draws only segments ending right of its left edge,
					// which relies on ascending X.
					for (int i = 1; i < d.PointList.Count; i++)
					{
						if (d.PointList[i - 1].X > plotMaxX)
							break;

						if (d.PointList[i].X > plotMinX)
						{
							// A disabled chart draws nothing but still gets its cursor value
							// below.
							if (chart.ChartEnabled)
							{
								iOldOldPoint.X = (int)oldPoint.X;
								iOldOldPoint.Y = (int)oldPoint.Y;
								iOldNewPoint.X = (int)newPoint.X;
								iOldNewPoint.Y = (int)newPoint.Y;

								oldPoint = Point2D(chart.YLimMin, chart.YLimMax, d.PointList[i - 1], rectChart);
								newPoint = Point2D(chart.YLimMin, chart.YLimMax, d.PointList[i], rectChart);

								iOldPoint.X = (int)oldPoint.X;
								iOldPoint.Y = (int)oldPoint.Y;
								iNewPoint.X = (int)newPoint.X;
								iNewPoint.Y = (int)newPoint.Y;

								// A segment is skipped only when both of its ends land on the same
								// whole pixels as the previous segment's ends, which thins dense
								// data.
								if ((iOldOldPoint != iOldPoint) || (iOldNewPoint != iNewPoint))
									g.DrawLine(penData, oldPoint, newPoint);
							}
						}

						// interpolate the value at the cursor position
						if ((cursorPosition >= d.PointList[i - 1].X) && (cursorPosition <= d.PointList[i].X))
						{
							// Every visible series containing the cursor writes the value, so the
							// last such series in the list sets it.
							chart.CursorDataValue = Interpolation(cursorPosition, d.PointList[i-1].X, d.PointList[i].X,
								d.PointList[i-1].Y, d.PointList[i].Y, chart.YTickDecimalPlaces);
						}
					}
					penData.Dispose();
				}
			}
			g.EndContainer(container);
		}

		private void SetPlotArea()
		{
			// The plot area is the chart area inset by 1 pixel at top and left, with controlHeight
			// taken from its width and controlHeight + 2 taken from its height.
			rectPlotArea.Y = rectChartArea.Y + 1;
			rectPlotArea.Height = rectChartArea.Height - controlHeight - 2;
			rectPlotArea.X = rectChartArea.X + 1;
			rectPlotArea.Width = rectChartArea.Width - controlHeight;
		}

		// keep values in integer domain to be accurate
		private void SetHorizontalScroll()
		{
			this.hScrollUpdateInProgress = true;
			try
			{
				// Scroll units are thousandths of an axis unit: span 20 gives Maximum 20000, and a
				// visible window of 5 gives LargeChange 5000 for the thumb and SmallChange 500. A
				// span of 0 or less collapses the bar to a single position.
				int axisMaxIntegerTimes1000 = (int) ((axisMaxX - axisMinX) * 1000);
				int plotRangeIntegerTimes1000 = (int) ((plotMaxX - plotMinX) * 1000);

				int smallChange = plotRangeIntegerTimes1000 / 10;

				if (smallChange <= 0)
					smallChange = 1;

				if (axisMaxIntegerTimes1000 <= 0)
				{
					hScrollBar.Maximum = 0;
					hScrollBar.LargeChange = 1;
					hScrollBar.SmallChange = 0;
					hScrollBar.Value = 0;
				}
				else
				{
					hScrollBar.Maximum = axisMaxIntegerTimes1000;
					hScrollBar.LargeChange = plotRangeIntegerTimes1000;
					hScrollBar.SmallChange = smallChange;
				}
			}
			finally
			{
				this.hScrollUpdateInProgress = false;
			}
		}

		/// <summary>
		/// Maps an axis point to pixels in pArea, using the current window for X and yMin to yMax
		/// for Y. Y is clamped first so out-of-range values sit on the plot edge; X is not clamped.
		/// Window 0 to 10 over X 80, width 400, puts 2.5 at 180; limits 0 to 4 over bottom 300,
		/// height 200, put 1 at 250.
		/// </summary>
		private PointF Point2D(float yMin, float yMax, PointF pt, RectangleF pArea)
		{
			PointF ptNew = new PointF();

			if (pt.Y < yMin)
				pt.Y = yMin;
			else if (pt.Y > yMax)
				pt.Y = yMax;

			ptNew.X = pArea.X + (pt.X - plotMinX) * pArea.Width / (plotMaxX - plotMinX);
			ptNew.Y = pArea.Bottom - (pt.Y - yMin) * pArea.Height / (yMax - yMin);

			return ptNew;
		}

		private float Interpolation(float xAxisCurrentValue, float xAxisMinimumValue, float xAxisMaximumValue,
			float yAxisMinimumValue, float yAxisMaximumValue, int decimalPlaces)
		{
			// Straight-line value between two points, rounded to decimalPlaces: X 1.5 between (1,
			// 2) and (2, 4) gives 3.
			float result = (yAxisMinimumValue + (xAxisCurrentValue - xAxisMinimumValue) *
							((yAxisMaximumValue - yAxisMinimumValue) /
							(xAxisMaximumValue - xAxisMinimumValue)));

			result = (float) Math.Round(result, decimalPlaces);
			return result;
		}
	}
}
