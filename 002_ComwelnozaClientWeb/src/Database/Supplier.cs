/*
 * Holds a supplier's contact, bank and status details, together with the incoming stock records
 * linked to it through the StockIn collection.
 */
namespace Com._welnoza.ClientWeb.Database
{
    using System;
    using System.Collections.Generic;
    
    public class Supplier
    {
        public Supplier()
        {
            // StockIn starts empty rather than null, so records can be added without a null check.
            this.StockIn = new HashSet<StockIn>();
        }
    
        public int Id { get; set; }
        public string Name { get; set; }
        public string Contact { get; set; }
        public string Phone { get; set; }
        public string Mobile { get; set; }
        public string Email { get; set; }
        public string Other { get; set; }
        public string Memo { get; set; }
        /// <summary>
        /// Nothing in this class ties IsActive to IsSystemReserved; each flag is set independently.
        /// </summary>
        public bool IsActive { get; set; }
        public bool IsSystemReserved { get; set; }
        /// <summary>
        /// Bank, BankAccount and BankAccountName are unchecked strings here.
        /// </summary>
        public string Bank { get; set; }
        public string BankAccount { get; set; }
        public string BankAccountName { get; set; }
        public string Creator { get; set; }
        public System.DateTime CreateTime { get; set; }
    
        public virtual ICollection<StockIn> StockIn { get; set; }
    }
}
