#region Using Directives

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;

#endregion

[assembly:CLSCompliant(true)]
namespace StripChart{
    #region Event Args
    /// <summary>
    /// A Class for strip chart scroll value change event args
    /// </summary>
    public class ScrollValueChangeEventArgs : EventArgs
    {
        /// <summary>
        /// ScrollValue
        /// </summary>
        public int ScrollValue { get; set; }
        /// <summary>
        /// Set to given data
        /// </summary>
        /// <param name="data"> data</param>
        public ScrollValueChangeEventArgs(int data) { ScrollValue = data; }
    }
    /// <summary>
    /// A Class for strip chart cursor position change event args
    /// </summary>
    public class CursorPositionChangeEventArgs : EventArgs
    {
        /// <summary>
        ///  Position
        /// </summary>
        public int CursorPosition { get; set; }
        /// <summary>
        /// Set to given data
        /// </summary>
        /// <param name="data"> data</param>
        public CursorPositionChangeEventArgs(int data){ CursorPosition = data;  }
    }
    #endregion

    /// <summary>
    /// A custom User Control based on System.Windows.Forms.UserControl class that dispay data as strip chart.
    /// It is also possible to scroll through the strip chart, by default it uses vertical scrollbar
    /// It also display an optional cursor that can be placed in a postion to display the data value at that position on the strip chart
    /// </summary>
    /// <example>
    /// Add some data points and display the strip chart
    /// <code>
    /// float yValue = 0;
    /// while (yValue &lt;= (stripChart1.AxisMaximumY))
    /// {
    ///     // Add data point for series 1
    ///     stripChart1.AddPointSeries1(0, yValue);
    ///     // Add data point for series 1
    ///     stripChart1.AddPointSeries2(0, yValue);
    ///     yValue = yValue + 0.0000322F;
    /// }       
    /// </code>
    /// </example>
    /// 
    /// 
    public class StripChart : UserControl
    {
        #region Variable Declaraction
        #region Private class member variables
        // Required designer variable.
        private System.ComponentModel.IContainer  components = null;
        // Horizontal Scrollbar 
        private HScrollBar hScrollBar;
        // X axis minimum value
        private decimal axisMinimumX;
        // Y axis minimum value
        private decimal axisMinimumY;
        // Decimal place in y axis
        private int decimalPlaceY;
        // Series pointer start.
        private int seriesStartPtr;
        // Auto fill axis upper series.
        private decimal autoFillAxisDataSeries1;
        // Auto fille axis under series
        private decimal autoFillAxisDataSeries2;
        // In strip chart is series 2, under series
        private bool enableSeries2;
        // Enable Scrollbar
        private bool enableScrollBar;
        // Enable cursor
        private bool enableCursor;
        // Current cursor position
        private int cursorPosition;
        // Mouse hit not hit
        private MouseHitStyle mouseHit;
        // X axis increment
        private float xSeriesIncrement;
        // Y axisincrement
        private float ySeriesIncrement;
        // Title1 for series 1
        private string title1;
        // title2 for series 2
        private string title2;
        #endregion

        #region Public class member variables
        #region Axis-X

        /// <summary>
        /// X axis minimum value.
        /// </summary>
        [Category("Axis-X")]
        [Browsable(true)]
        private decimal x_axisStart;
        #endregion

        #endregion



        #region Private class member variables
        // Maximum value for X Axis
        private decimal axisMaximumX = 10;
        // Maximum value for y axis    
        private decimal axisMaximumY = 100;
        // Decimal place in x axis  
        private Int32 decimalPlaceX = 2;
        // String formating for  X AXIS  
        private string stringFormatX = "0.00";
        // String formating for Y axis
        private string stringFormatY = "0";
        // Axis count for x axis
        private Int32 tickCountAxisX = 10;
        // Axis count for y axis
        private int tickCountAxisY = 5;
        // Tick size
        private decimal tickSize = 0.1m;
        // Number of elements between min and max axis in X axis.
        private Int32 numberOfElements = 100;
        // List to hold the series 1 data
        private List<PointF> series1 = new List<PointF>();
        // List to hold the series 2 data
        private List<PointF> series2 = new List<PointF>();
        // Max limits of data elements
        private Int32 maxDataElements = 10000;
        #region Axis-X
        // Auto fill the data on axis x
        private bool autoFillAxisDataX = true;
        #endregion

        // Text on the y axis for series 1
        private string titleSeries1 = "Percentage";
        // Text on the y axis for series 2
        private string titleSeries2 = "Percentage";
        #endregion

        #region Public class member variables
        #region Axis-X
        // Text on the X axis.
        private string titleAxisX = "Time";
        #endregion

        #region Style
        // Autoscale
        private bool enableAutoScaleWidthY = true;
        // width of the y axis
        private int scaleWidthY = 80;
        // Enable Scale in X axis
        private bool enableScaleAxisX = true;
        // Eanble title on X axis
        private bool enableTitleAxisX = true;
        #endregion
        #endregion



