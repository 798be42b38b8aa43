/*
 * Holds column chart data as category labels and named series of decimal values. Each constructor
 * starts its lists empty, so a new instance has no null collections.
 */
using System.Collections.Generic;

namespace Com._welnoza.ClientWeb.Models
{
    public class ColumnChartData
    {
        public List<string> Categories { get; set; }

        public List<ColumnChartSeries> Series { get; set; }

        public ColumnChartData()
        {
            Categories = new List<string>();
            Series = new List<ColumnChartSeries>();
        }
    }

    public class ColumnChartSeries
    {
        public string name { get; set; }

        public List<decimal> data { get; set; }

        public ColumnChartSeries()
        {
            name = string.Empty;
            data = new List<decimal>();
        }
    }
}
