using System.Collections.Generic;

namespace Com._welnoza.ClientWeb.Models
{
    /// <summary>
    /// 分组材料视图模型
    /// </summary>
    public class GroupedMaterial
    {
        /// <summary>
        /// A group is one category: Id and Name are the category's, and List holds its materials.
        /// </summary>
        public GroupedMaterial()
        {
            // List starts empty so callers can add details straight away and views can loop over
            // it without a null check; assigning null later undoes this.
            List = new List<GroupedMaterialDetail>();
        }

        /// <summary>
        /// 分类ID
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// 分类名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 分类材料列表
        /// </summary>
        public List<GroupedMaterialDetail> List { get; set; }
    }

    /// <summary>
    /// One material row within a category group, carrying its unit name and the cost, sale and
    /// factory prices side by side.
    /// </summary>
    public class GroupedMaterialDetail
    {
        /// <summary>
        /// 材料ID
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// 材料名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 单位名称
        /// </summary>
        public string UnitName { get; set; }

        /// <summary>
        /// 成本价
        /// </summary>
        public decimal CostPrice { get; set; }

        /// <summary>
        /// 销售价
        /// </summary>
        public decimal SailPrice { get; set; }

        /// <summary>
        /// 出厂价
        /// </summary>
        public decimal FactoryPrice { get; set; }

        /// <summary>
        /// 价格单位ID
        /// </summary>
        public int PriceUnitId { get; set; }

        /// <summary>
        /// 价格类型
        /// </summary>
        public int PriceType { get; set; }
    }
}
