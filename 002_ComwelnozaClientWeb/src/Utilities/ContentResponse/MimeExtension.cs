/*
 * MIME types set on downloaded responses: one for PDF files and one for legacy Excel workbooks.
 */
namespace Com._welnoza.ClientWeb.Utilities.ContentResponse
{
    /// <summary>
    /// 下载文件的 MIME 类型
    /// </summary>
    public static class MimeExtension
    {
        public const string Pdf = "application/pdf";

        public const string For_Excel = "application/vnd.ms-excel";
    }
}
