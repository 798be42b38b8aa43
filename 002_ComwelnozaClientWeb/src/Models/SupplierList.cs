using System.Collections.Generic;
using Com._welnoza.ClientWeb.Database;

namespace Com._welnoza.ClientWeb.Models
{
    /// <summary>
    /// 供应商列表
    /// </summary>
    public class SupplierList : PagerModel
    {
        /// <summary>
        /// 列表
        /// </summary>
        public List<Supplier> List { get; set; }
    }
}
