using System.Data.SqlClient;

namespace Com._welnoza.ClientWeb.Model
{
    /// <summary>
    /// 返回订货单统计列表模型
    /// </summary>
    public class OrderFactoryModel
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
        /// 工厂名称
        /// </summary>
        public string FactoryName { get; set; }

        /// <summary>
        /// 工厂订单编号
        /// </summary>
        public string FactoryOrderNo { get; set; }

        /// <summary>
        /// 产品备注
        /// </summary>
        public string Memo { get; set; }

        /// <summary>
        /// 明细单功能备注
        /// </summary>
        public string DetailText { get; set; }
    }
}
