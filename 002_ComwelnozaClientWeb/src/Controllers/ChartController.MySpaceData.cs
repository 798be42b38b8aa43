/*
 * Builds the JSON for a daily column chart of active order amounts over the last 30 days through
 * the end of today. Orders are filtered and grouped in SQL by a yyyy-MM-dd key. The groups are
 * then walked in key order while a dateFrom cursor, advanced with GetNextDate, inserts zero-valued
 * days for gaps so that categories and data stay index-aligned. Labels are cut to MM-dd, and the
 * result is wrapped with Status 0.
 */
using Com._welnoza.ClientWeb.Database;
using Com._welnoza.ClientWeb.Model;
using Com._welnoza.ClientWeb.Utilities;
using System;
using System.Data.Entity.SqlServer;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace Com._welnoza.ClientWeb.Controllers
{
    public partial class ChartController : BaseController
    {
        public JsonResult GetMySpaceData()
        {
            JsonResult jsonResult = new JsonResult();
            jsonResult.JsonRequestBehavior = JsonRequestBehavior.AllowGet;
            Com._welnoza.ClientWeb.Models.ColumnChartData response = new Com._welnoza.ClientWeb.Models.ColumnChartData();
            response.Series.Add(new Com._welnoza.ClientWeb.Models.ColumnChartSeries { name = Utilities.SystemMessage.VoucherPaymentHistory });
            // Keeps the current time of day, so orders from earlier on that first day fall outside
            // the range.
            DateTime startDate = DateTime.Now.AddDays(-30);
            var dateFrom = startDate.ToString("yyyy-MM-dd");
            DateTime endDate = DateTime.Now.AddDays(1);
            // Midnight tomorrow minus one millisecond is today at 23:59:59.999, which makes the
            // upper bound cover all of today.
            endDate = new DateTime(endDate.Year, endDate.Month, endDate.Day).AddMilliseconds(-1);
            var dateTo = endDate.ToString("yyyy-MM-dd");

            // The Date key is built in SQL with a zero-padded month and day, so ordinal string
            // order matches date order; for example, month 3 becomes "0" plus "3", giving "03".
            var results = Context.Order.Where(o => o.IsActive &&
                                                   o.TransactionDate >= startDate &&
                                                   o.TransactionDate <= endDate)
                                         .Select(x => new OrderChartPerformance
                                         {
                                             OrderDate = x.TransactionDate,
                                             Amount = x.Amount,
                                             Date = SqlFunctions.StringConvert((decimal?)SqlFunctions.DatePart("yy", x.TransactionDate), 4) + "-" + (x.TransactionDate.Month >= 10 ? SqlFunctions.StringConvert((decimal?)SqlFunctions.DatePart("m", x.TransactionDate), 2) : "0" + SqlFunctions.StringConvert((decimal?)SqlFunctions.DatePart("m", x.TransactionDate), 1)) + "-" + (x.TransactionDate.Day >= 10 ? SqlFunctions.StringConvert((decimal?)SqlFunctions.DatePart("d", x.TransactionDate), 2) : "0" + SqlFunctions.StringConvert((decimal?)SqlFunctions.DatePart("d", x.TransactionDate), 1))
                                         })
                                         .GroupBy(x => x.Date)
                                         .OrderBy(x => x.Key);

            foreach (var group in results)
            {
                // Pads each day before this group's key with a zero entry; string comparison is
                // valid because both values use yyyy-MM-dd.
                while (string.Compare(group.Key, dateFrom) > 0)
                {
                    response.Categories.Add(dateFrom);
                    response.Series[0].data.Add(0);
                    dateFrom = GetNextDate(dateFrom);
                }

                response.Categories.Add(group.Key);
                response.Series[0].data.Add(Math.Round(group.Sum(x => x.Amount)));
                // Relies on dateFrom now equaling the group key, so one step moves past it.
                dateFrom = GetNextDate(dateFrom);
            }

            // Fills zero days after the last order through today.
            while (string.Compare(dateFrom, dateTo) <= 0)
            {
                response.Categories.Add(dateFrom);
                response.Series[0].data.Add(0);
                dateFrom = GetNextDate(dateFrom);
            }

            if (response.Categories.Count == 0)
            {
                while (string.Compare(dateFrom, dateTo) <= 0)
                {
                    response.Categories.Add(dateFrom);
                    response.Series[0].data.Add(0);
                    dateFrom = GetNextDate(dateFrom);
                }
            }

            for (int i = 0; i < response.Categories.Count; i++)
            {
                // Drops the "yyyy-" prefix, leaving MM-dd labels.
                response.Categories[i] = response.Categories[i].Substring(5);
            }

            jsonResult.Data = new
            {
                Status = 0,
                Data = response
            };

            return jsonResult;
        }
    }
}
