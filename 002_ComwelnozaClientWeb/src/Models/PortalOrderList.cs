/*
 * Page model for the customer portal's order list: it adds the order rows, the cumulative totals
 * and the filter dropdown items to the paging state and route values inherited from PagerModel.
 */
using System.Collections.Generic;
using Com._welnoza.ClientWeb.Common;

namespace Com._welnoza.ClientWeb.Models
{
    /// <summary>
    /// 客戶入口「我的訂單」列表：本頁訂單、查詢下拉與全部符合訂單的累計金額
    /// </summary>
    public class PortalOrderList : PagerModel
    {
        /// <summary>
        /// Holds only the current page's orders, while the totals below cover every matching order.
        /// </summary>
        public List<OrderInfo> Orders { get; set; }

        /// <summary>
        /// 累計總金額
        /// </summary>
        public float TotalAmount { get; set; }

        /// <summary>
        /// 累計已付
        /// </summary>
        public float TotalPaid { get; set; }

        /// <summary>
        /// 累計未付
        /// </summary>
        public float TotalUnpaid { get; set; }

        /// <summary>
        /// Items for the payment-status and order-status filter dropdowns.
        /// </summary>
        public List<SimpleItemList> DdlPaymentStatus { get; set; }

        public List<SimpleItemList> DdlStatus { get; set; }
    }
}
