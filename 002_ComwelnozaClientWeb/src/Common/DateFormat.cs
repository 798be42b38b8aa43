namespace Com._welnoza.ClientWeb.Common
{
    /// <summary>
    /// 报表、导出文件中的日期格式
    /// </summary>
    public static class DateFormat
    {
        /// <summary>
        /// 日期，如 2026-01-05
        /// </summary>
        public const string yyyyMMdd = "yyyy-MM-dd";

        /// <summary>
        /// 精确到万分之一秒的时间戳，用于生成文件名
        /// </summary>
        public const string yyyyMMddHHmmssffff = "yyyyMMddHHmmssffff";
    }
}
