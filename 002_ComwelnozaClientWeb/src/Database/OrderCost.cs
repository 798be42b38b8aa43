/*
 * Records an order's cost breakdown as separate nullable fee amounts plus a total and a memo,
 * linked to its order through OrderNo and the Order reference.
 */
namespace Com._welnoza.ClientWeb.Database
{
    using System;
    
    public class OrderCost
    {
        public int Id { get; set; }
        public string OrderNo { get; set; }
        public Nullable<decimal> FeeDesign { get; set; }
        public Nullable<decimal> FeeMaterial { get; set; }
        public Nullable<decimal> FeeProcessing { get; set; }
        public Nullable<decimal> FeeFactory { get; set; }
        public Nullable<decimal> FeeCommission { get; set; }
        public Nullable<decimal> FeeCommunication { get; set; }
        public Nullable<decimal> FeeInstallation { get; set; }
        public Nullable<decimal> FeeTax { get; set; }
        public Nullable<decimal> FeeOther { get; set; }
        /// <summary>
        /// TotalFee is set on its own; this class does not derive it from the fee fields above.
        /// </summary>
        public Nullable<decimal> TotalFee { get; set; }
        public string Memo { get; set; }
    
        public virtual Order Order { get; set; }
    }
}
