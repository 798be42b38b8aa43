/*
 * Plain data classes with no logic beyond setting up lists: per-user performance rows, a finance
 * summary with income and expense item lists and paid and unpaid totals, chart input as labels,
 * series and value rows, and order amounts by date. The constructors that exist create empty
 * lists, so callers can add items straight away.
 */
using System;
using System.Collections.Generic;
using System.Web;

namespace Com._welnoza.ClientWeb.Model
{
    /// <summary>
    /// Unlike UserPerformanceQueryItem, this holds a count and percentage figures next to Amount
    /// and Profit; nothing here calculates the percentages.
    /// </summary>
    public class UserPerformanceReportItem
    {
        public int UserId { get; set; }

        public string UserName { get; set; }

        public int Number { get; set; }

        public decimal NumberPercent { get; set; }

        public decimal Amount { get; set; }

        public decimal AmountPercent { get; set; }

        public decimal Profit { get; set; }

        public decimal ProfitPercent { get; set; }
    }

    public class UserPerformanceQueryItem
    {
        public int UserId { get; set; }

        public string UserName { get; set; }

        public decimal Amount { get; set; }

        public int WorkFlowNo { get; set; }

        public int WorkFlowStepNo { get; set; }

        public decimal Profit { get; set; }
    }

    public class FinanceReport
    {
        public string sb { get; set; }

        public string se { get; set; }

        public bool? sf { get; set; }

        public bool? sd { get; set; }

        public bool? so { get; set; }

        public bool? ss { get; set; }

        public List<FinanceReportItem> InList { get; set; }

        public List<FinanceReportItem> OutList { get; set; }

        public decimal Balance { get; set; }

        public decimal TotalIn { get; set; }

        public decimal TotalOut { get; set; }

        public decimal OrderPaid { get; set; }

        public decimal OrderUnpaid { get; set; }

        public decimal OrderFactoryPaid { get; set; }

        public decimal OrderFactoryUnpaid { get; set; }

        public decimal StockInPaid { get; set; }

        public decimal StockInUnpaid { get; set; }

        /// <summary>
        /// Both lists start empty rather than null, so code can call Add or loop over them without
        /// checking first.
        /// </summary>
        public FinanceReport()
		{
            InList = new List<FinanceReportItem>();
            OutList = new List<FinanceReportItem>();
        }
    }

    public class FinanceReportItem
    {
        public string AccountTitle { get; set; }

        public decimal Amount { get; set; }
    }

    public class ChartModel
    {
        public string sb { get; set; }

        public string se { get; set; }

        public List<string> Labels { get; set; }

        /// <summary>
        /// Each inner list is one row of values; nothing here checks its count against Labels or
        /// Series.
        /// </summary>
        public List<List<decimal>> Data { get; set; }

        public List<string> Series { get; set; }

        /// <summary>
        /// Creates all three lists empty so a chart can be built up one label and series at a time.
        /// </summary>
        public ChartModel()
		{
            Labels = new List<string>();
            Data = new List<List<decimal>>();
            Series = new List<string>();
        }
    }

    public class OrderChartPerformance
    {
        public decimal Amount { get; set; }

        /// <summary>
        /// Date is a separate string that is set apart from OrderDate; the class does not keep the
        /// two in sync.
        /// </summary>
        public string Date { get; set; }

        public DateTime OrderDate { get; set; }
    }
}
