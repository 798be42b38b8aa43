/*
 * Nests the service status enum inside a static class, so callers write
 * Enumer.ServiceStatusFlag.Success.
 */
namespace Com._welnoza.ClientWeb.Common
{
    /// <summary>
    /// 页面调用的JSON服务所用的枚举
    /// </summary>
    public static class Enumer
    {
        /// <summary>
        /// JSON服务的返回状态（成功大于0，失败小于0，同JsonMessage的规则）
        /// </summary>
        public enum ServiceStatusFlag
        {
            Success = 1,
            Error = -1
        }
    }
}
