namespace Com._welnoza.ClientWeb.Common
{
    /// <summary>
    /// 控制器共用的常量：分页链接带的查询参数名、设置项名称
    /// </summary>
    public static class Constant
    {
        /// <summary>
        /// 联系人列表的查询参数：关键字
        /// </summary>
        public const string RouterL1 = "Keywords";

        /// <summary>
        /// 联系人列表的查询参数：客户编号
        /// </summary>
        public const string RouterL2 = "sCustomerNo";

        /// <summary>
        /// 设置项：客户订单模板
        /// </summary>
        public const string SettingName_OrderTemplate = "OrderTempLate";

        /// <summary>
        /// 设置项：外协订单模板
        /// </summary>
        public const string SettingName_FactoryTemplate = "FactoryTempLate";
    }
}
