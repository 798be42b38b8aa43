/*
 * Holds one factory order record: text identifiers, amounts, optional fees, status and template
 * codes, dates, and links to a factory, templates, a user and several child collections. The
 * constructor fills only the collections, so single references start as null until assigned.
 */
namespace Com._welnoza.ClientWeb.Database {
    using System;
    using System.Collections.Generic;
    
    public partial class FactoryOrder {
        /// <summary>
        /// Each child collection starts as an empty HashSet, so items can be added to a new order
        /// without a null check. A HashSet keeps one copy of items that are equal under the element
        /// type's equality.
        /// </summary>
        public FactoryOrder() {
            this.FactoryOrderAttachment = new HashSet<FactoryOrderAttachment>();
            this.FactoryOrderDetail = new HashSet<FactoryOrderDetail>();
            this.FactoryOrderLog = new HashSet<FactoryOrderLog>();
            this.FactoryOrderPayment = new HashSet<FactoryOrderPayment>();
            this.OrderFactoryOrder = new HashSet<OrderFactoryOrder>();
        }
        
        public string FactoryOrderNo { get; set; }
        public string OrderName { get; set; }
        public string Contact { get; set; }
        public string PaymentStatus { get; set; }
        public int FactoryNo { get; set; }
        public decimal MarketAmount { get; set; }
        public decimal Amount { get; set; }
        /// <summary>
        /// Null here differs from zero, and lifted arithmetic spreads it: Amount minus a null
        /// Discount yields null, not Amount.
        /// </summary>
        public Nullable<decimal> Discount { get; set; }
        public Nullable<decimal> Paid { get; set; }
        public int TrackUser { get; set; }
        public string Creator { get; set; }
        public System.DateTime TransactionDate { get; set; }
        public bool IsDeleted { get; set; }
        public string Memo { get; set; }
        public int OrderStatus { get; set; }
        public Nullable<System.DateTime> ExpectDeliveryDate { get; set; }
        public Nullable<int> TemplateId { get; set; }
        public System.DateTime CreateTime { get; set; }
        public bool IsInvoiced { get; set; }
        public int EditModel { get; set; }
        public string WidthUnit { get; set; }
        public int TemplateType { get; set; }
        public Nullable<int> TemplateNo { get; set; }
        /// <summary>
        /// Adding these fees as nullable values gives null if any one is null, so a total needs
        /// each null treated as zero first.
        /// </summary>
        public Nullable<decimal> FeeDesign { get; set; }
        public Nullable<decimal> FeeDelivery { get; set; }
        public Nullable<decimal> FeeInstallation { get; set; }
        public Nullable<decimal> FeeTax { get; set; }
        public Nullable<decimal> FeeOther { get; set; }
        
        public virtual Factory Factory { get; set; }
        /// <summary>
        /// The collection setters are public, so assigning null replaces the empty set made in the
        /// constructor.
        /// </summary>
        public virtual ICollection<FactoryOrderAttachment> FactoryOrderAttachment { get; set; }
        public virtual ICollection<FactoryOrderDetail> FactoryOrderDetail { get; set; }
        public virtual ICollection<FactoryOrderLog> FactoryOrderLog { get; set; }
        public virtual ICollection<FactoryOrderPayment> FactoryOrderPayment { get; set; }
        public virtual OrderTemplate OrderTemplate { get; set; }
        public virtual FactoryTemplate FactoryTemplate { get; set; }
        public virtual User User { get; set; }
        public virtual ICollection<OrderFactoryOrder> OrderFactoryOrder { get; set; }
    }
}