        #region Private class member variables
        // Padding value
        private Int32 padding = 2;
        #region Color
        // Grid base line color
        private Color gridBaseLineColor = Color.Black;
        // Grid tick line color
        private Color gridTickLineColor = Color.Gray;
        // Series 1 line color
        private Color series1LineColor = Color.Red;
        // Series 2 line color
        private Color series2LineColor = Color.Blue;
        // Cursor line color;
        private Color cursorColor = Color.LimeGreen;
        // Cursor hit boundery ractangle;
        private RectangleF rectangleCursorHit = new RectangleF();
        // Cursor hit detecte dynamic list
        private List<RectangleF> listCursorMove = new List<RectangleF>();
        #endregion
        /// <summary>
        /// Zoom factor for x axis
        /// </summary>
        private decimal zoomFactor = 10;
        /// <summary>
        /// Hold the title 1 size
        /// </summary>
        private SizeF sizeTitleSeries1 = new SizeF();
        /// <summary>
        /// Hold the title 2 size
        /// </summary>
        private SizeF sizeTitleSeries2 = new SizeF();
        /// <summary>
        /// A rectangle bounderaies that covers the strip chart grid rectangle
        /// </summary>
        private RectangleF rectangleGrid = new RectangleF();
        #endregion
        #endregion

        #region Public class member properties.
        #region Color

        /// <summary>
        /// Gets or Sets the controls background color
        /// </summary>
        public new Color BackColor
        {
            get { return base.BackColor; }
            set
            {
                base.BackColor = value;
                this.Refresh();
            }
        }
        /// <summary>
        /// Gets or sets controls foreground color
        /// </summary>
        public new Color ForeColor
        {
            get { return base.ForeColor; }
            set
            {
                base.ForeColor = value;
                this.Refresh();
            }
        }
        #region Axis
        /// <summary>
        /// Get or Sets the Grid line base color
        /// </summary>
        [Category("Color")]
        [Browsable(true)]
        public Color GridBaseLineColor
        {
            get { return gridBaseLineColor; }
            set
            {
                gridBaseLineColor = value;
                this.Refresh();
            }
        }
        /// <summary>
        /// Get or Sets the Grid line tick line color
        /// </summary>
        [Category("Color")]
        [Browsable(true)]
        public Color GridTickLineColor
        {
            get { return gridTickLineColor; }
            set
            {
                gridTickLineColor = value;
                this.Refresh();
            }
        }
        #endregion

        #region Series
        /// <summary>
        /// Get or Sets the series1 line color
        /// </summary>
        [Category("Color")]
        [Browsable(true)]
        public Color Series1LineColor
        {
            get { return series1LineColor; }
            set
            {
                series1LineColor = value;
                this.Refresh();
            }
        }
        /// <summary>
        /// Get or Sets the series2 line color
        /// </summary>
        [Category("Color")]
        [Browsable(true)]
        public Color Series2LineColor
        {
            get { return series2LineColor; }
            set
            {
                series2LineColor = value;
                this.Refresh();
            }
        }
        #endregion 
        #endregion

        #region Axis-Y
        /// <summary>
        /// Get or Sets y axis minimum value.
        /// </summary>
        [Category("Axis-Y")]
        [Browsable(true)]
        public decimal AxisMinimumY
        {
            get { return axisMinimumY; }
            set
            {
                axisMinimumY = value;
                this.Refresh();
            }
        }
        /// <summary>
        /// Get or Sets y axis maximun value.
        /// </summary>
        [Category("Axis-Y")]
        [Browsable(true)]
        public decimal AxisMaximumY
        {
            get { return axisMaximumY; }
            set
            {
                axisMaximumY = value;
                this.Refresh();
            }
        }
        /// <summary>
        /// Get or Sets decimal  place for y axis label display
        /// </summary>
        [Category("Axis-Y")]
        [Browsable(true)]
        public Int32 DecimalPlaceY
        {
            get { return decimalPlaceY; }
            set
            {
                decimalPlaceY = value;
                stringFormatY = GetFormatString(decimalPlaceY);
                this.Refresh();
            }
        }
        /// <summary>
        /// Get or Sets tick count for y axis
        /// </summary>
        [Category("Axis-Y")]
        [Browsable(true)]
        public Int32 TickCountAxisY
        {
            get { return tickCountAxisY; }
            set
            {
                tickCountAxisY = value;
                this.Refresh();
            }
        }
        /// <summary>
        /// Get or Sets series 1 title
        /// </summary>
        [Category("Axis-Y")]
        [Browsable(true)]
        public string TitleSeries1
        {
            get { return titleSeries1; }
            set
            {
                titleSeries1 = value;
                this.Refresh();
            }
        }
        /// <summary>
        /// Get or sets series 2 title
        /// </summary>
        [Category("Axis-Y")]
        [Browsable(true)]
        public string TitleSeries2
        {
            get { return titleSeries2; }
            set
            {
                titleSeries2 = value;
                this.Refresh();
            }
        }
        /// <summary>
        /// Eanble or Disable series 2 display.
        /// </summary>
        [Category("Axis-Y")]
        [Browsable(true)]
        public bool EnableSeries2
        {
            get { return enableSeries2; }
            set
            {
                enableSeries2 = value;
                this.Refresh();
            }
        }
        #endregion

