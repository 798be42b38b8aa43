/*
 * Serves order report and dashboard chart data: a cost summary view for a date range, a pie chart
 * of unpaid order balances grouped by transaction age, a column chart of the customers with the
 * largest unpaid balances, and workflow step lists as JSON. The JSON endpoints wrap their payload
 * in an object whose code is 0 when the series has data and 1 when it is empty. Each pie slice
 * comes from GetOrderAgingValue, which gets a date window from DetermineOderAgingDate and sums
 * Amount minus Paid. It sums only over active, approved orders with a positive amount whose
 * payment status is not the paid value. The customer chart applies the same filter and the same
 * balance formula, grouped by customer.
 */
using Com._welnoza.ClientWeb.Common;
using Com._welnoza.ClientWeb.Database;
using Com._welnoza.ClientWeb.Models;
using Com._welnoza.ClientWeb.Model;
using Com._welnoza.ClientWeb.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;

namespace Com._welnoza.ClientWeb.Controllers
{
    public partial class ChartController : BaseController
    {
        //订单成本统计表
        [Authorization]
        [Permission(PermissionNo = "P0606")]
        public ActionResult ChartOrderCost(OrderCostReport model)
        {
            var data = new List<QueryOrderCostReport_Result>();
            var basicInfo = new List<QueryOrderCostReport_Result>();
            var ItemList = new List<QueryOrderCostReport_Result>();

            if (string.IsNullOrEmpty(model.BeginDate))
            {
                // With no begin date, the range starts on the first day of the current month, with
                // the month zero-padded, so month 3 gives "-03-01".
                model.BeginDate = string.Format("{0}-{1}-01", DateTime.Now.Year, DateTime.Now.Month.ToString().PadLeft(2, '0'));
            }

            if (string.IsNullOrEmpty(model.EndDate))
            {
                // The end date is one month after the begin date, minus a day. A begin date on the
                // 1st of month 2 yields the last day of month 2, while a mid-month begin date ends
                // the day before the same day next month.
                model.EndDate = DateTime.Parse(model.BeginDate).AddMonths(1).AddDays(-1).ToString("yyyy-MM-dd");
            }

            data = Context.QueryOrderCostReport(DateTime.Parse(model.BeginDate), DateTime.Parse(model.EndDate)).ToList();
            // Rows named Key.TotalNumber are summary rows and are read by position, so the query
            // must return at least five of them in this order (count, amount, cost, profit,
            // ratio); fewer makes the indexing below throw.
            basicInfo = data.Where(x => x.ItemName == Key.TotalNumber).ToList();
            model.BasicInfo.TotalNumber =(int)basicInfo[0].ItemValue;
            model.BasicInfo.TotalAmount = basicInfo[1].ItemValue;
            model.BasicInfo.TotalCost = basicInfo[2].ItemValue;
            model.BasicInfo.TotalProfit = basicInfo[3].ItemValue;
            model.BasicInfo.ProfitRatio = basicInfo[4].ItemValue;

            // Every non-summary row becomes one list item carrying its name, value and percent.
            ItemList= data.Where(x => x.ItemName != Key.TotalNumber).ToList();
            foreach (var item in ItemList)
            {
                model.List.Add(new OrderCostReportItem {
                    Name = item.ItemName,Value=item.ItemValue,Percent=item.ItemPercent
                });
            }

            return View(model);
        }

        [Permission(PermissionNo = "P0000")]
        public JsonResult GetWorkFlowSteps(int WorkFlowNo)
        {
            JsonResult value = new JsonResult();
            // MVC's JsonResult rejects GET requests unless AllowGet is set, so this endpoint needs
            // it to answer a plain GET.
            value.JsonRequestBehavior = JsonRequestBehavior.AllowGet;
            value.Data = new
            {
                code = 0,
                data = BindWorkFlowStepDdl(WorkFlowNo, false)
                
            };

            return value;
        }


        //Dashboard 显示的图表数据

        //订单账期分析
        [Permission(PermissionNo = "P0408")]
        public ActionResult ChartOrderAging()
        {
            return View();
        }

