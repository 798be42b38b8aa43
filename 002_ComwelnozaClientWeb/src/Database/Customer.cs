/*
 * Holds one customer record: identity, contact details, login fields, a decimal balance and an
 * optional category, plus collections of the customer's contacts, materials, quotations, deposits
 * and orders. The class only stores these values and does no checks or calculations.
 */
namespace Com._welnoza.ClientWeb.Database
{
    using System;
    using System.Collections.Generic;
    
    public class Customer
    {
        public int CustomerNo { get; set; }
        public string CustomerFullName { get; set; }
        public string CustomerShortName { get; set; }
        public string Description { get; set; }
        public bool IsOrganization { get; set; }
        public bool IsActive { get; set; }
        public string SearchKey { get; set; }
        public System.DateTime CreatedDate { get; set; }
        public string Address { get; set; }
        public string Phone { get; set; }
        public string LoginId { get; set; }
        public bool CanLogin { get; set; }
        public string Password { get; set; }
        public decimal Balance { get; set; }
        public bool UseBalanceFirst { get; set; }
        /// <summary>
        /// Being nullable, this allows a customer with no category; the CustomerCategory property
        /// holds the matching related object.
        /// </summary>
        public Nullable<int> CategoryId { get; set; }
    
        public virtual ICollection<Contact> Contact { get; set; }
        public virtual CustomerCategory CustomerCategory { get; set; }
        public virtual ICollection<CustomerMaterial> CustomerMaterial { get; set; }
        public virtual ICollection<Quotation> Quotation { get; set; }
        public virtual ICollection<CustomerDeposit> CustomerDeposit { get; set; }
        public virtual ICollection<Order> Order { get; set; }
    
        /// <summary>
        /// Every collection starts as an empty HashSet, so code can add to or enumerate them on a
        /// new customer without a null check, and adding the same object twice keeps one copy.
        /// </summary>
        public Customer()
        {
            this.Contact = new HashSet<Contact>();
            this.CustomerMaterial = new HashSet<CustomerMaterial>();
            this.Quotation = new HashSet<Quotation>();
            this.CustomerDeposit = new HashSet<CustomerDeposit>();
            this.Order = new HashSet<Order>();
        }
    }
}
