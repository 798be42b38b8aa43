namespace Com._welnoza.ClientWeb.Common
{
    /// <summary>
    /// 报表存储过程返回行的标记名
    /// </summary>
    public static class Key
    {
        /// <summary>
        /// QueryOrderCostReport 的汇总行（订单数、金额、成本、利润、利润率）的 ItemName
        /// </summary>
        public const string TotalNumber = "TotalNumber";
    }
}
