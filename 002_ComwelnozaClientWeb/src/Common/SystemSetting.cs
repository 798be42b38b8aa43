namespace Com._welnoza.ClientWeb.Common
{
    /// <summary>
    /// 绩效分配用到的公司设置项名称（CompanyConfiguration.SettingName）及订单号列表分隔符
    /// </summary>
    public static class SystemSetting
    {
        /// <summary>
        /// 绩效计算方式：1 按订单金额，其它按利润
        /// </summary>
        public const string SysDefaultAdministrativeAllocation = "PerformanceCalculationType";

        /// <summary>
        /// 绩效提成比例（%）
        /// </summary>
        public const string SysCalculatePerformanceBase = "PerformanceCalculationRatio";

        /// <summary>
        /// 批量结算时订单号之间的分隔符
        /// </summary>
        public const string Separator = ",";
    }
}
