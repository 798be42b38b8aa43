/*
 * Holds one page of stock-in records for a list view, the dropdown options used to filter them,
 * and an optional total amount; paging comes from PagerModel, and SupplierStatement derives from
 * this class and declares its own non-nullable TotalAmount, which hides this nullable one.
 */
using Com._welnoza.ClientWeb.Common;
using Com._welnoza.ClientWeb.Database;
using System.Collections.Generic;

namespace Com._welnoza.ClientWeb.Models
{
    public class StockInList : PagerModel
    {
        public StockInList()
            : base()
        {
            // Only the material dropdown is created here; every other list stays null until a
            // caller assigns it.
            DdlMaterial = new List<SimpleItemList>();
        }

        /// <summary>
        /// 入库材料列表
        /// </summary>
        public List<StockIn> List { get; set; }

        /// <summary>
        /// 分类下拉列表
        /// </summary>
        public List<SimpleItemList> DdlCategry { get; set; }

        /// <summary>
        /// 材料下拉列表
        /// </summary>
        public List<SimpleItemList> DdlMaterial { get; set; }
        /// <summary>
        /// 出入库类型下拉列表
        /// </summary>
        public List<SimpleItemList> DdlType { get; set; }

        /// <summary>
        /// 状态下拉列表
        /// </summary>
        public List<SimpleItemList> DdlStatus { get; set; }

        /// <summary>
        /// 供应商下拉列表
        /// </summary>
        public List<SimpleItemList> DdlSupplier { get; set; }

        /// <summary>
        /// Payment status dropdown list.
        /// </summary>
        public List<SimpleItemList> DdlPaymentStatus { get; set; }

        /// <summary>
        /// Payment type dropdown list.
        /// </summary>
        public List<SimpleItemList> DdlPaymentType { get; set; }

        /// <summary>
        /// 总金额
        /// </summary>
        public decimal? TotalAmount { get; set; }
    }
}
