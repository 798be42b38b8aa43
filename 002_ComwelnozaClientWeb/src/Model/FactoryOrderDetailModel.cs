using System.Data.SqlClient;

namespace Com._welnoza.ClientWeb.Model
{
    /// <summary>
    /// 返回工厂订单详情模型
    /// </summary>
    public class FactoryOrderDetailModel
    {
        /// <summary>
        /// 订单名称
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// 产品名称
        /// </summary>
        public string OrderName { get; set; }

        /// <summary>
        /// 工序名称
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
    }
}
