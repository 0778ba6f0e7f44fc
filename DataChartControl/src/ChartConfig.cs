/*
 * Carries one chart's display settings as plain get/set values: name, height, line colour and
 * thickness, and the enabled and selected flags. DataChart.GetChartConfig fills these from a chart
 * and its first series, and SetChartConfig copies them back to each chart with the same name.
 */
using System.Drawing;

namespace DataChartControl
{
    public class ChartConfig
    {
        public ChartConfig()
        {
        }

        /// <summary>
        /// Stores the six values as given, with no range or null checks.
        /// </summary>
        public ChartConfig(string chartName, int chartHeight, Color lineColor, float lineThickness, bool chartEnabled, bool chartSelected)
        {
            chartName_ = chartName;
            chartHeight_ = chartHeight;
            lineColor_ = lineColor;
            lineThickness_ = lineThickness;
            chartEnabled_ = chartEnabled;
            chartSelected_ = chartSelected;
        }

        string chartName_ = "";
        public string ChartName
        {
           get { return chartName_; }
           set { chartName_ = value; }
        }

        int chartHeight_ = 90;
        public int ChartHeight
        {
            get { return chartHeight_; }
            set { chartHeight_ = value; }
        }

        Color lineColor_ = Color.White;
        public Color LineColor
        {
            get { return lineColor_; }
            set { lineColor_ = value; }
        }

        float lineThickness_ = 1.0f;
        public float LineThickness
        {
            get { return lineThickness_; }
            set { lineThickness_ = value; }
        }

        bool chartEnabled_ = false;
        public bool ChartEnabled
        {
            get { return chartEnabled_; }
            set { chartEnabled_ = value; }
        }

        bool chartSelected_ = false;
        public bool ChartSelected
        {
            get { return chartSelected_; }
            set { chartSelected_ = value; }
        }
    }
}
