namespace Com._welnoza.ClientWeb.Utilities
{
    /// <summary>
    /// 财务页面共用的返回码与显示格式
    /// </summary>
    public static class Miscellaneous
    {
        /// <summary>
        /// JSON 返回码：成功
        /// </summary>
        public const int ResponseSuccess = 0;

        /// <summary>
        /// JSON 返回码：失败
        /// </summary>
        public const int ResponseFail = 1;

        /// <summary>
        /// 页面及自动备注中的日期格式
        /// </summary>
        public const string DisplayDateFormat = "yyyy-MM-dd";
    }
}
