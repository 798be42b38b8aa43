/*
 * Entity for an outside factory, with its contact details, an IsActive flag and navigation
 * collections to its material prices and its factory orders.
 */
namespace Com._welnoza.ClientWeb.Database
{
    using System;
    using System.Collections.Generic;

    /// <summary>An outside processor that outsourced (factory) orders go to.</summary>
    public partial class Factory
    {
        /// <summary>
        /// Both collections start as empty sets, so code can add to them on a new Factory without
        /// checking for null.
        /// </summary>
        public Factory()
        {
            this.FactoryMaterial = new HashSet<FactoryMaterial>();
            this.FactoryOrder = new HashSet<FactoryOrder>();
        }

        public int FactoryNo { get; set; }
        public string FactoryName { get; set; }
        public string SearchKey { get; set; }
        public string Contact { get; set; }
        public string Phone { get; set; }
        public string Mobile { get; set; }
        public string QQ { get; set; }
        public string Other { get; set; }
        public string Description { get; set; }
        public bool IsActive { get; set; }

        public virtual ICollection<FactoryMaterial> FactoryMaterial { get; set; }
        public virtual ICollection<FactoryOrder> FactoryOrder { get; set; }
    }
}
