/*
 * Holds one outgoing stock record: its header fields plus two child collections, detail lines and
 * log entries, each of which points back to the record through StockOutId.
 */
namespace Com._welnoza.ClientWeb.Database
{
    using System;
    using System.Collections.Generic;
    
    public class StockOut
    {
        public StockOut()
        {
            // Both collections start empty rather than null, so callers can add detail or log
            // items right after construction.
            this.StockOutDetail = new HashSet<StockOutDetail>();
            this.StockOutLog = new HashSet<StockOutLog>();
        }
    
        public int Id { get; set; }
        public string SN { get; set; }
        public int Type { get; set; }
        public int Status { get; set; }
        public string Memo { get; set; }
        public string Operator { get; set; }
        public System.DateTime StockOutTime { get; set; }
        public string Creator { get; set; }
        public System.DateTime CreateTime { get; set; }
    
        public virtual ICollection<StockOutDetail> StockOutDetail { get; set; }
        public virtual ICollection<StockOutLog> StockOutLog { get; set; }
    }
}
