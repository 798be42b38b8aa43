using System.Collections.Generic;
using Com._welnoza.ClientWeb.Common;
using Com._welnoza.ClientWeb.Database;

namespace Com._welnoza.ClientWeb.Models
{
    /// <summary>
    /// 材料类视图模型
    /// </summary>
    public class MaterialList : PagerModel
    {
        /// <summary>
        /// 材料列表
        /// </summary>
        public List<Material> Materials { get; set; }

        /// <summary>
        /// 分类下拉列表
        /// </summary>
        public List<SimpleItemList> DdlCategry { get; set; }

        /// <summary>
        /// 价格单位下拉列表
        /// </summary>
        public List<SimpleItemList> DdlPriceUnit { get; set; }

        /// <summary>
        /// 材料下拉列表
        /// </summary>
        public List<SimpleItemList> DdlMaterial { get; set; }

        /// <summary>
        /// 状态下拉列表
        /// </summary>
        public List<SimpleItemList> DdlStatus { get; set; }
    }
}
