/*
 * Holds one line of a factory order, pairing a quantity, unit price and amount with text and
 * category fields, and optional references to a Material and a PriceUnit.
 */
using System;

namespace Com._welnoza.ClientWeb.Database
{
    public class FactoryOrderDetail
    {
        public int Id { get; set; }
        public string OrderName { get; set; }
        public string FactoryOrderNo { get; set; }
        public string Detail { get; set; }
        public string DetailText { get; set; }
        public string Category { get; set; }
        public string ReportCategory { get; set; }
        public decimal Number { get; set; }
        public decimal Price { get; set; }
        /// <summary>
        /// Amount is stored as its own value, and nothing in this class keeps it equal to Number
        /// times Price.
        /// </summary>
        public decimal Amount { get; set; }
        public string Memo { get; set; }
        public System.DateTime CreateTime { get; set; }
        public Nullable<int> PriceUnitId { get; set; }
        public Nullable<int> MaterialId { get; set; }
        public string Technic { get; set; }
        public string TechnicText { get; set; }
    
        public virtual FactoryOrder FactoryOrder { get; set; }
        public virtual Material Material { get; set; }
        public virtual PriceUnit PriceUnit { get; set; }
    }
}
