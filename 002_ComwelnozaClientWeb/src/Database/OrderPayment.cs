/*
 * Records one payment against an order, linked through OrderNo and the Order reference.
 */
using System;
using System.Web;

namespace Com._welnoza.ClientWeb.Database
{
    //订单的付款记录
    public class OrderPayment
    {
        public OrderPayment()
        {
        }
        public int PaymentNo { get; set; }
        public string OrderNo { get; set; }
        /// <summary>
        /// Decimal keeps money amounts exact, and no sign or range is checked here.
        /// </summary>
        public decimal Amount { get; set; }
        public string PaymentType { get; set; }
        public string Creator { get; set; }
        public DateTime CreateTime { get; set; }
        public string Memo { get; set; }
        public virtual Order Order { get; set; }
    }
}
