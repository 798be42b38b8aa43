/*
 * One log entry of a stock-out record, holding a message, who acted and when, linked to the parent
 * by StockOutId.
 */
namespace Com._welnoza.ClientWeb.Database
{
    using System;
    
    public class StockOutLog
    {
        public int Id { get; set; }
        public int StockOutId { get; set; }
        public string LogMessage { get; set; }
        public string Operator { get; set; }
        public System.DateTime LogTime { get; set; }
    
        public virtual StockOut StockOut { get; set; }
    }
}
