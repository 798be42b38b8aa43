/*
 * Extends the FactoryOrder database entity with prepayment fields and the real deal amount, so one
 * object carries both.
 */
using Com._welnoza.ClientWeb.Database;

namespace Com._welnoza.ClientWeb.Models
{
    public class FactoryOrderItem : FactoryOrder
    {
        /// <summary>
        /// 预付款
        /// </summary>
        public decimal? PrePaid { get; set; }

        /// <summary>
        /// Payment type of the PrePaid amount.
        /// </summary>
        public string PrePaidPaymentType { get; set; }

        public string PrePaidMemo { get; set; }

        /// <summary>
        /// 实际成交金额（含预付）
        /// </summary>
        public decimal RealAmount { get; set; }
    }
}
