/*
 * Holds the data for printing quotations: QuotationDetail rows, a CompanySetting, contact text,
 * totals, fees and a memo. The class stores these values without deriving any of them.
 */
using System.Collections.Generic;
using Com._welnoza.ClientWeb.Database;
namespace Com._welnoza.ClientWeb.Models
{
    public class PrintQuotationModel
    {
        public List<QuotationDetail> Orders { get; set; }

        public CompanySetting Settings { get; set; }

        /// <summary>
        /// Kept as a single string, while Nos holds integers as a list; nothing in this class
        /// converts between the two.
        /// </summary>
        public string QuotationIds { get; set; }

        /// <summary>
        /// 所选报价单的主键
        /// </summary>
        public List<int> Nos { get; set; }

        public int ColumnSpan1 { get; set; }

        public int ColumnCount { get; set; }

        public string Contact { get; set; }

        public decimal TotalMarketAmount { get; set; }

        public decimal TotalDiscount { get; set; }

        public decimal TotalAmount { get; set; }

        /// <summary>
        /// All four fees are nullable, so null stays distinct from a zero fee.
        /// </summary>
        public decimal? FeeDesign { get; set; }

        public decimal? FeeDelivery { get; set; }

        public decimal? FeeInstallation { get; set; }

        public decimal? FeeOther { get; set; }

        public string OrderMemo { get; set; }
    }
}
