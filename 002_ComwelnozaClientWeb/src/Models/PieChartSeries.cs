using System.Collections.Generic;
using System.Web;

namespace Com._welnoza.ClientWeb.Models
{
    /// <summary>
    /// Series chart data class
    /// </summary>
    public class PieChartSeries
    {
        /// <summary>
        /// type: pie
        /// </summary>
        public string type { get; set; }

        /// <summary>
        /// name: string.empty
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// Chart series items
        /// </summary>
        public List<PieChartSeriesItem> data { get; set; }

        /// <summary>
        /// Property names are lower case to match the series format a pie chart expects, so
        /// renaming them changes the serialized keys the chart reads.
        /// </summary>
        public PieChartSeries()
        {
            this.type = "pie";
            this.name = string.Empty;
            // Starting with an empty list lets callers add items without a null check, and an
            // empty series gives a chart with no slices.
            this.data = new List<PieChartSeriesItem>();
        }
    }

    /// <summary>
    /// Series chart data item class
    /// </summary>
    public class PieChartSeriesItem
    {
        /// <summary>
        /// name: string
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// Value
        /// </summary>
        public decimal y { get; set; }

        /// <summary>
        /// color: #000
        /// </summary>
        public string color { get; set; }
    }
}
