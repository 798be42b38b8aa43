/*
 * Wraps a list of PieChartSeries that starts empty in the constructor, so it is never null on
 * creation.
 */
using System.Collections.Generic;
using System.Web;

namespace Com._welnoza.ClientWeb.Models
{
    public class PieChartData
    {
        public List<PieChartSeries> Series { get; set; }

        public PieChartData()
        {
            Series = new List<PieChartSeries>();
        }
    }
}
