using Com._welnoza.ClientWeb.Common;

namespace Com._welnoza.ClientWeb.Models
{
    /// <summary>
    /// 供应商对账视图模型
    /// </summary>
    public class SupplierStatement : StockInList
    {
        /// <summary>
        /// 供应商名称
        /// </summary>
        public string CustomerName { get; set; }

        /// <summary>
        /// 提示信息
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// 总金额
        /// </summary>
        public decimal TotalAmount { get; set; }

        /// <summary>
        /// 总付款金额
        /// </summary>
        public decimal TotalPaid { get; set; }

        /// <summary>
        /// 未付款总金额
        /// </summary>
        public decimal TotalUnpaid { get; set; }
    }
}
