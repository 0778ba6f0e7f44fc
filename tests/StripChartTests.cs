using System.Collections.Generic;
using Xunit;

namespace MafFusion.Tests
{
    public class StripChartTests
    {
        [Fact]
        public void TheWindowFollowsTheNewestSampleAndResetClearsThem()
        {
            StripChart.StripChart chart = new StripChart.StripChart { NumberOfElements = 10 };
            List<int> scrolls = new List<int>();
            chart.ScrollValueChanged += (s, e) => scrolls.Add(e.ScrollValue);
            using (Gui.Host(chart))
            {
                for (int i = 0; i < 15; i++)
                {
                    chart.AddPointSeries1(0, i);
                    chart.AddPointSeries2(0, 2 * i);
                }
                // 15 samples in a window of 11: the newest window starts at 4.
                Assert.Equal(4, scrolls[scrolls.Count - 1]);

                chart.Reset();
                scrolls.Clear();
                chart.ScrollStripChart(2);
                Assert.Empty(scrolls);
            }
        }
    }
}
