/*
 * Holds one quotation record: customer and contact references, dates, amounts, optional fees and
 * tax fields, plus links to a customer, an order template, a user, and collections of detail lines
 * and log entries. The constructor gives both collections empty sets, so callers can add items
 * without a null check.
 */
namespace Com._welnoza.ClientWeb.Database
{
    using System;
    using System.Collections.Generic;
    
    public class Quotation
    {
        public Quotation()
        {
            // Each new quotation starts with zero details and zero logs rather than null, and a
            // HashSet ignores a second add of the same instance.
            this.QuotationDetail = new HashSet<QuotationDetail>();
            this.QuotationLog = new HashSet<QuotationLog>();
        }
    
        public int Id { get; set; }
        public string QuotationName { get; set; }
        /// <summary>
        /// A null CustomerNo, ContactNo or TemplateNo lets a quotation exist without that
        /// reference.
        /// </summary>
        public Nullable<int> CustomerNo { get; set; }
        public string CustomerName { get; set; }
        public Nullable<int> ContactNo { get; set; }
        public string Contact { get; set; }
        public System.DateTime QuotationDate { get; set; }
        public decimal Amount { get; set; }
        public string Memo { get; set; }
        public Nullable<int> TemplateNo { get; set; }
        /// <summary>
        /// For the nullable discount, fee and tax fields, null means no value was given, which is
        /// distinct from zero.
        /// </summary>
        public Nullable<decimal> Discount { get; set; }
        public decimal MarketAmount { get; set; }
        public int CreatorId { get; set; }
        public string Creator { get; set; }
        public System.DateTime CreatedTime { get; set; }
        public Nullable<decimal> FeeDesign { get; set; }
        public Nullable<decimal> FeeDelivery { get; set; }
        public Nullable<decimal> FeeInstallation { get; set; }
        public Nullable<decimal> FeeTax { get; set; }
        public Nullable<decimal> FeeOther { get; set; }
        public int EditModel { get; set; }
        public string WidthUnit { get; set; }
        public Nullable<decimal> TaxRatio { get; set; }
        public Nullable<int> TaxType { get; set; }
        public Nullable<decimal> TaxAmount { get; set; }
    
        /// <summary>
        /// Because these members are virtual, a derived type can override them.
        /// </summary>
        public virtual Customer Customer { get; set; }
        public virtual OrderTemplate OrderTemplate { get; set; }
        public virtual User User { get; set; }
        public virtual ICollection<QuotationDetail> QuotationDetail { get; set; }
        public virtual ICollection<QuotationLog> QuotationLog { get; set; }
    }
}
