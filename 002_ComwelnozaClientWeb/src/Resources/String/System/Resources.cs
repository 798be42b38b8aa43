namespace Com._welnoza.ClientWeb.Resources.String.System
{
    /// <summary>
    /// 系统文字资源
    /// </summary>
    public static class Resources
    {
        /// <summary>
        /// 付款状态下拉中“无需付款”一项
        /// </summary>
        public const string NoPaymentStatus = "无需付款";

        /// <summary>
        /// 订单账龄导出Excel的工作表名与标题
        /// </summary>
        public const string AgingReport = "订单账龄表";
    }
}
