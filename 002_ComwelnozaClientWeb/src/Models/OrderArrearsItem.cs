namespace Com._welnoza.ClientWeb.Models
{
    public class OrderArrearsItem
    {
        /// <summary>
        /// 客户编号
        /// </summary>
        public int CustomerNo { get; set; }

        /// <summary>
        /// 客户名称
        /// </summary>
        public string CustomerName { get; set; }

        /// <summary>
        /// 欠数（未付清的订单数）
        /// </summary>
        public int Number { get; set; }

        /// <summary>
        /// 欠数金额
        /// </summary>
        public decimal Amount { get; set; }
    }
}
