namespace Com._welnoza.ClientWeb.Common
{
    /// <summary>
    /// JSON返回的结果代码
    /// </summary>
    public enum ResultCode
    {
        /// <summary>
        /// 数据不存在或不属于当前用户
        /// </summary>
        DataError = 1
    }
}
