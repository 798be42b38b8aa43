namespace Com._welnoza.ClientWeb.Messages
{
    /// <summary>
    /// 通用提示及下载文件名
    /// </summary>
    public static class msgCommon
    {
        /// <summary>
        /// 财务报表PDF的下载文件名：{0} 开始日期，{1} 结束日期
        /// </summary>
        public const string FinanceReportPdfName = "财务报表{0}至{1}.pdf";
    }
}
