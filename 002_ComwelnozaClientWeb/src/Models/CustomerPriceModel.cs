using Com._welnoza.ClientWeb.Common;
using Com._welnoza.ClientWeb.Database;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;

namespace Com._welnoza.ClientWeb.Models
{
    /// <summary>
    /// 客户单价
    /// </summary>
    public class CustomerPriceList : PagerModel
    {
        /// <summary>
        /// One page of rows from the customer price query; paging state comes from PagerModel.
        /// </summary>
        public List<QueryCustomerPrices_Result> CustomerPrices { get; set; }
        /// <summary>
        /// 客户下拉列表
        /// </summary>
        public List<SimpleItemList> DdlCustomer { get; set; }
        /// <summary>
        /// 材料下拉列表
        /// </summary>
        public List<SelectListItem> DdlMaterial { get; set; }
    }

    /// <summary>
    /// 客户单价明细
    /// </summary>
    public class CustomerPriceDetail
    {
        /// <summary>
        /// 客户
        /// </summary>
        public int CustomerNo { get; set; }

        /// <summary>
        /// Display name for CustomerNo, carried beside the number.
        /// </summary>
        public string CustomerName { get; set; }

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
