/*
 * Rebuilds a return address sent from the browser as a JsUrl. Anything that isn't a local path
 * becomes empty, and otherwise the non-empty parameters are appended as an encoded query string.
 */
using System.Linq;
using System.Web;
using Com._welnoza.ClientWeb.Models;

namespace Com._welnoza.ClientWeb.Controllers
{
    public partial class BaseController
    {
        /// <summary>
        /// 把前端传来的返回页（JsUrl）组成地址：路径加上非空的查询参数；不是本站地址时返回空字符串
        /// </summary>
        public string GetUrl(JsUrl jsUrl)
        {
            // IsLocalUrl rejects absolute addresses to other hosts, so those, like a null or empty
            // input, give an empty string.
            if (jsUrl == null || string.IsNullOrEmpty(jsUrl.Url) || !Url.IsLocalUrl(jsUrl.Url))
            {
                return string.Empty;
            }
            if (jsUrl.Params == null)
            {
                return jsUrl.Url;
            }
            // Parameters with empty values are dropped, and the rest are URL-encoded: {page:"2",
            // q:""} gives "page=2".
            var query = string.Join("&", jsUrl.Params.Where(p => !string.IsNullOrEmpty(p.Value))
                .Select(p => HttpUtility.UrlEncode(p.Key) + "=" + HttpUtility.UrlEncode(p.Value)));
            // If every parameter was dropped, the bare path is returned without a trailing '?'.
            return string.IsNullOrEmpty(query) ? jsUrl.Url : jsUrl.Url + "?" + query;
        }
    }
}
