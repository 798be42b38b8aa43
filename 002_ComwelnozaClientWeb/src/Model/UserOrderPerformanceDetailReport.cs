/*
 * Builds a per-user order performance detail report: a header holding the user and the transaction
 * and delivery date ranges as strings, plus a list of rows. Each row comes from one order and this
 * user's handling record on it. The row constructor copies the order fields, formats dates as
 * yyyy-MM-dd and derives a profit. Nothing here sums Items into TotalAmount; a caller sets it.
 */
using System.Collections.Generic;
using System.Linq;

namespace Com._welnoza.ClientWeb.Model
{
    public class UserOrderPerformanceDetailReport
    {
        public UserOrderPerformanceDetailReport()
        {
            // Items starts as an empty list, so callers can add rows without a null check.
            Items = new List<UserOrderPerformanceDetailItem>();
        }

        /// <summary>
        /// 用户ID
        /// </summary>
        public int UserId { get; set; }

        /// <summary>
        /// 用户名称
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// 交易开始日期
        /// </summary>
        public string TBeginDate { get; set; }

        /// <summary>
        /// 交易结束日期
        /// </summary>
        public string TEndDate { get; set; }

        /// <summary>
        /// 配送开始日期
        /// </summary>
        public string CBeginDate { get; set; }

        /// <summary>
        /// 配送结束日期
        /// </summary>
        public string CEndDate { get; set; }

        /// <summary>
        /// Holds one row per pair of an order and the user's handling record on it, when the rows
        /// are built with the item constructor.
        /// </summary>
        public List<UserOrderPerformanceDetailItem> Items { get; set; }

        /// <summary>
        /// This total is nullable and is never computed from Items here, so it stays null unless a
        /// caller assigns it.
        /// </summary>
        public decimal? TotalAmount { get; set; }
    }

    /// <summary>
    /// The constructor needs a non-null order and orderUser, because it dereferences both without
    /// checks.
    /// </summary>
    public class UserOrderPerformanceDetailItem
    {
        /// <summary>
        /// 由订单及该员工在订单中的经办记录生成一行
        /// </summary>
        public UserOrderPerformanceDetailItem(Database.Order order, Database.OrderUser orderUser)
        {
            OrderNo = order.OrderNo;
            OrderName = order.OrderName;
            // These lines read through the WorkFlowStep and Customer navigation properties, so
            // both must be non-null or a NullReferenceException is thrown.
            StepName = orderUser.WorkFlowStep.WorkFlowStepName;
            CustomerName = order.Customer.CustomerShortName;
            TransactionDate = order.TransactionDate.ToString("yyyy-MM-dd");
            // A missing completion date becomes an empty string, not null, so the field always
            // holds text.
            CompleteDate = order.CompletionDate == null ? "" : order.CompletionDate.Value.ToString("yyyy-MM-dd");
            // OrderAmount also feeds the profit below: with Amount 1000 and a first cost record
            // whose TotalFee is 600, OrderProfit is 400.
            OrderAmount = order.Amount;
            CtAmount = orderUser.CtAmount;
            // 利润按第一条成本记录计算，没有成本记录时为空
            OrderProfit = order.OrderCost.Count == 0 ? null : order.Amount - order.OrderCost.First().TotalFee;
        }

        /// <summary>
        ///  订单号码
        /// </summary>
        public string OrderNo { get; set; }

        /// <summary>
        /// 订单名称
        /// </summary>
        public string OrderName { get; set; }

        /// <summary>
        /// 步骤名称
        /// </summary>
        public string StepName { get; set; }
        
        /// <summary>
        /// 客户名称
        /// </summary>
        public string CustomerName { get; set; }
        
        /// <summary>
        /// 交易日期
        /// </summary>
        public string TransactionDate { get; set; }
        
        /// <summary>
        /// 完成日期
        /// </summary>
        public string CompleteDate { get; set; }
        
        /// <summary>
        /// 订单金额
        /// </summary>
        public decimal OrderAmount { get; set; }
        
        /// <summary>
        /// 派工金额
        /// </summary>
        public decimal? CtAmount { get; set; }
        
        /// <summary>
        /// 订单表现
        /// </summary>
        public decimal? OrderProfit { get; set; }
    }
}
