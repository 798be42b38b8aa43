/*
 * Stores a named, coloured customer category that can be switched off, along with the customers
 * assigned to it.
 */
namespace Com._welnoza.ClientWeb.Database
{
    using System.Collections.Generic;
    
    public class CustomerCategory
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Color { get; set; }
        public bool IsActive { get; set; }
    
        public virtual ICollection<Customer> Customer { get; set; }
    
        /// <summary>
        /// An empty set means a new category can take customers straight away.
        /// </summary>
        public CustomerCategory()
        {
            this.Customer = new HashSet<Customer>();
        }
    }
}
