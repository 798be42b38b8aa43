namespace Com._welnoza.ClientWeb.Common
{
    /// <summary>
    /// JSON 返回错误代码：0 成功，1 未找到指定对象
    /// </summary>
    public enum ErrorCode
    {
        Success = 0,
        NoEntityFound = 1
    }
}
