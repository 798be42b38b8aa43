/*
 * Renders HTML into an A4 PDF by starting wkhtmltopdf from a configured folder, using either a
 * local file or an address fetched with cookies. Both methods build a quoted command line, wait up
 * to 60 seconds, and treat exit code 0 as success.
 */
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Collections.Generic;
using System.Web;

namespace Com._welnoza.ClientWeb.Utilities
{
    public class PdfHelper
    {
        /// <summary>
        /// Read once, when the class is first used. If the PDF_TOOLS_PATH app setting is missing,
        /// ToString on null throws and the type fails to initialise.
        /// </summary>
        public static string PDF_TOOLS_PATH = ConfigurationManager.AppSettings["PDF_TOOLS_PATH"].ToString();

        /// <summary>
        /// 把html转为pdf
        /// </summary>
        /// <param name="htmlFile"></param>
        /// <param name="pdfFile"></param>
        /// <returns></returns>
        public bool WKHtmlToPdf(string htmlFile, string pdfFile, bool isLandscape)
        {
            // No toc page: Debian's wkhtmltopdf (unpatched Qt) takes a single input document only.
            var newProcess = new Process();
            var orientation = isLandscape ? "Landscape" : "Portrait";
            var newStartInfo = new ProcessStartInfo
            {
                FileName = Path.Combine(PDF_TOOLS_PATH, "wkhtmltopdf"),
                Arguments = string.Format("--page-size A4 --default-header --zoom 0.64 --outline {1} --orientation \"{2}\" {0} \"file://{3}\" \"{4}\"", "", "--outline-depth 4", orientation, SafePathArgument(htmlFile), SafePathArgument(pdfFile)),
                WindowStyle = ProcessWindowStyle.Hidden
            };
            newProcess.StartInfo = newStartInfo;
            newProcess.Start();
            // ExitCode can only be read after the process exits, so a process still running after
            // 60 seconds makes that read throw InvalidOperationException.
            newProcess.WaitForExit(60000);
            var exitCode = newProcess.ExitCode;
            newProcess.Close();
            return exitCode == 0;
        }

        /// <summary>
        /// 把html转为pdf，带cookie
        /// </summary>
        /// <param name="htmlFile"></param>
        /// <param name="pdfFile"></param>
        /// <returns></returns>
        public bool WKHtmlToPdfDyn(string htmlFile, string pdfFile, bool isLandscape, List<KeyValuePair<string, string>> cookies)
        {
            // No toc page: Debian's wkhtmltopdf (unpatched Qt) takes a single input document only.
            var newProcess = new Process();
            string orientation = isLandscape ? "Landscape" : "Portrait";

            string args = string.Format("--page-size A4 --default-header --zoom 0.64 --outline --outline-depth 4 --orientation \"{0}\" \"{1}\" \"{2}\"", orientation, SafePathArgument(htmlFile), SafePathArgument(pdfFile));
            foreach (var kv in cookies)
            {
                // Each cookie is URL-encoded and put in front of the existing arguments, so
                // cookies come first and in reverse order: [(a,1),(b,2)] gives --cookie "b" "2"
                // --cookie "a" "1" followed by the page options.
                args = string.Format("{0} --cookie \"{1}\" \"{2}\" {3}", "", HttpUtility.UrlEncode(kv.Key), HttpUtility.UrlEncode(kv.Value), args);
            }

            var newStartInfo = new ProcessStartInfo
            {
                FileName = Path.Combine(PDF_TOOLS_PATH, "wkhtmltopdf"),
                Arguments = args,
                WindowStyle = ProcessWindowStyle.Hidden,
                UseShellExecute = true
            };
            newProcess.StartInfo = newStartInfo;
            newProcess.Start();
            newProcess.WaitForExit(60000);
            var exitCode = newProcess.ExitCode;
            newProcess.Close();
            return exitCode == 0;
        }

        /// <summary>
        /// 去掉路径中会破坏命令行引号的字符
        /// </summary>
        private static string SafePathArgument(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return path;
            }
            // Dropping double quotes keeps a path from closing its quoted argument early. Trimming
            // trailing backslashes keeps one from escaping the closing quote, e.g. C:\out\ →
            // C:\out.
            return path.Replace("\"", string.Empty).TrimEnd('\\');
        }
    }
}
