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
        /// <summary>
        /// Sort position of the row when one material's factories are listed (factory order).
        /// </summary>
        public int MaterialSort { get; set; }
        /// <summary>
        /// Sort position of the row when one factory's materials are listed (material order).
        /// </summary>
        public int FactorySort { get; set; }
    }
}
