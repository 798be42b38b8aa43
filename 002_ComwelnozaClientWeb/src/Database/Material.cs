/*
 * Describes a material record: its category and price unit, its cost, sale and factory prices, its
 * stock and order flags, and the many order, quotation and stock rows that point to it. The class
 * only holds data; the only code that runs is the constructor, which fills each collection
 * property.
 */
using System;
using System.Collections.Generic;

namespace Com._welnoza.ClientWeb.Database
{
    public class Material
    {
        /// <summary>
        /// Each collection starts as an empty HashSet, so a new Material can have related rows
        /// added straight away; assigning a different collection later replaces the set made here.
        /// </summary>
        public Material()
        {
            this.CustomerMaterial = new HashSet<CustomerMaterial>();
            this.FactoryMaterial = new HashSet<FactoryMaterial>();
            this.FactoryOrderDetail = new HashSet<FactoryOrderDetail>();
            this.Material1 = new HashSet<Material>();
            this.MaterialTechnic = new HashSet<MaterialTechnic>();
            this.OrderDetail = new HashSet<OrderDetail>();
            this.QuotationDetail = new HashSet<QuotationDetail>();
            this.Stock = new HashSet<Stock>();
            this.StockInDetail = new HashSet<StockInDetail>();
            this.StockOutDetail = new HashSet<StockOutDetail>();
        }

        public int Id { get; set; }
        public string Name { get; set; }
        public int CategoryId { get; set; }
        public decimal CostPrice { get; set; }
        public decimal SailPrice { get; set; }
        public int PriceUnitId { get; set; }
        public bool ForStock { get; set; }
        public bool ForOrder { get; set; }
        /// <summary>
        /// Nullable, so a material may carry no stock material id at all, which is not the same as
        /// an id of zero.
        /// </summary>
        public Nullable<int> StockMaterialId { get; set; }
        /// <summary>
        /// Null means no safety stock value was recorded, which differs from a safety stock of
        /// zero.
        /// </summary>
        public Nullable<decimal> SafetyStock { get; set; }
        public string Creator { get; set; }
        public System.DateTime CreateTime { get; set; }
        public bool IsActive { get; set; }
        public string Memo { get; set; }
        public decimal FactoryPrice { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }
        public string Specification { get; set; }
        public string ModelNumber { get; set; }
        public string Nature { get; set; }

        public virtual ICollection<CustomerMaterial> CustomerMaterial { get; set; }
        public virtual ICollection<FactoryMaterial> FactoryMaterial { get; set; }
        public virtual ICollection<FactoryOrderDetail> FactoryOrderDetail { get; set; }
        public virtual MaterialCategory MaterialCategory { get; set; }
        public virtual PriceUnit PriceUnit { get; set; }
        /// <summary>
        /// Material1 and Material2 both use this same class, one as a set of Material rows and the
        /// other as a single Material, so code that follows them can come back to materials it has
        /// already seen.
        /// </summary>
        public virtual ICollection<Material> Material1 { get; set; }
        public virtual Material Material2 { get; set; }
        public virtual ICollection<MaterialTechnic> MaterialTechnic { get; set; }
        public virtual ICollection<OrderDetail> OrderDetail { get; set; }
        public virtual ICollection<QuotationDetail> QuotationDetail { get; set; }
        public virtual ICollection<Stock> Stock { get; set; }
        public virtual ICollection<StockInDetail> StockInDetail { get; set; }
        public virtual ICollection<StockOutDetail> StockOutDetail { get; set; }
    }
}
