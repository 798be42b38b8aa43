/*
 * Records one operation on a factory order: who performed it, what was done and when, linked back
 * to the FactoryOrder.
 */
using System;

namespace Com._welnoza.ClientWeb.Database
{
    public class FactoryOrderLog
    {
        public int Id { get; set; }
        public string FactoryOrderNo { get; set; }
        public string UserName { get; set; }
        public string Operation { get; set; }
        public System.DateTime LogDate { get; set; }
    
        public virtual FactoryOrder FactoryOrder { get; set; }
    }
}
