using Com._welnoza.ClientWeb.Common;
using Com._welnoza.ClientWeb.Database;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;

namespace Com._welnoza.ClientWeb.Models
{
    /// <summary>
    /// 工厂单价
    /// </summary>
    public class FactoryPriceList : PagerModel
    {
        /// <summary>
        /// One page of rows from the factory price query; paging state comes from PagerModel.
        /// </summary>
        public List<QueryFactoryPrices_Result> FactoryPrices { get; set; }
        /// <summary>
        /// 工厂下拉列表
        /// </summary>
        public List<SimpleItemList> DdlFactory { get; set; }
        /// <summary>
        /// 材料下拉列表
        /// </summary>
        public List<SelectListItem> DdlMaterial { get; set; }
    }

    /// <summary>
    /// 工厂单价明细
    /// </summary>
    public class FactoryPriceDetail
    {
        /// <summary>
        /// 工厂
        /// </summary>
        public int FactoryNo { get; set; }

        /// <summary>
        /// Display name for FactoryNo, carried beside the number.
        /// </summary>
        public string FactoryName { get; set; }

        /// <summary>
        /// 材料
        /// </summary>
        public int MaterialId { get; set; }

        /// <summary>
        /// 材料名
        /// </summary>
        public string MaterialName { get; set; }

        /// <summary>
        /// 价格
        /// </summary>
        public decimal? SailPrice { get; set; }
    }
}
