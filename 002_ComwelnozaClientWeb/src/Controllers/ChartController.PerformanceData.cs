/*
 * Builds a column chart of active order amounts summed per calendar month, from the first of the
 * month two years back through the end of today. The database tags each order with a yyyyMM key.
 * Groups are read in ascending key order while a month cursor fills months without orders with
 * zeros.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Com._welnoza.ClientWeb.Utilities;
using System.Data.Entity;
using System.Data.Entity.SqlServer;
using Com._welnoza.ClientWeb.Models;
using Com._welnoza.ClientWeb.Database;
using Com._welnoza.ClientWeb.Model;
using System.Linq.Expressions;

namespace Com._welnoza.ClientWeb.Controllers {
    [Com._welnoza.ClientWeb.Utilities.Authorization]
    public partial class ChartController : BaseController {

        [Permission(PermissionNo = "P0604", IsJson = true)]
        public JsonResult GetPerformanceData() {
            var result = new JsonResult();
            result.JsonRequestBehavior = JsonRequestBehavior.AllowGet;
            var returnData = new ColumnChartData();
            returnData.Series.Add(new ColumnChartSeries() { name = "Per Day" });
            var startDate = DateTime.Now.AddYears(-2);
            // Truncates to the first of the month at midnight, e.g. 10 May 2024 becomes 1 May
            // 2022.
            startDate = new DateTime(startDate.Year, startDate.Month, 1);
            var startDateStr = startDate.ToString("yyyyMM");
            var endDate = DateTime.Now.AddDays(1);
            // Midnight tomorrow minus one millisecond gives 23:59:59.999 today, so today's orders
            // fall inside the inclusive bound.
            endDate = new DateTime(endDate.Year, endDate.Month, endDate.Day).AddMilliseconds(-1);
            var endDateStr = endDate.ToString("yyyyMM");
            var data = from e in Context.Order
                       where e.IsActive == true
                       && e.TransactionDate >= startDate
                       && e.TransactionDate <= endDate
                       select new OrderChartPerformance()
                       {
                           // StringConvert right-aligns digits in the given width, so months below
                           // 10 get a literal "0" before a one-wide field, making March 2023
                           // "202303". Fixed-width keys make string comparison follow month order.
                           Amount = e.Amount,
                           Date = SqlFunctions.StringConvert((decimal?)SqlFunctions.DatePart("year", e.TransactionDate), 4) +
                           (e.TransactionDate.Month >= 10 ? SqlFunctions.StringConvert((decimal?)SqlFunctions.DatePart("mm", e.TransactionDate), 2) :
                           "0" + SqlFunctions.StringConvert((decimal?)SqlFunctions.DatePart("mm", e.TransactionDate), 1))
                       };
            
            var grouped = (from e in data
                           group e by e.Date into g
                           orderby g.Key
                           select g);

            foreach (var item in grouped) {
                // Emits a zero for each cursor key that sorts before the current group's key.
                while (string.Compare(item.Key, startDateStr) > 0) {
                    returnData.Categories.Add(startDateStr);
                    returnData.Series[0].data.Add(0);
                    startDateStr = GetNextYearMonth(startDateStr);
                }
                returnData.Categories.Add(item.Key);
                returnData.Series[0].data.Add(Math.Round(item.Sum(i => i.Amount)));
                startDateStr = GetNextYearMonth(startDateStr);
            }

            // Pads months after the last group up to and including the current month.
            while (string.Compare(startDateStr, endDateStr) <= 0) {
                returnData.Categories.Add(startDateStr);
                returnData.Series[0].data.Add(0);
                startDateStr = GetNextYearMonth(startDateStr);
            }
            // total is always 0, and the chart data travels under msg.
            result.Data = new { total = 0, msg = returnData };
            return result;
        }
    }
}
