namespace Com._welnoza.ClientWeb.Messages
{
    /// <summary>
    /// 账本查询的文字
    /// </summary>
    public static class AccountBook
    {
        /// <summary>
        /// 账本导出的文件名：{0} 开始日期，{1} 结束日期
        /// </summary>
        public const string CompanyAccountBookExportName = "账本查询{0}至{1}.xls";
    }
}
