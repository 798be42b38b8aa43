using Com._welnoza.ClientWeb.Database;

namespace Com._welnoza.ClientWeb.Models
{
    /// <summary>
    /// 报价明细数据模型
    /// </summary>
    public class QuotationItem : Quotation
    {
        /// <summary>
        /// 实际成交金额（含预付）
        /// </summary>
        public decimal RealAmount { get; set; }
    }
}
