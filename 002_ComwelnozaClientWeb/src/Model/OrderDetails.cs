using System.Data.SqlClient;
using Com._welnoza.ClientWeb.Database;

namespace Com._welnoza.ClientWeb.Model
{
    /// <summary>
    /// Flat row for one sales order line. Amount is stored in its own field, so nothing here keeps
    /// it equal to Number times Price.
    /// </summary>
    public class OrderDetailModel
    {
        /// <summary>
        /// 单据名称
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// 订单名称（产品名称）
        /// </summary>
        public string OrderName { get; set; }

        /// <summary>
        /// 分类
        /// </summary>
        public string Category { get; set; }

        /// <summary>
        /// 分类名称
        /// </summary>
        public string CategoryName { get; set; }

        /// <summary>
        /// 明细单功能备注
        /// </summary>
        public string DetailText { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public decimal Number { get; set; }

        /// <summary>
        /// 单价
        /// </summary>
        public decimal Price { get; set; }

        /// <summary>
        /// 总金额
        /// </summary>
        public decimal Amount { get; set; }

        /// <summary>
        /// 内部备注
        /// </summary>
        public string Memo { get; set; }

        /// <summary>
        /// 物料id
        /// </summary>
        public int? MaterialId { get; set; }
    }

    /// <summary>
    /// Adds the unit name to the order line entity so a view can show it next to the quantity.
    /// </summary>
    public class OrderDetails : OrderDetail
    {
        /// <summary>
        /// 单位名称
        /// </summary>
        public string UnitName { get; set; }
    }

    /// <summary>
    /// Adds the unit name and the process name to the factory order line entity for display.
    /// </summary>
    public class FactoryOrderDetails : FactoryOrderDetail
    {
        /// <summary>
        /// 单位名称
        /// </summary>
        public string UnitName { get; set; }

        /// <summary>
        /// 工序名称
        /// </summary>
        public string MaterialName { get; set; }
    }

    /// <summary>
    /// Adds the unit name to the quotation line entity for display.
    /// </summary>
    public class QuotationDetails : QuotationDetail
    {
        /// <summary>
        /// 单位名称
        /// </summary>
        public string UnitName { get; set; }
    }
}
