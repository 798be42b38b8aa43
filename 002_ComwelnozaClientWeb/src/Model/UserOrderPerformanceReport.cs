/*
 * Holds a performance report as two begin/end date string pairs, a list of item rows and an
 * optional total that may be null.
 */
using Com._welnoza.ClientWeb.Database;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace Com._welnoza.ClientWeb.Model {
    public class UserOrderPerformanceReport {
        public string TBeginDate { get; set; }

        public string TEndDate { get; set; }

        public string CBeginDate { get; set; }

        public string CEndDate { get; set; }

        public List<UserOrderPerformanceItem> Items { get; set; }

        public decimal? TotalAmount { get; set; }

        public UserOrderPerformanceReport() {
            // Items starts empty, so callers can add rows without a null check.
            this.Items = new List<UserOrderPerformanceItem>();
        }
    }
}
