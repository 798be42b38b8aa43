using System.Collections.Generic;

namespace Com._welnoza.ClientWeb.Models
{
    /// <summary>
    /// 前端以JSON传来的返回页地址：页面路径与查询参数（列表页的查询条件、页码等）
    /// </summary>
    public class JsUrl
    {
        /// <summary>
        /// 页面路径，如 /Order/Index
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// 查询参数
        /// </summary>
        public Dictionary<string, string> Params { get; set; }
    }
}
