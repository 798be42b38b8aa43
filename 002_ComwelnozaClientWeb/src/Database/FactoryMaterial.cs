/*
 * Entity that links one factory to one material through FactoryNo and MaterialId.
 */
namespace Com._welnoza.ClientWeb.Database
{
    using System;
    using System.Collections.Generic;

    /// <summary>The price one factory charges for one material.</summary>
    public partial class FactoryMaterial
    {
        public int Id { get; set; }
        public int FactoryNo { get; set; }
        public int MaterialId { get; set; }
        /// <summary>
        /// The price is nullable, so a row can exist with no price set.
        /// </summary>
        public Nullable<decimal> SailPrice { get; set; }

        public virtual Factory Factory { get; set; }
        public virtual Material Material { get; set; }
    }
}
