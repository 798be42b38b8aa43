/*
 * Content-Disposition value for a download; the file name is appended after it.
 */
namespace Com._welnoza.ClientWeb.Utilities.ContentResponse
{
    /// <summary>
    /// Content-Disposition 的取值，后接文件名
    /// </summary>
    public static class ContentType
    {
        public const string Attachment = "attachment;filename=";
    }
}
