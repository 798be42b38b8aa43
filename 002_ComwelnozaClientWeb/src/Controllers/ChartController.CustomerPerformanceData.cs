/*
 * Builds a monthly column chart of one customer's active order amounts, covering the first day of
 * the month two years back through the end of today. Orders are grouped in SQL by a "yyyyMM"
 * string key. Months without orders are filled with zeros, so the chart has one category per month
 * in order.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Runtime.CompilerServices;
using System.Data.Entity.SqlServer;
using Com._welnoza.ClientWeb.Database;
using Com._welnoza.ClientWeb.Model;
using Com._welnoza.ClientWeb.Utilities;
using Com._welnoza.ClientWeb.Models;

namespace Com._welnoza.ClientWeb.Controllers {
    public partial class ChartController : BaseController {

        #region 客户销量报表
        /// <summary>
        /// 获取客户销量报表数据
        /// </summary>
        /// <param name="sc">客户编号</param>
        [Permission(PermissionNo = "P0603", IsJson = true)]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public JsonResult GetCustomerPerformanceData(int sc) {
            var rs = new JsonResult();
            rs.JsonRequestBehavior = JsonRequestBehavior.AllowGet;
            ColumnChartData data = new ColumnChartData();
            data.Series.Add(new ColumnChartSeries() { name = "订单" });
            //将起始日期设置为两年前这个月的第一天
            DateTime startDate = DateTime.Now.AddYears(-2);
            startDate = new DateTime(startDate.Year, startDate.Month, 1);
            string date = startDate.ToString("yyyyMM");
            //将结束日期设置为今天的最后一刻
            var endDate = DateTime.Now.AddDays(1);
            // Midnight of tomorrow minus one millisecond, so every order made today passes the <=
            // filter.
            endDate = new DateTime(endDate.Year, endDate.Month, endDate.Day).AddMilliseconds(-1);
            string end = endDate.ToString("yyyyMM");

            // The lengths passed to StringConvert match the digit counts, so no padding is added.
            // A "0" is prepended for months below 10, which gives the six-character key the cursor
            // comparisons expect.
            IOrderedQueryable<IGrouping<string, OrderChartPerformance>> result = (from x in Context.Order where x.CustomerNo == sc && x.IsActive && x.TransactionDate >= startDate && x.TransactionDate <= endDate select new OrderChartPerformance { Amount = x.Amount, Date = SqlFunctions.StringConvert((decimal?)SqlFunctions.DatePart("yyyy", x.TransactionDate), 4) + (x.TransactionDate.Month >= 10 ? SqlFunctions.StringConvert((decimal?)SqlFunctions.DatePart("mm", x.TransactionDate), 2) : ("0" + SqlFunctions.StringConvert((decimal?)SqlFunctions.DatePart("mm", x.TransactionDate), 1))) }).GroupBy(x => x.Date).OrderBy(x => x.Key);

            foreach (var item in result) {
                // Adds a zero for every month before this group's key. This works only if the keys
                // and the "yyyyMM" cursor compare consistently as strings.
                while (string.Compare(item.Key, date) > 0) {
                    data.Categories.Add(date);
                    data.Series[0].data.Add(0);
                    date = GetNextYearMonth(date);
                }
                data.Categories.Add(item.Key);
                data.Series[0].data.Add(Math.Round(item.Sum(x => x.Amount), 2));
                // Steps the cursor past the month just written. For example, if the cursor is two
                // months behind a key, two zeros are added before it.
                date = GetNextYearMonth(date);
            }
            // Appends zero months after the last group, up to and including the current month.
            while (string.Compare(date, end) <= 0) {
                data.Categories.Add(date);
                data.Series[0].data.Add(0);
                date = GetNextYearMonth(date);
            }
            rs.Data = new ResultMsg<int, ColumnChartData>(0, data);
            return rs;
        }
        #endregion
    }
}