        #region Axis-X
        /// <summary>
        /// Get or Sets title for x axis
        /// </summary>
        [Category("Axis-X")]
        [Browsable(true)]
        public string TitleAxisX
        {
            get { return titleAxisX; }
            set
            {
                titleAxisX = value;
                this.Refresh();
            }
        }
        /// <summary>
        /// Get or Sets decimal place for x axis label display
        /// </summary>
        [Category("Axis-X")]
        [Browsable(true)]
        public Int32 DecimalPlaceX
        {
            get { return decimalPlaceX; }
            set
            {
                decimalPlaceX = value;
                stringFormatX = GetFormatString(decimalPlaceX);
                this.Refresh();
            }
        }
        /// <summary>
        /// Get or Sets tick size
        /// </summary>
        [Category("Axis-X")]
        [Browsable(true)]
        public decimal TickSize
        {
            get { return tickSize; }
            set 
            {
                tickSize = value;
                Reset();
            }
        }
        /// <summary>
        /// Get or sets x axis minimum
        /// </summary>
        public decimal X_AxisStart
        {
            get { return x_axisStart; }
            set { x_axisStart = value; }
        }
        /// <summary>
        /// Get or Sets Axis count for x axis
        /// </summary>
        [Category("Axis-X")]
        [Browsable(true)]
        public Int32 TickCountAxisX
        {
            get { return tickCountAxisX; }
            set
            {
                tickCountAxisX = value;
                Reset();
            }
        }
        /// <summary>
        /// Get or Sets Number of elements between min and max axis in X axis.
        /// </summary>
        [Category("Axis-X")]
        [Browsable(true)]
        public Int32 NumberOfElements
        {
            get { return numberOfElements; }
            set
            {
                numberOfElements = value;
                Reset();
            }
        }
        /// <summary>
        ///  Get or Sets Auto fill the data on axis x
        /// </summary>
        [Category("Axis-X")]
        [Browsable(true)]
        public bool AutoFillAxisDataX
        {
            get { return autoFillAxisDataX; }
            set
            {
                autoFillAxisDataX = value;
                Reset();
            }
        }
        #endregion

        #region Style
        /// <summary>
        /// Get or Sets Autoscale option for y axis
        /// </summary>
        [Category("Style")]
        [Browsable(true)]
        public bool EnableAutoScaleWidthY
        {
            get { return enableAutoScaleWidthY; }
            set
            {
                enableAutoScaleWidthY = value;
                this.Refresh();
            }
        }
        /// <summary>
        /// Get or Sets width of the y axis
        /// </summary>
        [Category("Style")]
        [Browsable(true)]
        public Int32 ScaleWidthY
        {
            get { return scaleWidthY; }
            set
            {
                scaleWidthY = value;
                this.Refresh();
            }
        }
        /// <summary>
        /// Get or Sets Enable or Disable Scale in X axis
        /// </summary>
        [Category("Style")]
        [Browsable(true)]
        public bool EnableScaleAxisX
        {
            get { return enableScaleAxisX; }
            set
            {
                enableScaleAxisX = value;
                this.Refresh();
            }
        }
        /// <summary>
        /// Get or sets Enable or Disable title on X axis
        /// </summary>
        [Category("Style")]
        [Browsable(true)]
        public bool EnableTitleAxisX
        {
            get { return enableTitleAxisX; }
            set
            {
                enableTitleAxisX = value;
                this.Refresh();
            }
        }
        #endregion

        #region Scrollbar
        /// <summary>
        /// Get or sets Enable or Disable scrollbar option
        /// </summary>
        [Category("Scrollbar")]
        [Browsable(true)]
        public bool EnableScrollBar
        {
            get { return enableScrollBar; }
            set
            {
                enableScrollBar = value;
                if (enableScrollBar)
                {
                    hScrollBar.Visible = true;
                }
                else
                {
                    hScrollBar.Visible = false;
                }
                this.Refresh();
            }
        }
        #endregion

        #region Cursor
        /// <summary>
        /// Get or sets Enable or Disable cursor option
        /// </summary>
        [Category("Cursor")]
        [Browsable(true)]
        public bool EnableCursor
        {
            get { return enableCursor; }
            set
            {
                enableCursor = value;
                this.Refresh();
            }
        }
        /// <summary>
        /// Get or Sets the color of the cursor line
        /// </summary>
        [Category("Cursor")]
        [Browsable(true)]
        public Color CursorColor
        {
            get { return cursorColor; }
            set
            {
                cursorColor = value;
                this.Refresh();
            }
        }
        #endregion
        #endregion

        #region Event
        /// <summary>
        /// Event to notify if scroll bar is moved.
        /// </summary>
        public event EventHandler<ScrollValueChangeEventArgs> ScrollValueChanged;
        protected void OnScrollValueChanged(int data) { var handler = ScrollValueChanged; if (handler != null) handler(this, new ScrollValueChangeEventArgs(data));  }
        /// <summary>
        /// Event to notify if the cursor is moved.
        /// </summary>
        public event EventHandler<CursorPositionChangeEventArgs> CursorPositionChanged;
        protected void OnCursorPositionChanged(int data) { var handler = CursorPositionChanged; if (handler != null) handler(this, new CursorPositionChangeEventArgs(data));  }
        #endregion

