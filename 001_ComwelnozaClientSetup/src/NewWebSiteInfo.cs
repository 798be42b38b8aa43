/*
 * Carries the IIS binding string, site comment and web path used to create a site, all fixed at
 * construction.
 */
namespace Com._welnoza.ClientSetup
{
    /// <summary>
    /// 新网站信息（Step1 创建站点用）
    /// </summary>
    public class NewWebSiteInfo
    {
        public NewWebSiteInfo(string ip, string port, string hostHeader, string commentOfWebSite, string webPath)
        {
            // Parts are joined without checks, so ip "*", port "80" and an empty host give
            // "*:80:".
            BindString = string.Format("{0}:{1}:{2}", ip, port, hostHeader);
            CommentOfWebSite = commentOfWebSite;
            WebPath = webPath;
        }

        /// <summary>IIS 绑定 "ip:port:host"</summary>
        public string BindString { get; }
        public string CommentOfWebSite { get; }
        public string WebPath { get; }
    }
}
