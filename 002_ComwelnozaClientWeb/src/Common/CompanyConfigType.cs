namespace Com._welnoza.ClientWeb.Common
{
    /// <summary>
    /// 公司配置（CompanyConfiguration.SettingName）的设置名称
    /// </summary>
    public enum CompanyConfigType
    {
        /// <summary>
        /// 订单列表显示客户标识
        /// </summary>
        ShowCustomer_Flag,

        /// <summary>
        /// 订单列表显示距离交期天数
        /// </summary>
        ShowOrderDueDay
    }
}
