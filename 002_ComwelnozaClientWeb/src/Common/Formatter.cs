namespace Com._welnoza.ClientWeb.Common
{
    /// <summary>
    /// 日期时间显示格式
    /// </summary>
    public static class Formatter
    {
        /// <summary>
        /// 日期加时分，如 2026-01-05 14:30
        /// </summary>
        public const string DateMinuteFormatter = "yyyy-MM-dd HH:mm";
    }
}
