namespace Com._welnoza.CommonHelper.ExtensionMethod
{
    /// <summary>
    /// 整数的扩展方法
    /// </summary>
    public static class IntExtensions
    {
        /// <summary>
        /// 是否为有效的Id（大于0）；页面用 -1 表示没有Id（新增）
        /// </summary>
        public static bool HasValue(this int value)
        {
            return value > 0;
        }
    }
}