        [Permission(PermissionNo = "P0408", IsJson = true)]
        public JsonResult GetOrderAgingData()
        {
            JsonResult value = new JsonResult();
            value.JsonRequestBehavior = JsonRequestBehavior.AllowGet;

            PieChartData pieChartData = new PieChartData();
            // The pie has a single series named after the application title, and every slice below
            // is added to Series[0].
            pieChartData.Series.Add(new PieChartSeries { name = WebConfig.AppTitle });


            // Each of the eight buckets gets its label from the enum description, its amount from
            // a separate GetOrderAgingValue query, and a fixed color.
            pieChartData.Series[0].data.Add(new PieChartSeriesItem
            {
                name = EnumHelper.GetEnumDescriptionByValue(typeof(OrderAgingType), ((int)OrderAgingType.一个月以内).ToString()),
                y = GetOrderAgingValue(OrderAgingType.一个月以内),
                color = "#3e89e0"
            });

            pieChartData.Series[0].data.Add(new PieChartSeriesItem
            {
                name = EnumHelper.GetEnumDescriptionByValue(typeof(OrderAgingType), ((int)OrderAgingType.一至三个月).ToString()),
                y = GetOrderAgingValue(OrderAgingType.一至三个月),
                color = "#6176ec"
            });

            pieChartData.Series[0].data.Add(new PieChartSeriesItem
            {
                name = EnumHelper.GetEnumDescriptionByValue(typeof(OrderAgingType), ((int)OrderAgingType.三至六个月).ToString()),
                y = GetOrderAgingValue(OrderAgingType.三至六个月),
                color = "#8e63e4"
            });

            pieChartData.Series[0].data.Add(new PieChartSeriesItem
            {
                name = EnumHelper.GetEnumDescriptionByValue(typeof(OrderAgingType), ((int)OrderAgingType.六至十二个月).ToString()),
                y = GetOrderAgingValue(OrderAgingType.六至十二个月),
                color = "#99d5fc"
            });

            pieChartData.Series[0].data.Add(new PieChartSeriesItem
            {
                name = EnumHelper.GetEnumDescriptionByValue(typeof(OrderAgingType), ((int)OrderAgingType.一至两年).ToString()),
                y = GetOrderAgingValue(OrderAgingType.一至两年),
                color = "#9fe47e"
            });

            pieChartData.Series[0].data.Add(new PieChartSeriesItem
            {
                name = EnumHelper.GetEnumDescriptionByValue(typeof(OrderAgingType), ((int)OrderAgingType.两至三年).ToString()),
                y = GetOrderAgingValue(OrderAgingType.两至三年),
                color = "#a1e3de"

            });

            pieChartData.Series[0].data.Add(new PieChartSeriesItem
            {
                name = EnumHelper.GetEnumDescriptionByValue(typeof(OrderAgingType), ((int)OrderAgingType.三至五年).ToString()),
                y = GetOrderAgingValue(OrderAgingType.三至五年),
                color = "#f5e460"
            });

            pieChartData.Series[0].data.Add(new PieChartSeriesItem
            {
                name = EnumHelper.GetEnumDescriptionByValue(typeof(OrderAgingType), ((int)OrderAgingType.五年以上).ToString()),
                y = GetOrderAgingValue(OrderAgingType.五年以上),
                color = "#dcc5a2"
            });
            
            // The loop walks backwards so that RemoveAt does not shift items that are still to be
            // checked. Buckets summing to exactly zero are dropped so the pie shows no empty
            // slices.
            for (int i = pieChartData.Series[0].data.Count - 1; i >= 0; i--)
            {
                if (pieChartData.Series[0].data[i].y == decimal.Zero)
                {
                    pieChartData.Series[0].data.RemoveAt(i);
                }
            }
            // When every bucket is zero, code 1 tells the client there is nothing to draw.
            if (pieChartData.Series[0].data.Count == 0)
            {
                value.Data = new
                {
                    code = 1,
                    data = pieChartData

                };
            }
            else
            {
                value.Data = new
                {
                    code = 0,
                    data = pieChartData

                };
            }
            return value;
        }
       
