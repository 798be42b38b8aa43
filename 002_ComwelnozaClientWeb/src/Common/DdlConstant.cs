namespace Com._welnoza.ClientWeb.Common
{
    /// <summary>
    /// 页面下拉列表在ViewData中的键名
    /// </summary>
    public static class DdlConstant
    {
        /// <summary>
        /// 待办事项状态下拉
        /// </summary>
        public const string WaiverStatus = "DdlWaiverStatus";
    }
}
