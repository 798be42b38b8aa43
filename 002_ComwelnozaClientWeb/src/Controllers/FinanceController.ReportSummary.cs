/*
 * Builds a finance summary for an inclusive date range. It totals active, approved orders,
 * non-deleted factory orders, and stock-ins with status 2 from suppliers not marked
 * system-reserved, then adds company account entries grouped by account title. The three flags
 * only decide which source totals appear as income or expense lines. Totals and balance are taken
 * from those lists at the end.
 */
using System;
using System.Linq;
using Com._welnoza.ClientWeb.Common;
using Com._welnoza.ClientWeb.Database;
using Com._welnoza.ClientWeb.Model;
using Com._welnoza.ClientWeb.Utilities;

namespace Com._welnoza.ClientWeb.Controllers
{
    [Authorization]
    public partial class FinanceController : BaseController
    {
        private FinanceReport GetReport(string startDateString, string endDateString, bool showOutFactoryOrder, bool showInOrder, bool showOutStockIn)
        {
            // DateTime.Parse throws on text it cannot read, so bad query input fails the whole
            // report.
            var startDate = DateTime.Parse(startDateString);
            var endDate = DateTime.Parse(endDateString);
            // Moves the end to the last millisecond of that day so the <= filters cover the whole
            // end date; an end of D 00:00 becomes D 23:59:59.999.
            endDate = endDate.AddDays(1).AddMilliseconds(-1);
            var orders = Context.Order.Where(n => n.IsActive && n.Approved && n.TransactionDate >= startDate && n.TransactionDate <= endDate);
            var factoryOrders = Context.FactoryOrder.Where(n => !n.IsDeleted && n.TransactionDate >= startDate && n.TransactionDate <= endDate);
            var stockInStatus = (byte)2;
            var stockIns = Context.StockIn.Where(n => n.Status == stockInStatus && n.StockInTime >= startDate && n.StockInTime <= endDate && !n.Supplier.IsSystemReserved);
            decimal? orderAmount, orderPaid, orderUnpaid, factoryOrderAmount, factoryOrderPaid, factoryOrderUnpaid, stockInAmount, stockInPaid, stockInUnpaid;
            // An empty set gets zero for all three figures. The ?? 0 guards cover sums that come
            // back null. Unpaid is amount minus paid rounded to two places; for example, 120.50
            // minus 80.25 gives 40.25.
            if (orders.Count() > 0)
            {
                orderAmount = orders.Sum(n => n.Amount);
                orderPaid = orders.Sum(n => n.Paid);
                orderUnpaid = Math.Round((orderAmount ?? 0) - (orderPaid ?? 0), 2);
            }
            else
            {
                orderAmount = 0;
                orderPaid = 0;
                orderUnpaid = 0;
            }
            if (factoryOrders.Count() > 0)
            {
                factoryOrderAmount = factoryOrders.Sum(n => n.Amount);
                factoryOrderPaid = factoryOrders.Sum(n => n.Paid);
                factoryOrderUnpaid = Math.Round((factoryOrderAmount ?? 0) - (factoryOrderPaid ?? 0), 2);
            }
            else
            {
                factoryOrderAmount = 0;
                factoryOrderPaid = 0;
                factoryOrderUnpaid = 0;
            }
            if (stockIns.Count() > 0)
            {
                stockInAmount = stockIns.Sum(n => n.Amount);
                stockInPaid = stockIns.Sum(n => n.Paid);
                stockInUnpaid = Math.Round((stockInAmount ?? 0) - (stockInPaid ?? 0), 2);
            }
            else
            {
                stockInAmount = 0;
                stockInPaid = 0;
                stockInUnpaid = 0;
            }
            // Paid and unpaid figures are filled in whatever the flags say; the flags only control
            // the list lines added below.
            var report = new FinanceReport()
            {
                OrderPaid = orderPaid ?? 0,
                OrderUnpaid = orderUnpaid ?? 0,
                OrderFactoryPaid = factoryOrderPaid ?? 0,
                OrderFactoryUnpaid = factoryOrderUnpaid ?? 0,
                StockInPaid = stockInPaid ?? 0,
                StockInUnpaid = stockInUnpaid ?? 0
            };
            if (showInOrder)
                report.InList.Add(new FinanceReportItem() { AccountTitle = "销售", Amount = orderAmount ?? 0 });
            if (showOutFactoryOrder)
                report.OutList.Add(new FinanceReportItem() { AccountTitle = "加工费", Amount = factoryOrderAmount ?? 0 });
            if (showOutStockIn)
                report.OutList.Add(new FinanceReportItem() { AccountTitle = "进货款", Amount = stockInAmount ?? 0 });

            // Each group's amounts are summed and go to InList when the title's type string equals
            // the name In, otherwise to OutList. Groups whose number matches no loaded title are
            // dropped.
            var accountGroup = Context.CompanyAccount.Where(n => n.IsActive && n.TransactionDate >= startDate && n.TransactionDate <= endDate).GroupBy(n => n.AccountTitleNo);
            var accountTitles = Context.AccountTitle.ToList();
            foreach (var g in accountGroup)
            {
                var accountTitle = accountTitles.FirstOrDefault(n => n.AccountTitleNo == g.Key);
                if (accountTitle != null)
                {
                    if (accountTitle.AccountTitleType == AccountTitleType.In.ToString())
                        report.InList.Add(new FinanceReportItem() { AccountTitle = accountTitle.AccountTitleName, Amount = g.Sum(n => n.Amount) });
                    else
                        report.OutList.Add(new FinanceReportItem() { AccountTitle = accountTitle.AccountTitleName, Amount = g.Sum(n => n.Amount) });
                }
            }
            // Totals include both the flagged source lines and the account-title lines.
            report.TotalIn = report.InList.Sum(n => n.Amount);
            report.TotalOut = report.OutList.Sum(n => n.Amount);
            // Balance is income minus expense rounded to two places; for example, 500 in and 320.5
            // out gives 179.5.
            report.Balance = Math.Round(report.TotalIn - report.TotalOut, 2);
            return report;
        }
    }
}
