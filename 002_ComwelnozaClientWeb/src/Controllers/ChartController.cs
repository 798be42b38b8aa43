/*
 * Serves the customer statistics chart pages and the JSON data behind their column charts. The
 * page actions only render views, some seeding a default date range or a customer list. The data
 * actions parse a date range, filter active orders whose transaction date falls inside it, group
 * and sum amounts, and fill a single-series ColumnChartData. That result is wrapped in a ResultMsg
 * with code 0. Every action sits behind the class-level Authorization attribute and a per-action
 * Permission code.
 */
using Com._welnoza.ClientWeb.Common;
using Com._welnoza.ClientWeb.Database;
using Com._welnoza.ClientWeb.Models;
using Com._welnoza.ClientWeb.Utilities;
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace Com._welnoza.ClientWeb.Controllers
{
    /// <summary>
    /// 客户图表统计
    /// </summary>
    [Authorization]
    public partial class ChartController: BaseController
    {
        /// <summary>
        /// 成品订单统计
        /// </summary>
        /// <param name="sb"></param>
        /// <param name="se"></param>
        /// <returns></returns>
        [Permission(PermissionNo = "P0601")]
        public ActionResult Order(string sb, string se)
        {
            // The default range runs from one month before now to today, as yyyy-MM-dd strings,
            // whatever sb and se hold.
            ViewData["sb"] = DateTime.Now.AddMonths(-1).ToString("yyyy-MM-dd");
            ViewData["se"] = DateTime.Now.ToString("yyyy-MM-dd");
            return View();
        }

        /// <summary>
        /// 客户订单统计
        /// </summary>
        /// <param name="sb"></param>
        /// <param name="se"></param>
        /// <returns></returns>
        [Permission(PermissionNo = "P0602")]
        public ActionResult Customer(string sb, string se)
        {
            // Same default one-month range as the Order page.
            ViewData["sb"] = DateTime.Now.AddMonths(-1).ToString("yyyy-MM-dd");
            ViewData["se"] = DateTime.Now.ToString("yyyy-MM-dd");
            return View();
        }

        /// <summary>
        /// 客户业绩统计
        /// </summary>
        /// <returns></returns>
        [Permission(PermissionNo = "P0604")]
        public ActionResult Performance()
        {
            return View();
        }

        /// <summary>
        /// 客户业绩统计
        /// </summary>
        /// <returns></returns>
        [Permission(PermissionNo = "P0603")]
        public ActionResult CustomerPerformance()
        {
            // Fills ViewBag.Customer from the base class helper so the view can render its
            // customer selector.
            ViewBag.Customer = BindCustomerDdl();
            return View();
        }

        /// <summary>
        /// 成品订单统计数据
        /// </summary>
        /// <param name="sb"></param>
        /// <param name="se"></param>
        /// <returns></returns>
        [Permission(PermissionNo = "P0601", IsJson = true)]
        public JsonResult GetOrderData(string sb, string se)
        {
            var result = new JsonResult();
            // AllowGet lets the chart script fetch this data with a GET request.
            result.JsonRequestBehavior = JsonRequestBehavior.AllowGet;

            var data = new ColumnChartData();
            data.Series.Add(new ColumnChartSeries() { name = "付款统计" });
            // DateTime.Parse throws on a null or unparseable string, so both dates are required.
            DateTime startDate = DateTime.Parse(sb);
            DateTime endDate = DateTime.Parse(se);
            // Moves the end to the last millisecond of that day, so a bare date like midnight
            // still includes every order on it.
            endDate = endDate.AddDays(1).AddMilliseconds(-1);
            var list = Context.OrderDetail.Where(o => o.Order.IsActive && o.Order.TransactionDate >= startDate && o.Order.TransactionDate <= endDate);
            // Sums the parent order's Amount once per detail row, then sorts categories from
            // largest total to smallest.
            var groupList = list.GroupBy(o => o.ReportCategory).OrderByDescending(o => o.Sum(p => p.Order.Amount)).ToList();
            foreach (var g in groupList)
            {
                data.Categories.Add(g.Key);
                // Each summed amount is scaled by 0.17 and rounded to two decimals, so a total of
                // 1000 plots as 170.00.
                data.Series[0].data.Add(Math.Round(g.Sum(t => t.Order.Amount * 0.17m), 2));
            }
            result.Data = new ResultMsg<int, ColumnChartData>(0, data);
            return result;
        }

        /// <summary>
        /// 客户成交统计数据
        /// </summary>
        /// <param name="sb"></param>
        /// <param name="se"></param>
        /// <returns></returns>
        [Permission(PermissionNo = "P0602", IsJson = true)]
        public JsonResult GetCustomerData(string sb, string se)
        {
            var result = new JsonResult();
            result.JsonRequestBehavior = JsonRequestBehavior.AllowGet;

            var data = new ColumnChartData();
            data.Series.Add(new ColumnChartSeries() { name = "付款统计" });
            DateTime startDate = DateTime.Parse(sb);
            DateTime endDate = DateTime.Parse(se);
            endDate = endDate.AddDays(1).AddMilliseconds(-1);
            var list = Context.Order.Where(o => o.IsActive && o.TransactionDate >= startDate && o.TransactionDate <= endDate);
            // Keeps only the 15 customers with the highest totals.
            var groupList = list.GroupBy(o => o.CustomerNo).OrderByDescending(o => o.Sum(p => p.Amount)).Take(15).ToList();
            foreach (var g in groupList)
            {
                // The label comes from the first order in the group, since all of its orders share
                // one CustomerNo.
                data.Categories.Add(g.ToList()[0].Customer.CustomerShortName);
                data.Series[0].data.Add(Math.Round(g.Sum(t => t.Amount), 2));
            }
            result.Data = new ResultMsg<int, ColumnChartData>(0, data);
            return result;
        }
    }
}