        #region Public member function
        /// <summary>
        /// Add a point to strip chart series 1
        /// </summary>
        /// <param name="x">X axis data point</param>
        /// <param name="y">Y axis data point</param>
        public void AddPointSeries1(float x, float y)
        {
            // Points beyond maxDataElements are dropped silently, but the control is still
            // invalidated so a repaint happens.
            if (series1.Count < maxDataElements)
            {
                #region Auto data fill on series 1
                // The first numberOfElements + 1 points fill the visible window; seriesStartPtr
                // stays 0 and the scrollbar is left alone until that many points exist.
                if (series1.Count < numberOfElements + 1)
                {
                    if (autoFillAxisDataX)
                    {
                        // With auto fill the caller's x is ignored and replaced by a running
                        // counter stepping by tickSize, e.g. 0, 0.1, 0.2 with the default tickSize
                        // of 0.1.
                        x = (float)autoFillAxisDataSeries1;
                        autoFillAxisDataSeries1 +=tickSize;
                    }
                    series1.Add(new PointF(x, y));
                }
                #endregion
                #region After data fill scroll the data.
                else
                {
                    if (autoFillAxisDataX)
                    {
                        x = (float)autoFillAxisDataSeries1;
                        autoFillAxisDataSeries1 += tickSize;   
                    }
                    series1.Add(new PointF(x, y));
                    // Start index of the newest full window; with 100 elements and 150 points this
                    // is 150 - 101 = 49, so points 49..149 are shown.
                    seriesStartPtr = series1.Count - (numberOfElements + 1);
                    // Note that the Maximum property sets the LargeChange
                    // property to 10 percent of the total range of the scroll bar.
                    hScrollBar.Maximum = seriesStartPtr;


                    // Set the Value property to the maximum so the scroll bar is positioned
                    // at the bottom of the range.
                    hScrollBar.Value = hScrollBar.Maximum;
                    // When the scroll bar max value is more 5000 the change large change won't work
                    if (hScrollBar.Maximum <= 5000)
                    {
                        // LargeChange is a tenth of the window start, e.g. 400 gives 40, clamped
                        // to at least 1 below.
                        hScrollBar.LargeChange = hScrollBar.Value / 10;
                        if (hScrollBar.LargeChange < 1) hScrollBar.LargeChange = 1;
                    }

                    // The Maximum is raised by LargeChange after Value is set because a
                    // scrollbar's highest reachable Value is Maximum - LargeChange + 1; without it
                    // the thumb could not reach the newest window.
                    hScrollBar.Maximum += hScrollBar.LargeChange;
                }
                #endregion
            }
            // Redraw
            this.Invalidate();
        }
        /// <summary>
        /// Add a point to strip chart series 2
        /// </summary>
        /// <param name="x">X axis data point</param>
        /// <param name="y">Y axis data point</param>
        public void AddPointSeries2(float x, float y)
        {   
            // The limit check uses series1's count, not series2's, so series2 stops growing only
            // when series1 is full.
            if (series1.Count < maxDataElements) 
            {

                // Series 2 keeps its own auto fill counter, so its x values match series 1 only if
                // both series get the same number of points.
                if (autoFillAxisDataX)
                {
                    x = (float)autoFillAxisDataSeries2;
                    autoFillAxisDataSeries2 += tickSize;
                }
                // Series 2 never moves the scrollbar or seriesStartPtr; it is drawn from the same
                // start index as series 1.
                series2.Add(new PointF(x, y));
            }
            // Redraw
            this.Invalidate();

        }
        /// <summary>
        /// Clear the series and scrollbar
        /// </summary>
        public void Reset()
        {
            // Clear the scrollbar and if enabled
            hScrollBar.Minimum = 0;
            // Maximum is set before Value so that Value 0 is within range; setting Value outside
            // Minimum..Maximum throws.
            hScrollBar.Maximum = 0;
            hScrollBar.LargeChange = 10;
            hScrollBar.Value = 0;
         
            // Clear series 
            seriesStartPtr = 0;
            // Both series and the auto fill counters are cleared together so new x values restart
            // at 0 and stay aligned with list indices.
            series1.Clear();
            series2.Clear();         

            // Reset the auto fill data on axis x
            autoFillAxisDataSeries1 = 0;
            autoFillAxisDataSeries2 = 0;

            // Must run after tickSize and numberOfElements are final, since the X maximum is
            // derived from them.
            ResetAxisXMinMax();

            // Position the cursor to center.
            cursorPosition = numberOfElements / 2;

            // Redraw
            this.Invalidate();
        }
        /// <summary>
        /// Scroll the data for given amount 
        /// </summary>
        /// <param name="scroll">Value to scroll the strip chart</param>
        public void ScrollStripChart(Int32 scroll)
        {
            if (series1.Count == 0) { return; }

            // Values above Maximum are ignored rather than clamped; values below zero still reach
            // the scrollbar.
            if (scroll > hScrollBar.Maximum) { return; }

            // Setting Value raises ValueChanged, which updates seriesStartPtr, repaints and fires
            // ScrollValueChanged.
            hScrollBar.Value = scroll;
        }
        /// <summary>
        /// Position the curosor at given value
        /// </summary>
        /// <param name="position">cursor position</param>
        public void CursorPosition(Int32 position)
        {
            if (enableCursor)
            {
                // Position is clamped to 0..numberOfElements, i.e. numberOfElements + 1 slots
                // across the grid; nothing changes while the cursor is disabled.
                if (position < 0)
                {
                    position = 0;
                }
                else if (position > numberOfElements)
                {
                    position = numberOfElements;
                }
                cursorPosition = position;
                this.Refresh();
            }
        }
        #endregion

