using System;

namespace Com._welnoza.ClientWeb.Database
{
    /// <summary>
    /// Result row shape for the customer price query; SailPrice is nullable, so callers must handle
    /// a null price.
    /// </summary>
    public class QueryCustomerPrices_Result
    {
        public int CustomerNo { get; set; }
        public string CustomerName { get; set; }
        public int MaterialId { get; set; }
        public string MaterialName { get; set; }
        public Nullable<decimal> SailPrice { get; set; }
        public string UnitName { get; set; }
        /// <summary>
        /// Whether the customer's own price is above the material's sale price (SailPrice of Material).
        /// </summary>
        public bool IsOverPrice { get; set; }
        /// <summary>
        /// The customer's own price minus the material's sale price; null without an own price.
        /// </summary>
        public Nullable<decimal> OverPriceValue { get; set; }
    }
}
