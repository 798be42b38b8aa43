/*
 * Plain data for the printed delivery note of customer orders; nothing here computes the totals,
 * so whoever fills the model must keep them consistent with the detail rows.
 */
using System.Collections.Generic;
using Com._welnoza.ClientWeb.Database;

namespace Com._welnoza.ClientWeb.Models
{
    /// <summary>
    /// 出货单（客户订单）打印模型：所选订单的明细与合计，同 PrintFactoryDeliveryModel
    /// </summary>
    public class PrintDeliveryModel
    {
        /// <summary>
        /// The detail rows of all selected orders.
        /// </summary>
        public List<OrderDetail> Orders { get; set; }

        public CompanySetting Settings { get; set; }

        public int ColumnCount { get; set; }

        /// <summary>
        /// 联系电话（制单人手机、办公电话或公司电话）
        /// </summary>
        public string Phone { get; set; }

        public decimal TotalMarketAmount { get; set; }

        public decimal TotalDiscount { get; set; }

        public decimal TotalPaid { get; set; }

        public decimal TotalUnpaid { get; set; }

        public decimal TotalAmount { get; set; }

        public string OrderMemo { get; set; }

        /// <summary>
        /// The fees are nullable, so a fee that was never entered stays distinct from one of zero.
        /// </summary>
        public decimal? FeeDesign { get; set; }

        public decimal? FeeDelivery { get; set; }

        public decimal? FeeInstallation { get; set; }

        public decimal? FeeTax { get; set; }

        public decimal? FeeOther { get; set; }
    }
}