        #region private utiltiy function
        private void ResetAxisXMinMax()
        {
                // Setup the axis min-max
                axisMinimumX = x_axisStart;
                // Gives a maximum of tickSize * numberOfElements, e.g. 0.1 * 100 = 10; OnPaint
                // recomputes this from the scroll position on every paint.
                axisMaximumX = tickSize * numberOfElements; 
        }
        private string GetFormatString(int dp)
        {
            const string formatBase = "0";
            var dx = formatBase;
            if (dp <= 0) { return dx; }
            dx = dx + ".";
            // Builds "0." followed by dp zeros, e.g. dp 3 gives "0.000"; zero or negative dp gives
            // "0".
            dx = dx.PadRight(2 + dp, '0');
            return dx;
        }
        /// <summary>
        /// Get maximum float value
        /// </summary>
        /// <param name="value1">Value 1</param>
        /// <param name="value2">Value 2</param>
        /// <returns>Maximum float value</returns>
        private float FloatGetMaxValue(float value1, float value2)
        {
            if (value1 >= value2)
            {
                return value1;
            }
            return value2;
        }
        #endregion

        #region Control event
        /// <summary>
        /// Scroll bar value changed event
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">Event args</param>
        private void hScrollBar_ValueChanged(object sender, EventArgs e)
        {
            int scrollValue = hScrollBar.Value;
            // seriesStartPtr must be updated before Refresh so the repaint shows the new window.
            UpdateScroll(scrollValue);
            Refresh();
            // Notify cliend of the scroll value
            OnScrollValueChanged(scrollValue);
        }
        /// <summary>
        /// Update scroll value to seriesStartPtr
        /// </summary>
        /// <param name="scroll">Scroll value</param>
        private void UpdateScroll(Int32 scroll)
        {
            if (scroll < 0)
            {
                scroll = 0;
            }
            else if (scroll > series1.Count - (numberOfElements + 1))
            {
                // Clamped to the start of the newest window; with fewer points than the window
                // this becomes negative.
                scroll = series1.Count - (numberOfElements + 1);
            }
            seriesStartPtr = scroll;
        }
        #endregion

        #region Control config and init and events
        enum MouseHitStyle { None, CursorMove }
        /// <summary>
        /// Constructor
        /// </summary>
        public StripChart()
        {
            // Set the value of the double-buffering style bits to true.
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint, true);
            // Don't paint control background if there is transparency in the control.
            SetStyle(ControlStyles.SupportsTransparentBackColor, false);
            // Opaque skips background erase; OnPaint fills the whole drawing area itself, so the
            // erase is not needed.
            SetStyle(ControlStyles.Opaque, true);
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            // hScrollBar is created here, so Reset and the scrollbar properties must not run
            // before this call.
            InitializeComponent();


