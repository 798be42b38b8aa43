namespace Com._welnoza.ClientWeb.Common
{
    /// <summary>
    /// JSON 返回结果代码：0 成功，1 失败
    /// </summary>
    public enum ReturnCode
    {
        Success = 0,
        Failed = 1
    }
}
