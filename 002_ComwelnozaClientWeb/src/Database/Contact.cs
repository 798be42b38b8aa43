/*
 * Holds one contact person of a customer, with phone, mobile, email and other ways to reach them.
 */
namespace Com._welnoza.ClientWeb.Database
{
    public partial class Contact
    {
        public int ContactNo { get; set; }
        public string ContactName { get; set; }
        public string Phone { get; set; }
        public string Mobile { get; set; }
        public string Email { get; set; }
        public bool IsActive { get; set; }
        public int CustomerNo { get; set; }
        public string SearchKey { get; set; }
        public string QQ { get; set; }
        public string Other { get; set; }
        /// <summary>
        /// Marks a main contact; nothing here limits it to one per customer.
        /// </summary>
        public bool IsMain { get; set; }
    
        /// <summary>
        /// The owning customer, held as an object beside the number in CustomerNo.
        /// </summary>
        public virtual Customer Customer { get; set; }
    }
}
