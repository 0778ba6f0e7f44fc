using System.Collections.Generic;
using System.Drawing;

namespace DataChartControl
{
	/// <summary>
	/// This class encompasses the data and the style of the data for the sequence data.
	/// </summary>
	public class ChartObject
	{
		#region Constructors
		/// <summary>
		/// Construct a default object.
		/// </summary>
		public ChartObject()
		{
		}

		/// <summary>
		/// Construct an object with the chart name.
		/// </summary>
		/// <param name="chartName"></param>
		public ChartObject(string chartName)
		{
			chartName_ = chartName;
		}
		#endregion

		/// <summary>
		/// Removes all series from this chart but keeps the ChartData object itself.
		/// </summary>
		public void Clear()
		{
			if (chartData_.DataSeriesList != null)
				chartData_.DataSeriesList.Clear();
		}

		string chartName_ = "";
		/// <summary>
		/// The ChartName object.
		/// </summary>
		public string ChartName
		{
			get { return chartName_; }
			set { chartName_ = value; }
		}

		float cursorDataValue_;
		public float CursorDataValue
		{
			get { return cursorDataValue_; }
			set { cursorDataValue_ = value; }
		}

		/// <summary>
		/// Carried through ChartConfig. The layout code shown does not read it.
		/// </summary>
		int chartHeight_ = 90;
		public int ChartHeight
		{
			get { return chartHeight_; }
			set { chartHeight_ = value; }
		}

		bool chartEnabled_ = true;
		public bool ChartEnabled
		{
			get { return chartEnabled_; }
			set { chartEnabled_ = value; }
		}

		float yLimMin_ = 0;
		/// <summary>
		/// The YLimMin property.
		/// </summary>
		public float YLimMin
		{
			get { return yLimMin_; }
			set { yLimMin_ = value; }
		}

		float yLimMax_ = 4;
		/// <summary>
		/// The YLimMax property.
		/// </summary>
		public float YLimMax
		{
			get { return yLimMax_; }
			set { yLimMax_ = value; }
		}

		float yTick_ = .5f;
		/// <summary>
		/// The YTick property.
		/// </summary>
		public float YTick
		{
			get { return yTick_; }
			set { yTick_ = value; }
		}

		string yTickFormat_ = "0.00";
		/// <summary>
		/// The YTickFormat object.
		/// </summary>
		public string YTickFormat
		{
			get { return yTickFormat_; }
			set { yTickFormat_ = value; }
		}

		/// <summary>
		/// Decimals used to round the interpolated cursor value. YTickFormat controls the displayed
		/// digits separately.
		/// </summary>
		int yTickDecimalPlaces_ = 1;
		/// <summary>
		/// The YTickDecimalPlaces object.
		/// </summary>
		public int YTickDecimalPlaces
		{
			get { return yTickDecimalPlaces_; }
			set { yTickDecimalPlaces_ = value; }
		}

		ChartData chartData_ = new ChartData();
		/// <summary>
		/// The ChartData object.
		/// </summary>
		public ChartData ChartData
		{
			get { return chartData_; }
			set { chartData_ = value; }
		}

		List<SeriesIndex> seriesIndexList_;
		/// <summary>
		/// The SeriesIndexList object.
		/// </summary>
		public List<SeriesIndex> SeriesIndexList
		{
			get { return seriesIndexList_; }
			set { seriesIndexList_ = value; }
		}

		bool selected_ = false;
		public bool Selected
		{
			get { return selected_; }
			set { selected_ = value; }
		}

		Rectangle rectCursorHitTest_;
		public Rectangle RectCursorHitTest
		{
			get { return rectCursorHitTest_; }
			set { rectCursorHitTest_ = value; }
		}

		Rectangle rectTitleHitTest_;
		public Rectangle RectTitleHitTest
		{
			get { return rectTitleHitTest_; }
			set { rectTitleHitTest_ = value; }
		}

		Rectangle rectChartHeightTest_;
		public Rectangle RectChartHeightTest
		{
			get { return rectChartHeightTest_; }
			set { rectChartHeightTest_ = value; }
		}
	}
}