            // Auto scaling is off so the fixed pixel layout is not rescaled by font or DPI.
            this.AutoScaleMode = AutoScaleMode.None;
            // Set the decimal place labels for x and y axis
            stringFormatX = GetFormatString(decimalPlaceX);
            stringFormatY = GetFormatString(decimalPlaceY);
            // Reset
            Reset();
        }
        /// <summary>
        /// Dispose
        /// </summary>
        /// <param name="disposing">true or false</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Resize
        /// </summary>
        /// <param name="e">e</param>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            this.Refresh();
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.hScrollBar = new System.Windows.Forms.HScrollBar();
            this.SuspendLayout();
            // 
            // hScrollBar
            // 
            this.hScrollBar.Dock = DockStyle.Bottom;
            this.hScrollBar.Visible = false;
            this.hScrollBar.Location = new System.Drawing.Point(0, 133);
            this.hScrollBar.Name = "hScrollBar";
            this.hScrollBar.Size = new System.Drawing.Size(454, 17);
            this.hScrollBar.TabIndex = 0;
            this.hScrollBar.ValueChanged += new System.EventHandler(this.hScrollBar_ValueChanged);
            // 
            // StripChart
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(hScrollBar);
            this.Name = "StripChart";
            this.Size = new System.Drawing.Size(454, 150);
            this.ResumeLayout(false);
        }
        #endregion
        /// <summary>
        /// Paint to render the strip chart
        /// </summary>
        /// <param name="e">Paint event args</param>
        protected override void OnPaint(PaintEventArgs e)
        {
            #region Resource creation

            // The X range follows the scroll position: from X_AxisStart 0, at start index 49 with
            // tickSize 0.1 the axis shows 4.9 to 14.9 with 100 elements.
            Int32 i = 0;
            #region Handle Auto fill axis data
            // If auto fill data, recalculate the axis ranges
            if (seriesStartPtr == 0)
            {
                // When series pointer is 0, it mean the x axis will displaying minimum do not change this value.
                axisMinimumX = x_axisStart;
            }
            else 
            {
                // xAxis is in middle of scrolling update the axis minimum.
                axisMinimumX = x_axisStart + seriesStartPtr * tickSize;
            }
            // Calculate the axis max
            axisMaximumX = axisMinimumX + numberOfElements * tickSize;
            #endregion
            // Create graphics object
            var graph = e.Graphics;
            // Create Drawing objects
            var gridPenBase = new Pen(gridBaseLineColor, 2);
            var gridPenTickLine = new Pen(gridTickLineColor, 0.2f);
            gridPenTickLine.DashStyle = DashStyle.Dash;
            var penSeries1 = new Pen(series1LineColor, 1);
            var penSeries2 = new Pen(series2LineColor, 1);
            var penCursor = new Pen(cursorColor, 2);
            var brushBackColor = new SolidBrush(BackColor);
            var brushForeColor = new SolidBrush(ForeColor);
            var brushSeries1 = new SolidBrush(series1LineColor);
            var brushSeries2 = new SolidBrush(series2LineColor);
            // Calculate usable drawing area
            var rectangle = this.ClientRectangle;
            // Take scrollbar height into account
            if (enableScrollBar) rectangle.Height -= hScrollBar.Height;
            // Fill client area.
            graph.FillRectangle(brushBackColor, rectangle);
            // Get the string width and height.
            var strYMin = axisMinimumY.ToString(stringFormatY);
            var strYMinSize = graph.MeasureString(strYMin, this.Font);
            var strYMax = axisMaximumY.ToString(stringFormatY);
            var strYMaxSize = graph.MeasureString(strYMax, this.Font);
            var strXMin = axisMinimumX.ToString(stringFormatX);
            var strXMinSize = graph.MeasureString(strXMin, this.Font);
            var strXMax = axisMaximumX.ToString(stringFormatX);
            var strXMaxSize = graph.MeasureString(strXMax, this.Font);
            var strXTitle = titleAxisX;
            var strXTitleSize = graph.MeasureString(strXTitle, this.Font);
            // Calculate the origin of the axis
            var axisStartY = (float)0;
            var axisEndX = (float)0;
            PointF axisOrigin;
            // The label column is either a fixed width or the wider of the min and max Y labels;
            // intermediate labels are not measured.
            if (!enableAutoScaleWidthY)
            {
                axisStartY = scaleWidthY;
            }
            else
            {
                axisStartY = FloatGetMaxValue(strYMinSize.Width, strYMaxSize.Width);
            }
            // The X origin sits above the space reserved for the X labels and, if enabled, the
            // title, with padding between each row.
            if (enableScaleAxisX)
            {
                if (enableTitleAxisX)
                {
                    axisOrigin = new PointF(axisStartY + padding, rectangle.Height - strXTitleSize.Height - strXMinSize.Height - (padding * 3));
                }
                else
                {
                    axisOrigin = new PointF(axisStartY + padding, rectangle.Height - strXMinSize.Height - (padding * 3));
                }
            }
            else
            {
                axisOrigin = new PointF(axisStartY + padding, rectangle.Height - (strYMinSize.Height / 2));
            }
            // Pre calculate the pointer visible series pointer
            var gridStartX = axisOrigin.X;
            // Half the max X label width is kept at the right so the last label, centred on the
            // grid edge, is not clipped.
            var gridEndX = (float)(rectangle.Width - strXMaxSize.Width / 2 - padding);
            var gridStartY = (float)0;
            var gridEndY = axisOrigin.Y;
            #region Calcualte the grid rectangle
            rectangleGrid.X = axisOrigin.X;
            rectangleGrid.Y = axisOrigin.Y;
            rectangleGrid.Width = gridEndX - gridStartX;
            rectangleGrid.Height = gridEndY;
            #endregion
            #region Draw the base grid
            // Setup the base grid rectangle
            graph.DrawLine(gridPenBase, gridStartX, gridEndY, gridStartX, gridStartY); // Y axis
            graph.DrawLine(gridPenBase, gridStartX, gridEndY, rectangle.Width, gridEndY); // X axis
            // Draw the min axis value on the left top
            graph.DrawString(strYMin, this.Font, brushForeColor, new PointF((float)gridStartX - strYMinSize.Width - padding, (float)gridEndY - strYMinSize.Height / 2));
            #endregion
            #region Render Y axis smaller grids
            // Y labels are computed as decimals from the axis range, e.g. 0..100 with 5 ticks
            // gives 20, 40, 60, 80, 100.
            var axisTickSizeY = (Math.Abs(axisMaximumY - axisMinimumY) / tickCountAxisY);
            // Half the max Y label height is left at the top so the top label, centred on its
            // line, fits inside the control.
            var axisTickPixelCountY = (gridEndY - (strYMaxSize.Height / 2)) / tickCountAxisY;
            for (i = 1; i <= tickCountAxisY; i++)
            {
                float yPixel = gridEndY - (i * axisTickPixelCountY);
                decimal yValue = axisMinimumY + i * axisTickSizeY;
                var yStr = yValue.ToString(stringFormatY);
                var yStrSize = graph.MeasureString(yStr, this.Font);
                graph.DrawString(yStr, this.Font, brushForeColor, new PointF((float)gridStartX - yStrSize.Width - padding, (float)yPixel - yStrSize.Height / 2));
                graph.DrawLine(gridPenTickLine, gridStartX, yPixel, rectangle.Width, yPixel);
            }
            #endregion
            #region Draw X axis smaller grids
            if (enableScaleAxisX)
            {
                graph.DrawString(strXMin, this.Font, brushForeColor, new PointF((float)gridStartX - strXMinSize.Width / 2, (float)gridEndY + padding * 3));
            }
            // Each X tick steps by range / tickCountAxisX, e.g. 10 / 10 = 1.0 with defaults.
            var axisTickSizeX = (Math.Abs(axisMaximumX - axisMinimumX) / tickCountAxisX);
            var axisTickAxisPixelCountX = (gridEndX - gridStartX) / tickCountAxisX;           
            for (i = 1; i <= tickCountAxisX; i++)
            {
                float xPixel = gridStartX + i * axisTickAxisPixelCountX;
                decimal xValue =  axisMinimumX + i * axisTickSizeX;
                var xStr = xValue.ToString(stringFormatX);
                var xStrSize = graph.MeasureString(xStr, this.Font);
                if (enableScaleAxisX)
                {
                    graph.DrawString(xStr, this.Font, brushForeColor, new PointF((float)xPixel - xStrSize.Width / 2, gridEndY + padding * 3));
                }
                graph.DrawLine(gridPenTickLine, gridStartX + i * axisTickAxisPixelCountX, gridEndY, gridStartX + i * axisTickAxisPixelCountX, gridStartY);
            }
            #endregion
            #region Draw X axis title
            if (enableScaleAxisX && enableTitleAxisX)
            {
                graph.DrawString(strXTitle, this.Font, brushForeColor, new PointF((float)gridStartX + ((gridEndX - gridStartX) / 2) - (strXTitleSize.Width / 2), rectangle.Height - strXTitleSize.Height));
            }
            #endregion
            #endregion
            #region Plot series 1
            // Calculate the series pixel increments
            xSeriesIncrement = ((float)(gridEndX - gridStartX)) / numberOfElements;
            // Pixels per Y unit; Y values above AxisMinimumY are multiplied by this and measured
            // up from the bottom line.
            ySeriesIncrement = (float)((gridEndY - strYMaxSize.Height / 2) - gridStartY) / (float)(Math.Abs(axisMaximumY - axisMinimumY));
            if (series1.Count > 0)
            {
                // Should plot visible points only.
                var xAxisObserver = 1;
                // Index seriesStartPtr is the leftmost visible point, drawn at the grid's left
                // edge.
                var startY = gridEndY - (series1[seriesStartPtr].Y - (float)axisMinimumY) * ySeriesIncrement;
                var startX = gridStartX;
                // The window's points after the start are drawn, xSeriesIncrement apart; the window
                // keeps numberOfElements + 1 points, so the last one lands at the right edge.
                for (i = seriesStartPtr; i < Math.Min(series1.Count - 1, seriesStartPtr + numberOfElements); i++)
                {
                    var p = series1[i + 1];
                    var endX = (float)gridStartX + xAxisObserver * xSeriesIncrement;
                    var endY = gridEndY - (p.Y - (float)axisMinimumY) * ySeriesIncrement;
                    graph.DrawLine(penSeries1, startX, startY, endX, endY);
                    // Advance the point pointer.
                    startX = endX;
                    startY = endY;
                    xAxisObserver++;
                }
            }
            #endregion
            #region Plot series 2 if enabled            
            if ((series2.Count > seriesStartPtr) && (enableSeries2))
            {
                // Should plot visible points only.
                var counter = 0;
                // Series 2 is indexed from series 1's start pointer, so it is drawn only when it
                // holds more points than that.
                var startY = gridEndY - (series2[seriesStartPtr].Y - (float)axisMinimumY) * ySeriesIncrement;
                var startX = gridStartX;
                for (i = seriesStartPtr; i < Math.Min(series2.Count - 1, seriesStartPtr + numberOfElements); i++)
                {
                    var p = series2[i + 1];
                    var endX = (float)gridStartX + (counter + 1) * xSeriesIncrement;
                    var endY = gridEndY - (p.Y - (float)axisMinimumY) * ySeriesIncrement;
                    graph.DrawLine(penSeries2, startX, startY, endX, endY);
                    // Advance the point pointer.
                    startX = endX;
                    startY = endY;
                    counter++;
                }
               

            }
            #endregion
            #region Plot the cursor
            if (enableCursor)
            {
                var xPointer = (float)gridStartX + (cursorPosition * xSeriesIncrement);
                graph.DrawLine(penCursor, xPointer , gridEndY, xPointer, gridStartY);
                // Setup the hit rectangle
                rectangleCursorHit.X = xPointer - 2;
                rectangleCursorHit.Width = 4;
                rectangleCursorHit.Y = gridStartY;
                rectangleCursorHit.Height = gridEndY - gridStartY;
                // Title string for the till window
                var index = cursorPosition + seriesStartPtr;
                // Display the values in the cursor position
                if ((index < series1.Count) && (series1.Count > 0))
                {
                    title1 = titleSeries1 + "=" + series1[index].Y.ToString(stringFormatY) + ", " + titleAxisX + "=" + series1[index].X.ToString(stringFormatX);
                }
                else
                {
                    title1 = titleSeries1;
                }
                if ((index < series2.Count) && (series2.Count > 0))
                {
                    title2 = titleSeries2 + "=" + series2[index].Y.ToString(stringFormatY) + ", " + titleAxisX + "=" + series2[index].X.ToString(stringFormatX);
                }
                else
                {
                    title2 = titleSeries2;
                }
            }
            else
            {
                // Disable the hit rectangle.
                rectangleCursorHit.X = -1;
                rectangleCursorHit.Y = -1;
                rectangleCursorHit.Width = 0;
                rectangleCursorHit.Height = 0;

                // Title string for the till window.
                title1 = titleSeries1;
                title2 = titleSeries2;
            }
            // Display title for described series name
            sizeTitleSeries1 = graph.MeasureString(title1, this.Font);
            sizeTitleSeries2 = graph.MeasureString(title2, this.Font);
            // A background box is filled behind each title so the plotted lines do not show
            // through the text.
            var rec1 = new RectangleF(gridStartX + 4, gridStartY, sizeTitleSeries1.Width + 4, sizeTitleSeries1.Height + 4);
            graph.FillRectangle(brushBackColor, rec1);
            graph.DrawString(title1, this.Font, brushSeries1, new PointF(gridStartX + 4, gridStartY + 2));
            // Second title for series
            if (enableSeries2)
            {
                // The series 2 title is stacked directly under the series 1 title box.
                var pt2 = new PointF(rec1.X, rec1.Y + rec1.Height);
                var rec2 = new RectangleF(pt2.X, pt2.Y, sizeTitleSeries2.Width + 4, sizeTitleSeries2.Height + 4);
                graph.FillRectangle(brushBackColor, rec2);
                graph.DrawString(title2, this.Font, brushSeries2, new PointF(pt2.X, pt2.Y + 2));
            }
            #endregion
            #region Dispose GUI resources
            gridPenBase.Dispose();
            gridPenTickLine.Dispose();
            penSeries1.Dispose();
            penSeries2.Dispose();
            penCursor.Dispose();
            brushBackColor.Dispose();
            brushForeColor.Dispose();
            brushSeries1.Dispose();
            brushSeries2.Dispose();
            #endregion
        }
        #region Mouse events
        /// <summary>
        /// Mouse move event
        /// </summary>
        /// <param name="e">Event args</param>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            // Hover shape is only updated while not dragging, so the split cursor stays during a
            // drag.
            if (mouseHit == MouseHitStyle.None)
            { 
                CheckMouseCursor(e);
            }
            switch (mouseHit)
            {
                case MouseHitStyle.CursorMove:
                    CursorMove(e);
                    break;
            }
            base.OnMouseMove(e);
        }
        /// <summary>
        /// Mouse down event
        /// </summary>
        /// <param name="e">Event args</param>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // Handle the Set or remove cursor option.
            if (e.Button == MouseButtons.Left)
            {
                // A drag starts only when the press lands inside the cursor hit area computed by
                // the last paint.
                if (rectangleCursorHit.Contains(e.Location))
                {
                    // Move the cursor to mouse position
                    mouseHit = MouseHitStyle.CursorMove;
                }
            } 
        }
      
        /// <summary>
        /// Mouse up event
        /// </summary>
        /// <param name="e">Event args</param>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            this.Cursor = Cursors.Default;
            // Releasing any button ends the drag.
            mouseHit = MouseHitStyle.None;
            base.OnMouseUp(e);
        }
        #endregion
        #region Cursor logic
        /// <summary>
        /// Move the cursor to follow the mouse left button click.
        /// </summary>
        /// <param name="e">Event args</param>
        private void CursorMove(MouseEventArgs e)
        {
            // Calculate the cursor position 
            var mousePositionFactor = ((float)(e.X - rectangleGrid.X))/rectangleGrid.Width;
            // Scaled to slot number, e.g. halfway across 100 elements gives 50.
            cursorPosition = (int)(numberOfElements * mousePositionFactor);
            // Validate the cursor range
            if (cursorPosition < 0)
            {
                cursorPosition = 0;
            }
            else if (cursorPosition > numberOfElements)
            {
                cursorPosition = numberOfElements;
            }
            this.Refresh();
            // Call cursor change event
            OnCursorPositionChanged(cursorPosition);
        }
        /// <summary>
        /// Check if the mouse coordinated is collide with any cursor.
        /// </summary>
        /// <param name="e">Event args</param>
        private void CheckMouseCursor(MouseEventArgs e)
        {
            if (rectangleCursorHit.Contains(e.Location))
            {
                this.Cursor = Cursors.VSplit;
            }
            else
            {
                this.Cursor = Cursors.Default;
            }
        }
        #endregion
        #endregion
    }
}
