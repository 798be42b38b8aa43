using System.Collections.Generic;
using Com._welnoza.ClientWeb.Database;

namespace Com._welnoza.ClientWeb.Models
{
    /// <summary>
    /// 库存统计视图模型
    /// </summary>
    public class StockList : PagerModel
    {
        /// <summary>
        /// 库存列表
        /// </summary>
        public List<Database.Stock> List { get; set; }
    }
}
