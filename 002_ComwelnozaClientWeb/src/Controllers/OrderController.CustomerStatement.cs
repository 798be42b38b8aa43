/*
 * Builds the customer statement page. Filter parameters are recorded on the model, and missing
 * dates default to the range from one month ago to today. Orders are then queried, counted and
 * totalled, and one page of them is cut out. That page goes through CalculateOrderTotals and
 * FormatOrderList before the view is rendered. A private helper lists active, unapproved orders as
 * OrderInfo rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Com._welnoza.ClientWeb.Database;
using Com._welnoza.ClientWeb.Models;
using Com._welnoza.ClientWeb.Utilities;

namespace Com._welnoza.ClientWeb.Controllers
{
    public partial class OrderController : BaseController
    {
        #region 客户往来帐

        /// <summary>
        /// 客户往来帐
        /// </summary>
        /// <param name="sStatus">状态</param>
        /// <param name="sBeginDate">开始日期</param>
        /// <param name="sEndDate">结束日期</param>
        /// <param name="sCustomerNo">客户编号</param>
        /// <returns></returns>
        [Permission(PermissionNo = "P0404")]
        public ActionResult CustomerStatement(string sStatus, string sBeginDate, string sEndDate, string sCustomerNo, string sCustomerName, string sPaymentStatus, string sInvoiceStatus, string sContact, string sUserName, string page)
        {
            CustomerStatement model = new CustomerStatement();

            model.DdlPaymentStatus = GetOrderPaymentStatusDdl();
            model.DdlInvoiceStatus = GetOrderInvoiceStatusDdl();
            model.DdlStatus = GetOrderStatusDdl();

            var pagerConfig = GetPagerConfig(page);

            // The filter values are recorded before the date defaults below are applied, so this
            // dictionary keeps empty dates empty while the query uses the filled-in ones.
            model.RouterDirectory.Add("sBeginDate", sBeginDate);
            model.RouterDirectory.Add("sEndDate", sEndDate);
            model.RouterDirectory.Add("sStatus", sStatus);
            model.RouterDirectory.Add("sCustomerNo", sCustomerNo);
            model.RouterDirectory.Add("sCustomerName", sCustomerName);
            model.RouterDirectory.Add("sPaymentStatus", sPaymentStatus);
            model.RouterDirectory.Add("sInvoiceStatus", sInvoiceStatus);
            model.RouterDirectory.Add("sContact", sContact);
            model.RouterDirectory.Add("sUserName", sUserName);

            // A missing start date becomes one month before today in yyyy-MM-dd form, and ViewBag
            // receives it so the view can show the date actually used.
            if (string.IsNullOrEmpty(sBeginDate))
            {
                sBeginDate = DateTime.Now.AddMonths(-1).ToString("yyyy-MM-dd");
                ViewBag.sBeginDate = sBeginDate;
            }

            if (string.IsNullOrEmpty(sEndDate))
            {
                sEndDate = DateTime.Now.ToString("yyyy-MM-dd");
                ViewBag.sEndDate = sEndDate;
            }

            // The sixth argument is passed as null because this page has no filter for it.
            model.Query = GetOrdersList(sStatus, sBeginDate, sEndDate, sCustomerNo, sPaymentStatus, null, sInvoiceStatus, sContact, sCustomerName, sUserName);

            // 资料总笔数
            pagerConfig.TotalRecord = model.Query.Count();
            // Sum runs only when at least one order matches; otherwise TotalAmount keeps its
            // default value.
            if (pagerConfig.TotalRecord > 0)
            {
                model.TotalAmount = model.Query.Sum(x => x.Amount);
            }

            // 换页计数
            int skip = (pagerConfig.CurrentPage - 1) * pagerConfig.PageSize;
            var orders = model.Query.Skip(skip).Take(pagerConfig.PageSize);

            model.PagerConfig = pagerConfig;
            model.Orders = orders.ToList();

            // These run only after Orders and PagerConfig are set on the model.
            CalculateOrderTotals(model);
            FormatOrderList(model);

            return View(model);
        }
        #endregion


        #region 待审核
        /// <summary>
        /// 待审核
        /// </summary>
        /// <returns></returns>
        private List<OrderInfo> GetUntestedCount()
        {
            // Keeps orders that are active and not approved, taking the customer short name and
            // status name from related records; ToList runs the query at once.
            var allComfirmedOrders = Context.Order.Where(x => x.IsActive && !x.Approved).Select(x => new OrderInfo
            {
                OrderNo = x.OrderNo,
                CreatedTime = x.CreatedTime,
                CustomerShortName = x.Customer.CustomerShortName,
                OrderName = x.OrderName,
                Contact = x.Contact,
                Amount = x.Amount,
                Paid = x.Paid,
                PaymentStatus = x.PaymentStatus,
                TransactionDate = x.TransactionDate,
                CustomerNo = x.CustomerNo,
                OrderStatusNo = x.OrderStatusNo,
                StatusDescription = x.OrderStatus.StatusName
            }).ToList();

            return allComfirmedOrders;
        }
        #endregion
    }
}
