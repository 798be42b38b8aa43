/*
 * Records one deposit for a customer, keeping real and free amounts apart with a memo, log text,
 * creator and time.
 */
namespace Com._welnoza.ClientWeb.Database
{
    using System;
    
    public class CustomerDeposit
    {
        public int Id { get; set; }
        /// <summary>
        /// Holds the customer's number; the Customer property holds the same customer as an object.
        /// </summary>
        public int CustomerNo { get; set; }
        public decimal RealAmount { get; set; }
        /// <summary>
        /// Nothing here adds this to RealAmount or changes Customer.Balance.
        /// </summary>
        public decimal FreeAmount { get; set; }
        public string Memo { get; set; }
        public string LogMessage { get; set; }
        public string Creator { get; set; }
        public System.DateTime CreateTime { get; set; }
    
        public virtual Customer Customer { get; set; }

        public CustomerDeposit()
        {
        }
    }
}
