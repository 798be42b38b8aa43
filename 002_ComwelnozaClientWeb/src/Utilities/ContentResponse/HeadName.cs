/*
 * The response header name under which a download's file name is sent.
 */
namespace Com._welnoza.ClientWeb.Utilities.ContentResponse
{
    /// <summary>
    /// 响应头名称
    /// </summary>
    public static class HeadName
    {
        public const string ContentDisposition = "Content-Disposition";
    }
}