        [Permission(PermissionNo = "P0408", IsJson = true)]
        public JsonResult GetCustomerAgingData()
        {
            JsonResult value = new JsonResult();
            value.JsonRequestBehavior = JsonRequestBehavior.AllowGet;
            ColumnChartData pieChartData = new ColumnChartData();
            pieChartData.Series.Add(new ColumnChartSeries { name = WebConfig.AppTitle });
            var paymentStatus = ((int)OrderPaymentStatus.已支付).ToString();

            // A customer's balance is the sum of Amount minus Paid, with a null Paid counted as 0.
            // For example, orders of 100 with 40 paid and 50 with nothing paid give 110. Customers
            // are sorted by this balance, largest first, and only 15 are kept.
            var result = Context.Order.Where(x => x.IsActive == true && x.Approved == true && x.PaymentStatus!=paymentStatus && x.Amount > 0)
                .GroupBy(p => p.CustomerNo)
                .OrderByDescending(g => g.Sum(p => p.Amount - (p.Paid.HasValue ? p.Paid.Value : 0)))
                .Take(15); //获取前15条记录


            foreach (var item in result)
            {
                // The category label is taken from the first order's Customer. Categories and data
                // are added in step, so the entries at the same index belong together.
                pieChartData.Categories.Add(item.ToList()[0].Customer.CustomerShortName);
                // The balance is recomputed per group and rounded to two decimals, so 110.456
                // becomes 110.46.
                pieChartData.Series[0].data.Add(Math.Round(item.Sum(p => p.Amount - (p.Paid.HasValue ? p.Paid.Value : 0)), 2));
            }
            
            if (pieChartData.Series[0].data.Count == 0)
            {
                value.Data = new
                {
                    code = 1,
                    data = pieChartData

                };
            }
            else
            {
                value.Data = new
                {
                    code = 0,
                    data = pieChartData

                };
            }
            return value;
        }

        //返回账期的金额
        public decimal GetOrderAgingValue(OrderAgingType type)
        {
            DateTime? beginDate = null;
            DateTime endDate;
            // A null beginDate leaves the window open at the lower end, so every order older than
            // endDate falls into that bucket.
            DetermineOderAgingDate(type, out beginDate, out endDate);
            var paymentStatus = ((int)OrderPaymentStatus.已支付).ToString();

            var queryResults = Context.Order.Where(x => x.IsActive == true && x.Approved == true && x.PaymentStatus!= paymentStatus && x.Amount > 0);

            if (beginDate.HasValue)
                queryResults = queryResults.Where(c => c.TransactionDate >= beginDate.Value);

            // endDate is exclusive, so an order dated exactly at a bucket boundary counts in the
            // bucket whose range starts there.
            queryResults = queryResults.Where(c => c.TransactionDate < endDate);
            // Casting to decimal? makes Sum return null on an empty set instead of throwing, and
            // the next line maps that null to 0.
            var totalAmount = queryResults.Sum(x => (decimal?)(x.Amount - (x.Paid.HasValue ? x.Paid.Value : 0)));
            return totalAmount.HasValue ? totalAmount.Value : 0;
        }



        //内部方法

        private string GetNextYearMonth(string YearMonth)
        {
            // Expects a yyyyMM string whose month is its characters 4-5. For December the year is
            // incremented and the month reset to 01; otherwise the month is incremented and
            // zero-padded, so 09 becomes 10.
            if (YearMonth.Substring(4, 2) == "12")
            {
                return (int.Parse(YearMonth.Substring(0, 4)) + 1).ToString() + "01";
            }
            else
            {
                return YearMonth.Substring(0, 4) + (int.Parse(YearMonth.Substring(4, 2)) + 1).ToString().PadLeft(2, '0');
            }
        }

        private string GetNextDate(string date)
        {
            // Parses the date, adds one day and formats it as yyyy-MM-dd, so the last day of a
            // month rolls over to the 1st of the next.
            return DateTime.Parse(date).AddDays(1).ToString("yyyy-MM-dd");
        }
    }
}
