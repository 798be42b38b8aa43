/*
 * Carries an order cost report: a date range kept as strings, summary totals in
 * OrderCostReportBasicInfo, and a list of named cost entries, each with a value and a percent.
 */
using System.Collections.Generic;

namespace Com._welnoza.ClientWeb.Model
{
    public class OrderCostReport
    {
        public string BeginDate { get; set; }
        public string EndDate { get; set; }
        public OrderCostReportBasicInfo BasicInfo { get; set; }
        /// <summary>
        /// 订单对应的成本列表，展开分拆当要求的粒度
        /// </summary>
        public List<OrderCostReportItem> List { get; set; }
        /// <summary>
        /// Both the list and the basic-info object are created here, so callers can add items or
        /// set totals without null checks.
        /// </summary>
        public OrderCostReport()
        {
            List = new List<OrderCostReportItem>();
            BasicInfo = new OrderCostReportBasicInfo();
        }

    }
    public class OrderCostReportBasicInfo
    {
        /// <summary>
        /// 销售额
        /// </summary>
        public decimal? TotalAmount { get; set; }

        /// <summary>
        /// This is the only non-nullable total, so it reads zero when unset, while the decimal
        /// totals read null.
        /// </summary>
        public int TotalNumber { get; set; }

        public decimal? TotalCost { get; set; }
        public decimal? TotalProfit { get; set; }
        public decimal? ProfitRatio { get; set; }
    }
    public class OrderCostReportItem
    {
        public string Name { get; set; }
        public decimal? Value { get; set; }
        public decimal? Percent { get; set; }
    }
}
