/*
 * Entity for a customer order. It holds the order's identity, customer and contact, dates, amounts
 * and fees, status and workflow position, template and creator. It also has navigation collections
 * to the order's attachments, costs, details, factory orders, flow, log, memos, payments and
 * users. CustomerShortName is the only member not stored as a column; it comes from the loaded
 * Customer unless code assigns it.
 */
namespace Com._welnoza.ClientWeb.Database
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// A customer order. OrderTemplate holds the template text, while OrderTemplate1 is the
    /// template row that TemplateNo points at.
    /// </summary>
    public partial class Order
    {
        /// <summary>
        /// All nine collections start as empty sets, so details, payments and the rest can be added
        /// to a new order before it is saved.
        /// </summary>
        public Order()
        {
            this.OrderAttachment = new HashSet<OrderAttachment>();
            this.OrderCost = new HashSet<OrderCost>();
            this.OrderDetail = new HashSet<OrderDetail>();
            this.OrderFactoryOrder = new HashSet<OrderFactoryOrder>();
            this.OrderFlow = new HashSet<OrderFlow>();
            this.OrderLog = new HashSet<OrderLog>();
            this.OrderMemo = new HashSet<OrderMemo>();
            this.OrderPayment = new HashSet<OrderPayment>();
            this.OrderUser = new HashSet<OrderUser>();
        }

        public string OrderNo { get; set; }
        public string OrderName { get; set; }
        public int CustomerNo { get; set; }
        public Nullable<int> ContactNo { get; set; }
        public string Contact { get; set; }
        public string QueryCode { get; set; }
        public string NoteNo { get; set; }
        /// <summary>
        /// TransactionDate and CreatedTime are required. The expected delivery date and the
        /// completion date are nullable, so an order can lack either one.
        /// </summary>
        public System.DateTime TransactionDate { get; set; }
        public Nullable<System.DateTime> ExpectDeliveryDate { get; set; }
        public Nullable<System.DateTime> CompletionDate { get; set; }
        public decimal MarketAmount { get; set; }
        public decimal Amount { get; set; }
        /// <summary>
        /// Amount and MarketAmount always hold a value. Discount, Paid and the fee, tax and Ct
        /// amounts below are nullable and need a null check before any arithmetic.
        /// </summary>
        public Nullable<decimal> Discount { get; set; }
        public Nullable<decimal> Paid { get; set; }
        public string PaymentStatus { get; set; }
        public bool IsInvoiced { get; set; }
        public bool IsActive { get; set; }
        public bool Approved { get; set; }
        public bool IsDelivery { get; set; }
        public string DeliveryType { get; set; }
        public string DeliveryAddress { get; set; }
        public string InstallMemo { get; set; }
        public string Memo { get; set; }
        public int OrderStatusNo { get; set; }
        public Nullable<int> WorkFlowNo { get; set; }
        public Nullable<int> WorkFlowStepNo { get; set; }
        public Nullable<int> TemplateNo { get; set; }
        public string OrderTemplate { get; set; }
        public int EditModel { get; set; }
        public string WidthUnit { get; set; }
        public int RecordChannel { get; set; }
        public int CreatorId { get; set; }
        public string Creator { get; set; }
        public System.DateTime CreatedTime { get; set; }
        public Nullable<decimal> FeeDesign { get; set; }
        public Nullable<decimal> FeeDelivery { get; set; }
        public Nullable<decimal> FeeInstallation { get; set; }
        public Nullable<decimal> FeeTax { get; set; }
        public Nullable<decimal> FeeOther { get; set; }
        public Nullable<int> TaxType { get; set; }
        public Nullable<decimal> TaxRatio { get; set; }
        public Nullable<decimal> TaxAmount { get; set; }
        /// <summary>
        /// CtStatus is a nullable bool, so it has three states: true, false and unset.
        /// </summary>
        public Nullable<bool> CtStatus { get; set; }
        public Nullable<int> CtType { get; set; }
        public Nullable<decimal> CtRatio { get; set; }
        public Nullable<decimal> CtAmount { get; set; }

        /// <summary>
        /// Backing field for CustomerShortName; it stays null until the setter is called.
        /// </summary>
        private string customerShortName;

        /// <summary>The customer's short name: not a column, it comes from the customer unless set.</summary>
        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public string CustomerShortName
        {
            // An assigned value wins, even an empty string, and only null falls through to the
            // customer. For example, with nothing assigned and a loaded Customer whose short name
            // is X, the getter returns X. With no Customer loaded, it returns null.
            get { return customerShortName ?? (Customer == null ? null : Customer.CustomerShortName); }
            // Assigning null brings back the fallback to Customer.
            set { customerShortName = value; }
        }

        public virtual Customer Customer { get; set; }
        public virtual OrderStatus OrderStatus { get; set; }
        public virtual OrderTemplate OrderTemplate1 { get; set; }
        public virtual User User { get; set; }
        public virtual WorkFlow WorkFlow { get; set; }
        public virtual ICollection<OrderAttachment> OrderAttachment { get; set; }
        public virtual ICollection<OrderCost> OrderCost { get; set; }
        public virtual ICollection<OrderDetail> OrderDetail { get; set; }
        public virtual ICollection<OrderFactoryOrder> OrderFactoryOrder { get; set; }
        public virtual ICollection<OrderFlow> OrderFlow { get; set; }
        public virtual ICollection<OrderLog> OrderLog { get; set; }
        public virtual ICollection<OrderMemo> OrderMemo { get; set; }
        public virtual ICollection<OrderPayment> OrderPayment { get; set; }
        public virtual ICollection<OrderUser> OrderUser { get; set; }
    }
}
