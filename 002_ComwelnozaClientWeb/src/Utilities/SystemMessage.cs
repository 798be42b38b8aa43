namespace Com._welnoza.ClientWeb.Utilities
{
    /// <summary>
    /// 系统提示文字
    /// </summary>
    public static class SystemMessage
    {
        /// <summary>
        /// 个人空间近30天订单金额图表的数据系列名
        /// </summary>
        public const string VoucherPaymentHistory = "付款记录";
    }
}
