/*
 * Links one customer to one material by their ids, with an optional price for that pair.
 */
namespace Com._welnoza.ClientWeb.Database
{
    using System;
    
    public class CustomerMaterial
    {
        public int Id { get; set; }
        public int CustomerNo { get; set; }
        public int MaterialId { get; set; }
        /// <summary>
        /// Nullable, so a link can exist with no price set.
        /// </summary>
        public Nullable<decimal> SailPrice { get; set; }
    
        public virtual Customer Customer { get; set; }
        public virtual Material Material { get; set; }
        public CustomerMaterial()
        {
        }
    }
}
