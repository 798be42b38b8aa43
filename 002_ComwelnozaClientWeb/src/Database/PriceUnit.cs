/*
 * Describes a price unit and holds the factory order details, materials, order details and
 * quotation details that refer to it.
 */
using System.Collections.Generic;

namespace Com._welnoza.ClientWeb.Database
{
    public class PriceUnit
    {
        /// <summary>
        /// Starts each collection as an empty HashSet so callers can add or enumerate without a
        /// null check; the public setters can still replace them, even with null.
        /// </summary>
        public PriceUnit()
        {
            this.FactoryOrderDetail = new HashSet<FactoryOrderDetail>();
            this.Material = new HashSet<Material>();
            this.OrderDetail = new HashSet<OrderDetail>();
            this.QuotationDetail = new HashSet<QuotationDetail>();
        }

        public int Id { get; set; }
        public string Name { get; set; }
        public int PriceType { get; set; }
        public int UseCount { get; set; }
        public string Creator { get; set; }

        public virtual ICollection<FactoryOrderDetail> FactoryOrderDetail { get; set; }
        public virtual ICollection<Material> Material { get; set; }
        public virtual ICollection<OrderDetail> OrderDetail { get; set; }
        public virtual ICollection<QuotationDetail> QuotationDetail { get; set; }
    }
}
