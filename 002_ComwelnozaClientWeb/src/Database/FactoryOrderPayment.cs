/*
 * Records one payment against a factory order, with its amount, type, creator, time and memo,
 * linked back to the owning FactoryOrder.
 */
using System;

namespace Com._welnoza.ClientWeb.Database
{
    public class FactoryOrderPayment
    {
        public int Id { get; set; }
        public string FactoryOrderNo { get; set; }
        public decimal Amount { get; set; }
        public string PaymentType { get; set; }
        public string Creator { get; set; }
        public System.DateTime CreateTime { get; set; }
        public string Memo { get; set; }
    
        public virtual FactoryOrder FactoryOrder { get; set; }
    }
}
