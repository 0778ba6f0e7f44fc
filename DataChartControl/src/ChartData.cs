using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace DataChartControl
{
	/// <summary>
	/// The data series of one chart.
	/// </summary>
	public class ChartData
	{
		List<DataSeries> dataSeriesList_ = new List<DataSeries>();
		public List<DataSeries> DataSeriesList
		{
			get { return dataSeriesList_; }
			set { dataSeriesList_ = value; }
		}
	}

	/// <summary>
	/// One line: its points, sorted by X, and how it is drawn.
	/// </summary>
	public class DataSeries
	{
		List<PointF> pointList_ = new List<PointF>();
		public List<PointF> PointList
		{
			get { return pointList_; }
			set { pointList_ = value; }
		}

		LineStyle lineStyle_ = new LineStyle();
		public LineStyle LineStyle
		{
			get { return lineStyle_; }
			set { lineStyle_ = value; }
		}
	}

	public class LineStyle
	{
		public Color LineColor { get; set; } = Color.Black;
		public float Thickness { get; set; } = 1f;
		public DashStyle Pattern { get; set; } = DashStyle.Solid;
		public bool IsVisible { get; set; } = true;
	}

	/// <summary>
	/// An entry of a chart's series index list.
	/// </summary>
	public class SeriesIndex
	{
	}

	/// <summary>
	/// One zoom level: the visible span, the cursor steps (plain, Ctrl, Shift) and the decimal
	/// places the cursor and the scroll position are rounded to.
	/// </summary>
	public class ZoomObject
	{
		public float ZoomTick { get; set; }
		public float ZoomCursorInc { get; set; }
		public float ZoomCursorIncCtrl { get; set; }
		public float ZoomCursorIncShift { get; set; }
		public int ZoomCursorSnap { get; set; }
		public int ZoomScrollSnap { get; set; }
	}
}
