/*
 * Holds one customer price statistic for an order detail line, shaped like FactoryOrderDetailPrice
 * but keyed by customer number and short name.
 */
using System;

namespace Com._welnoza.ClientWeb.Models
{
    /// <summary>
    /// 客户订单明细采购价格统计数据
    /// </summary>
    public class OrderDetailPrice
    {
        public int CustomerNo { get; set; }

        public string CustomerShortName { get; set; }

        public decimal Price { get; set; }

        public string Category { get; set; }

        public string Memo { get; set; }

        public string DetailText { get; set; }

        public DateTime TransactionDate { get; set; }

        /// <summary>
        /// Filled independently of TransactionDate.
        /// </summary>
        public string TransactionDateString { get; set; }
    }
}
