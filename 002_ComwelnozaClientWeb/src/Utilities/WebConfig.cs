using System.Configuration;

namespace Com._welnoza.ClientWeb.Utilities
{
    /// <summary>
    /// Web.config 中的网站设置
    /// </summary>
    public static class WebConfig
    {
        /// <summary>
        /// 网站标题（appSettings 的 AppTitle）
        /// </summary>
        public static string AppTitle
        {
            get { return ConfigurationManager.AppSettings["AppTitle"]; }
        }
    }
}
