using System;

namespace Com._welnoza.ClientWeb.Database
{
    /// <summary>
    /// Same shape as the customer result, keyed by FactoryNo instead; SailPrice may also be null
    /// here.
    /// </summary>
    public class QueryFactoryPrices_Result
    {
        public int FactoryNo { get; set; }
        public string FactoryName { get; set; }
        public int MaterialId { get; set; }
        public string MaterialName { get; set; }
        public Nullable<decimal> SailPrice { get; set; }
        public string UnitName { get; set; }
    }
}
