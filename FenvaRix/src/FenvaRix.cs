/*
 * A Windows Forms user control that draws a line chart into its own client area, with an optional
 * border, a main title, titles for both axes, grid lines, tick marks with labels, and the data
 * series held by a ChartObject. Each paint runs a fixed sequence of steps. DrawBackGroundAndBorder
 * first rebuilds rectPlotArea and rectGraphArea from the client size. The three title methods then
 * shrink rectGraphArea to make room for their text. DrawChart and DrawLines finally draw grid,
 * ticks and data into the area that is left. The X range and tick spacing live in fields of this
 * control, while the Y range, tick spacing and label format are read from and written to the
 * ChartObject.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using DataChartControl;

namespace FenvaRix
{
    public partial class FenvaRix : UserControl
    {
        /// <summary>
        /// Holds the Y limits, the Y tick settings and the data series list; the Y-Axis properties
        /// and both drawing passes read it.
        /// </summary>
        ChartObject _Chart = new ChartObject("Chart");

        Font _TickFont = new Font("Microsoft Sans Serif", 9, FontStyle.Regular);

        /// <summary>
        /// Border pen colour and width in pixels; a width of 0 suppresses the border and its extra
        /// inset.
        /// </summary>
        Color _BorderColor = Color.Red;
        int _BorderWidth = 1;

        /// <summary>
        /// Pixel gaps between the bordered plot area and the grid rectangle;
        /// DrawBackGroundAndBorder subtracts them when it rebuilds rectGraphArea.
        /// </summary>
        int _GridLeftMargin = 80;
        int _GridRightMargin = 20;
        int _GridTopMargin = 10;
        int _GridBottomMargin = 20;

        /// <summary>
        /// X axis limits in data units as set through AxisMinX and AxisMaxX; both start at 0.
        /// </summary>
        float _AxisMinX;
        float _AxisMaxX;

        /// <summary>
        /// Working X range used by Point2D, the tick loops and DrawLines; SetPlotRange copies it
        /// from the axis limits.
        /// </summary>
        float _PlotMinX;
        float _PlotMaxX;
        float _PlotRange;

        /// <summary>
        /// X spacing between ticks and grid lines in data units, kept above zero by the AxisTickX
        /// setter.
        /// </summary>
        float _AxisTickX = 0.01F;
        int _DecimalPlaceAxisX;
        /// <summary>
        /// Numeric format string for X tick labels, rebuilt whenever DecimalPlaceAxisX is set.
        /// </summary>
        string _FormatAxisX = "0.";

        /// <summary>
        /// _IsYGrid draws the lines at each X tick and _IsXGrid the lines at each Y tick, as seen
        /// in DrawChart.
        /// </summary>
        bool _IsXGrid = true;
        bool _IsYGrid = true;

        Color _TitleColor = Color.Black;
        Font _FontTitle = new Font("Arial", 10);
        string _TitleText = "Graph";
        bool _ShowTitle = true;

        Color _TitleColorY_Axis = Color.Black;
        Font _TitleFontY_Axis = new Font("Arial", 10);
        string _TitleTextY_Axis = "Graph Y-Axis";
        bool _ShowTitleY_Axis = true;
        int _TitlePaddingY_Axis = 4;

        Color _TitleColorX_Axis = Color.Black;
        Font _TitleFontX_Axis = new Font("Arial", 10);
        string _TitleTextX_Axis = "Graph X-Axis";
        bool _ShowTitleX_Axis = true;
        int _TitlePaddingX_Axis = 4;

        Color _GridLineColor = Color.Gray;
        int _GridLineWidth = 1;

        /// <summary>
        /// Shared layout state: rebuilt at the start of every paint and then shrunk step by step by
        /// the title methods, so its value depends on the order of calls in OnPaint.
        /// </summary>
        Rectangle rectPlotArea = new Rectangle();
        Rectangle rectGraphArea = new Rectangle();
        public FenvaRix()
        {
            // Opaque and AllPaintingInWmPaint leave all background work to OnPaint, and
            // OptimizedDoubleBuffer makes the frame appear only once it is complete.
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.SupportsTransparentBackColor, false);
            this.SetStyle(ControlStyles.Opaque, true);
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            this.AutoScaleMode = AutoScaleMode.None;
            InitializeComponent();

            // Sets up the working X range from the axis fields, which are both still 0 at this
            // point.
            _PlotMinX = _AxisMinX;
            _PlotMaxX = _AxisMaxX;
            _PlotRange = _AxisMaxX - _AxisMinX;
        }

        #region > Property <

        /// <summary>
        /// Read-only; callers change series and Y settings on the returned object directly, and
        /// such changes do not call Invalidate here.
        /// </summary>
        [Category("Chart")]
        [Description("Chart object")]
        public ChartObject Chart
        {
            get { return _Chart; }
        }

        [Category("Chart")]
        [Description("Chart tick font")]
        public Font TickFont
        {
            get { return _TickFont; }
            set { _TickFont = value; Invalidate(); }
        }

        [Category("Border")]
        [Description("Border color")]
        public Color BorderColor
        {
            get { return _BorderColor; }
            set { _BorderColor = value; Invalidate(); }
        }

        [Category("Border")]
        [Description("Border width")]
        public int BorderWidth
        {
            get { return _BorderWidth; }
            set { _BorderWidth = value; Invalidate(); }
        }

        #region 좌표축 설정


        #region > Grid Margin <

        [Category("Grid Margin")]
        [Description("Grid left margin")]
        public int GridLeftMargin
        {
            get { return _GridLeftMargin; }
            set { _GridLeftMargin = value; Invalidate(); }
        }

        [Category("Grid Margin")]
        [Description("Grid right margin")]
        public int GridRightMargin
        {
            get { return _GridRightMargin; }
            set { _GridRightMargin = value; Invalidate(); }
        }

        [Category("Grid Margin")]
        [Description("Grid top margin")]
        public int GridTopMargin
        {
            get { return _GridTopMargin; }
            set { _GridTopMargin = value; Invalidate(); }
        }

        [Category("Grid Margin")]
        [Description("Grid bottom margin")]
        public int GridBottomMargin
        {
            get { return _GridBottomMargin; }
            set { _GridBottomMargin = value; Invalidate(); }
        }

        #endregion

        #region > X-Axis <

        /// <summary>
        /// Each X limit setter refreshes the working range before repainting, so Point2D and the
        /// tick loops never use stale limits.
        /// </summary>
        [Category("X-Axis")]
        [Description("X-Axis minimum value")]
        public float AxisMinX
        {
            get { return _AxisMinX; }
            set 
            {
                _AxisMinX = value;
                SetPlotRange();
                Invalidate(); 
            }
        }

        [Category("X-Axis")]
        [Description("X-Axis maximum value")]
        public float AxisMaxX
        {
            get { return _AxisMaxX; }
            set 
            { 
                _AxisMaxX = value;
                SetPlotRange();
                Invalidate(); 
            }
        }

        [Category("X-Axis")]
        [Description("X-Axis tick, grid line sapcing")]
        public float AxisTickX
        {
            get { return _AxisTickX; }
            set 
            { 
                _AxisTickX = value;
                // A zero or negative tick would stop the X tick loops in DrawChart from advancing,
                // so it is replaced with 0.01.
                if (_AxisTickX <= 0) _AxisTickX = 0.01F;
                Invalidate();
            }
        }

        [Category("X-Axis")]
        [Description("X-Axis decimal place")]
        public int DecimalPlaceAxisX
        {
            get { return _DecimalPlaceAxisX; }
            set
            {
                _DecimalPlaceAxisX = value;
                if (_DecimalPlaceAxisX < 0) _DecimalPlaceAxisX = 0;
                else if (_DecimalPlaceAxisX > 10) _DecimalPlaceAxisX = 10;
                // Builds the label format as "0." followed by one zero per decimal place, e.g. 3
                // gives "0.000".
                _FormatAxisX = "0." + new string('0', _DecimalPlaceAxisX);
                Invalidate();
            }
        }

        [Category("X-Axis")]
        [Description("X-Axis grid on/off")]
        public bool ShowXGrid
        {
            get { return _IsXGrid; }
            set { _IsXGrid = value; Invalidate(); }
        }


        #endregion

        #region > Y-Axis <

        /// <summary>
        /// The Y properties do not keep their own fields; they read and write the ChartObject,
        /// which DrawChart and DrawLines use for scaling.
        /// </summary>
        [Category("Y-Axis")]
        [Description("Y-Axis minimum value")]
        public float AxisMinY
        {
            get { return _Chart.YLimMin; }
            set { _Chart.YLimMin = value; Invalidate(); }
        }

        [Category("Y-Axis")]
        [Description("Y-Axis maximum value")]
        public float AxisMaxY
        {
            get { return _Chart.YLimMax; }
            set { _Chart.YLimMax = value; Invalidate(); }
        }

        [Category("Y-Axis")]
        [Description("Y-Axis tick, grid line spacing")]
        public float AxisTickY
        {
            get { return _Chart.YTick; }
            set { _Chart.YTick = value; Invalidate(); }
        }

        [Category("Y-Axis")]
        [Description("Y-Axis decimal place")]
        public int DecimalPlaceAxisY
        {
            get { return _Chart.YTickDecimalPlaces; }
            set
            {
                // Clamped to 0..10 like the X axis; the Y labels are written with YTickFormat.
                _Chart.YTickDecimalPlaces = Math.Max(0, Math.Min(10, value));
                _Chart.YTickFormat = "0." + new string('0', _Chart.YTickDecimalPlaces);
                Invalidate();
            }
        }

        [Category("Y-Axis")]
        [Description("Y-Axis grid on/off")]
        public bool ShowYGrid
        {
            get { return _IsYGrid; }
            set { _IsYGrid = value; Invalidate(); }
        }

        #endregion

        #endregion

        #region > Main Title <

        [Category("Title")]
        [Description("Title color")]
        public Color TitleColor
        {
            get { return _TitleColor; }
            set { _TitleColor = value; Invalidate(); }
        }

        [Category("Title")]
        [Description("Title font")]
        public Font TitleFont
        {
            get { return _FontTitle; }
            set { _FontTitle = value; Invalidate(); }
        }

        [Category("Title")]
        [Description("Title text")]
        public string TitleText
        {
            get { return _TitleText; }
            set { _TitleText = value; Invalidate(); }
        }

        [Category("Title")]
        [Description("Show title")]
        public bool ShowTitle
        {
            get { return _ShowTitle; }
            set { _ShowTitle = value; Invalidate(); }
        }

        #endregion

        #region > Y-Axis Title <

        [Category("Title Y-Axis")]
        [Description("Y-Axis title color")]
        public Color TitleColorY_Axis
        {
            get { return _TitleColorY_Axis; }
            set { _TitleColorY_Axis = value; Invalidate(); }
        }

        [Category("Title Y-Axis")]
        [Description("Y-Axis title font")]
        public Font TitleFontY_Axis
        {
            get { return _TitleFontY_Axis; }
            set { _TitleFontY_Axis = value; Invalidate(); }
        }

        [Category("Title Y-Axis")]
        [Description("Y-Axis title text")]
        public string TitleTextY_Axis
        {
            get { return _TitleTextY_Axis; }
            set { _TitleTextY_Axis = value; Invalidate(); }
        }

        [Category("Title Y-Axis")]
        [Description("Show Y-Axis title")]
        public bool ShowTitleY_Axis
        {
            get { return _ShowTitleY_Axis; }
            set { _ShowTitleY_Axis = value; Invalidate(); }
        }

        [Category("Title Y-Axis")]
        [Description("Padding Y-Axis title")]
        public int TitlePaddingY_Axis
        {
            // Pixel gap added beyond the width of the vertical Y title before the grid begins.
            get { return _TitlePaddingY_Axis; }
            set { _TitlePaddingY_Axis = value; Invalidate(); }
        }

        #endregion

        #region > X-Axis Title <

        [Category("Title X-Axis")]
        [Description("X-Axis title color")]
        public Color TitleColorX_Axis
        {
            get { return _TitleColorX_Axis; }
            set { _TitleColorX_Axis = value; Invalidate(); }
        }

        [Category("Title X-Axis")]
        [Description("X-Axis title font")]
        public Font TitleFontX_Axis
        {
            get { return _TitleFontX_Axis; }
            set { _TitleFontX_Axis = value; Invalidate(); }
        }

        [Category("Title X-Axis")]
        [Description("X-Axis title text")]
        public string TitleTextX_Axis
        {
            get { return _TitleTextX_Axis; }
            set { _TitleTextX_Axis = value; Invalidate(); }
        }

        [Category("Title X-Axis")]
        [Description("Show X-Axis title")]
        public bool ShowTitleX_Axis
        {
            get { return _ShowTitleX_Axis; }
            set { _ShowTitleX_Axis = value; Invalidate(); }
        }

        [Category("Title X-Axis")]
        [Description("Padding X-Axis title")]
        public int TitlePaddingX_Axis
        {
            // Extra pixels taken from the bottom of the grid after the X title's own height.
            get { return _TitlePaddingX_Axis; }
            set { _TitlePaddingX_Axis = value; Invalidate(); }
        }

        #endregion

        [Category("Grid Line")]
        [Description("Grid line color")]
        public Color GridLineColor
        {
            get
            {
                return _GridLineColor;
            }
            set
            {
                _GridLineColor = value;
                Invalidate();
            }
        }

        [Category("Grid Line")]
        [Description("Grid line width")]
        public int GridLineWidth
        {
            get
            {
                return _GridLineWidth;
            }
            set
            {
                _GridLineWidth = value;
                Invalidate();
            }
        }

        #endregion

        #region > Method <

        /// <summary>
        /// Called by both X limit setters; it copies the axis limits into the working X range.
        /// </summary>
        void SetPlotRange()
        {
            _PlotMinX = _AxisMinX;
            _PlotMaxX = _AxisMaxX;
            _PlotRange = _AxisMaxX - _AxisMinX;
        }

        #endregion

        #region > Event <

        /// <summary>
        /// Left empty because DrawBackGroundAndBorder clears the whole surface with BackColor at
        /// the start of OnPaint.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
            #region No background draw, Flick free
            // background drawing process removed for draw screen fast and flick free
            #endregion
        }

        /// <summary>
        /// The steps must run in this order: the border step resets both rectangles, each title
        /// step then shrinks rectGraphArea, and only after that do the grid, ticks and lines use
        /// it.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // Any exception thrown while drawing is swallowed, so a failure leaves a partly drawn
            // frame with no error raised.
            try
            {
                Graphics g = e.Graphics;
                g.CompositingQuality = CompositingQuality.HighSpeed;
                g.SmoothingMode = SmoothingMode.None;
                g.InterpolationMode = InterpolationMode.Default;

                #region Chart Drawing
                // background drawing and border drawing
                DrawBackGroundAndBorder(g);

                // Title drawing
                DrawGraphTitle(g);

                // Y-Axis title drawing
                DrawYaxisTitle(g);

                // X-Axis title drawing
                DrawXaxisTitle(g);

                // X-Axis, Y-Axis tick, grid line drawing
                DrawChart(g);

                // Draw to chart data line, with chart data series each line style setting
                DrawLines(g, _Chart, rectGraphArea);
                #endregion
            }
            catch
            {
                // ignore exception
            }
        }

        /// <summary>
        /// Clears the surface and computes rectPlotArea, the border box, and rectGraphArea, the
        /// grid box inside the margins; with a border it draws it and then insets both boxes again.
        /// </summary>
        private void DrawBackGroundAndBorder(Graphics g)
        {
            #region No Flick

            // reset graphic data
            g.Clear(this.BackColor);

            // Border to drawing zone
            // GDI+ domain, pen position in Center top left, 
            // GDI domain, pen position in Right bottom

            rectPlotArea.X = this.ClientRectangle.X;
            // GDI+ centres a pen on the rectangle edge, so the rectangle is moved in by half the
            // pen width and shrunk by the whole width; with integer division a width of 3 gives an
            // offset of 1 and a width reduction of 3.
            rectPlotArea.X += _BorderWidth / 2;                           // Border width / 2
            rectPlotArea.Y = this.ClientRectangle.Y;
            rectPlotArea.Y += _BorderWidth / 2;
            rectPlotArea.Width = this.ClientRectangle.Width;
            rectPlotArea.Width -= _BorderWidth;                         // Border width
            rectPlotArea.Height = this.ClientRectangle.Height;
            rectPlotArea.Height -= _BorderWidth;

            // This first graph area is the final one when the border width is 0, because of the
            // early return below.
            rectGraphArea.X = rectPlotArea.X + _GridLeftMargin;
            rectGraphArea.Y = rectPlotArea.Y + _GridTopMargin;
            rectGraphArea.Width = rectPlotArea.Width - _GridLeftMargin - _GridRightMargin;
            rectGraphArea.Height = rectPlotArea.Height - _GridTopMargin - _GridBottomMargin;

            // border pen width is zero, drawing is terminated.
            if (_BorderWidth == 0) return;

            // The pen is created here and disposed at the end of the method, after the rectangles
            // are recalculated.
            Pen borderPen = new Pen(_BorderColor, _BorderWidth);
            g.DrawRectangle(borderPen, rectPlotArea);

            // Moves the plot area inside the drawn stroke; with width 1 and a 200 px client, X
            // goes 0 to 1 and Width 199 to 197.
            rectPlotArea.X += _BorderWidth / 2 + 1;
            rectPlotArea.Y += _BorderWidth / 2 + 1;
            rectPlotArea.Width -= _BorderWidth + 1;
            rectPlotArea.Height -= _BorderWidth + 1;

            rectGraphArea.X = rectPlotArea.X + _GridLeftMargin;
            rectGraphArea.Y = rectPlotArea.Y + _GridTopMargin;
            rectGraphArea.Width = rectPlotArea.Width - _GridLeftMargin - _GridRightMargin;
            rectGraphArea.Height = rectPlotArea.Height - _GridTopMargin - _GridBottomMargin;

            // Rebuilding the graph area from the inset plot area keeps the margins measured from
            // the inner edge of the border.
            borderPen.Dispose();

            #endregion
        }

        /// <summary>
        /// Draws the main title centred at the top and moves the graph area's top down by the text
        /// height plus 2 px.
        /// </summary>
        private void DrawGraphTitle(Graphics g)
        {
            // show graph title
            if (!_ShowTitle) return;
            if (_TitleText == null) return;

            Brush fontBrush = new SolidBrush(_TitleColor);
            // Title point, title string center at center top
            SizeF textSize = g.MeasureString(_TitleText, _FontTitle, rectPlotArea.Width);
            // The horizontal centre is half the plot width minus half the measured text width;
            // Width / 2 is integer division.
            PointF pt = new PointF((rectPlotArea.Width / 2 - textSize.Width / 2), (rectPlotArea.Y + 2));

            // Draw title string
            g.DrawString(_TitleText, _FontTitle, fontBrush, new PointF(pt.X, pt.Y));

            // reference outer variable
            rectGraphArea.Y += (int)textSize.Height + 2;
            // Top and height change by the same amount, so the bottom edge of the graph area stays
            // where it was.
            rectGraphArea.Height -= (int)textSize.Height + 2;

            fontBrush.Dispose();
        }

        /// <summary>
        /// Draws the Y title as vertical text down the left side and moves the graph area right by
        /// the text's thickness plus TitlePaddingY_Axis.
        /// </summary>
        private void DrawYaxisTitle(Graphics g)
        {
            // show Y-Axis title
            if (!_ShowTitleY_Axis) return;
            if (_TitleTextY_Axis == null) return;

            Brush fontBrush = new SolidBrush(_TitleColorY_Axis);
            // DirectionVertical turns the text, so the measured Width becomes its vertical extent
            // and the measured Height its horizontal thickness.
            StringFormat sf = new StringFormat(StringFormatFlags.DirectionVertical);
            // Title point, title string center at center left
            SizeF textSize = g.MeasureString(_TitleTextY_Axis, _TitleFontY_Axis, rectPlotArea.Height);
            // The text is centred vertically with half its measured Width, because that width is
            // its length once it is turned.
            PointF pt = new PointF(rectPlotArea.X, (rectPlotArea.Height / 2 - textSize.Width / 2));

            // Draw vertical string
            g.DrawString(_TitleTextY_Axis, _TitleFontY_Axis, fontBrush, new PointF(pt.X, pt.Y), sf);

            // reference outer variable
            rectGraphArea.X += (int)textSize.Height + _TitlePaddingY_Axis;
            // The left edge moves right by the same amount the width shrinks, so the right edge
            // stays put.
            rectGraphArea.Width -= (int)textSize.Height + _TitlePaddingY_Axis;

            fontBrush.Dispose();
            sf.Dispose();
        }

        /// <summary>
        /// Places the X title at the bottom of the plot area and raises the graph area's bottom by
        /// the text height plus TitlePaddingX_Axis.
        /// </summary>
        private void DrawXaxisTitle(Graphics g)
        {
            if (_ShowTitleX_Axis == false) return;

            if (_TitleTextX_Axis == null) return;

            Brush fontBrush = new SolidBrush(_TitleColorX_Axis);
            // X-Axis string size
            SizeF textSize = g.MeasureString(_TitleTextX_Axis, _TitleFontX_Axis, rectPlotArea.Width);

            // reference outer variable
            rectGraphArea.Height -= (int)textSize.Height;

            // Title point, title string center at center bottom
            PointF pt = new PointF((rectPlotArea.Width / 2 - textSize.Width / 2), (rectPlotArea.Height - textSize.Height));

            // Draw Title
            g.DrawString(_TitleTextX_Axis, _TitleFontX_Axis, fontBrush, new PointF(pt.X, pt.Y));

            // reference outer variable
            rectGraphArea.Height -= _TitlePaddingX_Axis;

            // Only the graph height changes here; its top and left come from the earlier steps.
            fontBrush.Dispose();
        }

        /// <summary>
        /// Draws the grid frame, the optional grid lines, and the ticks with labels along the
        /// bottom and left edges of rectGraphArea, all converted to pixels with Point2D.
        /// </summary>
        private void DrawChart(Graphics g)
        {
            // X-Axis tick, grid line loop end referance variable = more than x don't exist
            float x;

            // Y-Axis tick, grid line loop end reference variable = more than y don't exist
            float y;

            // Grid line pen
            Pen grayPen = new Pen(_GridLineColor, _GridLineWidth);

            // Tick font draw brush 
            SolidBrush SolidBrushblack = new SolidBrush(Color.Black);

            // graph drawing region, in case the not grid setting, draw rectangle line.
            g.DrawRectangle(grayPen, rectGraphArea);

            // charHeight, used to center the Y-Axis tick labels
            SizeF charHeight = g.MeasureString("A", _TickFont);

            #region Horizontal Processing
            // Grid lines start at n = 1 and stop a thousandth of a tick short of the maximum, so
            // they skip both edges that the frame already draws; for X 0..1 with tick 0.25 this
            // gives lines at 0.25, 0.5 and 0.75.
            if(_IsYGrid == true)
            {
                // ** x variable range. x is axis x not pixel. **
                // _AxisMinX < x < _AxisMaxX
                for (int n = 1; (x = _PlotMinX + n * _AxisTickX) < _PlotMaxX - _AxisTickX / 1000; n++)
                    g.DrawLine(grayPen, Point2D(_Chart.YLimMin, _Chart.YLimMax, new PointF(x, _Chart.YLimMin), rectGraphArea),
                                        Point2D(_Chart.YLimMin, _Chart.YLimMax, new PointF(x, _Chart.YLimMax), rectGraphArea));
            }

            // vertical processing
            if (_IsXGrid == true)
            {
                // The same rule applied to Y; YTick is not range-checked here, so this loop relies
                // on a positive YTick in the ChartObject.
                for (int n = 1; (y = _Chart.YLimMin + n * _Chart.YTick) < _Chart.YLimMax - _Chart.YTick / 1000; n++)
                    g.DrawLine(grayPen, Point2D(_Chart.YLimMin, _Chart.YLimMax, new PointF(_PlotMinX, y), rectGraphArea),
                                        Point2D(_Chart.YLimMin, _Chart.YLimMax, new PointF(_PlotMaxX, y), rectGraphArea));
            }
            #endregion

            #region Draw X Axis Tick
            // draw each tick; each is counted from the minimum, not summed, so float error neither
            // loses the last tick nor stalls the loop where adding the tick no longer changes x
            for (int n = 0; (x = _PlotMinX + n * _AxisTickX) <= _PlotMaxX + _AxisTickX / 1000; n++)
            {
                // Convert data point to screen point
                PointF yxAxisLinePt = Point2D(_Chart.YLimMin, _Chart.YLimMax, new PointF(x, _Chart.YLimMin), rectGraphArea);

                // Draw axis tick
                g.DrawLine(Pens.Black, yxAxisLinePt, new PointF(yxAxisLinePt.X, yxAxisLinePt.Y + 5));

                // Write the tick value
                StringFormat sf = new StringFormat();
                // With Far alignment the text ends at the given point, so placing the point half a
                // label width right of the tick centres the label under the tick.
                sf.Alignment = StringAlignment.Far;
                // Each X label is measured so it can be centred; with X 0..1 and tick 0.25 the
                // labels are 0, 0.25, 0.5, 0.75 and 1, because the loop includes the maximum
                // within a thousandth of a tick.
                SizeF tickFontSize = g.MeasureString(x.ToString(_FormatAxisX), _TickFont);
                g.DrawString(x.ToString(_FormatAxisX), _TickFont, SolidBrushblack, new PointF((yxAxisLinePt.X + tickFontSize.Width / 2), yxAxisLinePt.Y + 5), sf);
                sf.Dispose();
            }
            #endregion

            #region Draw Y Axis Tick
            // The Y tick loop runs from YLimMin up to YLimMax inclusive, using the same tolerance
            // as the X ticks.
            for (int n = 0; (y = _Chart.YLimMin + n * _Chart.YTick) <= _Chart.YLimMax + _Chart.YTick / 1000; n++)
            {
                // Convert data point to screen point
                PointF yAxisLinePt = Point2D(_Chart.YLimMin, _Chart.YLimMax, new PointF(_PlotMinX, y), rectGraphArea);

                // Draw axis tick
                g.DrawLine(Pens.Black, yAxisLinePt, new PointF(yAxisLinePt.X - 4, yAxisLinePt.Y));

                // Write the tick value
                StringFormat sf = new StringFormat();
                sf.Alignment = StringAlignment.Far;

                // Far alignment right-aligns each label 3 px left of its tick, and moving it up by
                // half the height of "A" centres it on the tick vertically.
                g.DrawString(y.ToString(_Chart.YTickFormat), _TickFont, SolidBrushblack,
                    new PointF(yAxisLinePt.X - 3, yAxisLinePt.Y - charHeight.Height / 2), sf);
                sf.Dispose();
            }
            #endregion

            // The pen and brush created at the top are released here; Pens.Black is a shared stock
            // pen and is not disposed.
            grayPen.Dispose();
            SolidBrushblack.Dispose();
        }

        /// <summary>
        /// Draws each visible series as line segments between neighbouring points, clipped to
        /// rectChart, using the chart's Y limits and this control's working X range.
        /// </summary>
        public void DrawLines(Graphics g, ChartObject chart, RectangleF rectChart)
        {
            // Set graphics clip to keep data line drawing inside chart area
            GraphicsContainer oldContainer = g.BeginContainer();
            // BeginContainer saves the graphics state, so the clip set here is undone by
            // EndContainer after all series are drawn.
            g.SetClip(rectChart);

            // loop each data series
            foreach (DataSeries cl in chart.ChartData.DataSeriesList)
            {
                // Line visible check
                if (cl.LineStyle.IsVisible)
                {
                    // set each Pen(style) about data series
                    Pen pen = new Pen(cl.LineStyle.LineColor, cl.LineStyle.Thickness);
                    // Each series gets its own pen with its colour, thickness and dash pattern,
                    // and the pen is disposed after that series is drawn.
                    pen.DashStyle = cl.LineStyle.Pattern;
                    
                    // loop for drawing data line by line about data series
                    for (int i = 1; i < cl.PointList.Count; i++)
                    {
                        // Terminate drawing data line with xMaxLimit
                        if (cl.PointList[i - 1].X > _PlotMaxX) break;

                        // The loop stops at the first segment whose start lies beyond _PlotMaxX,
                        // so it only trims the tail correctly when points rise in X; a segment is
                        // skipped when its end is at or left of _PlotMinX, and one that crosses
                        // either edge is drawn and then clipped.
                        PointF pt1;
                        PointF pt2;

                        // In case a point's X value is less than the minimum X limit, don't draw
                        if (cl.PointList[i].X > _PlotMinX)
                        {
                            // Point2D clamps Y to the chart limits but not X, so points outside
                            // the X range map outside rectChart and the clip cuts them off.
                            pt1 = Point2D(chart.YLimMin, chart.YLimMax, cl.PointList[i - 1], rectChart);
                            pt2 = Point2D(chart.YLimMin, chart.YLimMax, cl.PointList[i], rectChart);

                            // Draw data line
                            g.DrawLine(pen, pt1, pt2);
                        }
                    }
                    
                    // pen dispose
                    pen.Dispose();
                }
            }

            // Remove clipping
            g.EndContainer(oldContainer);
        }

        // Convert data point to screen point
        PointF Point2D(float yMin, float yMax, PointF pt, RectangleF pArea)
        {
            // Linear mapping from data units to pixels: X from the working X range onto the area's
            // width, and Y from yMin..yMax onto its height with Y growing upward.
            PointF returnPoint = new PointF();
            // pt is a copy of a struct, so clamping it does not change the caller's point; values
            // beyond the Y limits are drawn on the top or bottom edge.
            if (pt.Y < yMin) pt.Y = yMin;
            else if (pt.Y > yMax) pt.Y = yMax;

            // Drawing region about data point value changed real drawing point
            returnPoint.X = pArea.X + (pt.X - _PlotMinX) * pArea.Width / (_PlotMaxX - _PlotMinX);
            // Example: area X 100, width 200, bottom 150, height 100, X range 0..10, Y 0..50; the
            // point (5, 25) maps to (200, 100).
            returnPoint.Y = pArea.Bottom - (pt.Y - yMin) * pArea.Height / (yMax - yMin);

            return returnPoint;
        }

        #endregion
    }
}
