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

        /// <summary>
        /// 订单外发单关联ID
        /// </summary>
        public int OrderFactoryOrderNo { get; set; }

        /// <summary>
        /// 订单编号
        /// </summary>
        public string OrderNo { get; set; }

        /// <summary>
        /// 工厂编号
        /// </summary>
        public int FactoryId { get; set; }

        /// <summary>
        /// 工厂编号
        /// </summary>
        public int FactoryNo { get; set; }

        /// <summary>
        /// 外发单销售金额
        /// </summary>
        public decimal OrderAmount { get; set; }

        /// <summary>
        /// 外发单金额
        /// </summary>
        public decimal ProductionAmount { get; set; }

        /// <summary>
        /// 外发金额
        /// </summary>
        public decimal TakeAmount { get; set; }

        /// <summary>
        /// 外发单创建人
        /// </summary>
        public string ProductionCreator { get; set; }

        /// <summary>
        /// 外发单创建时间
        /// </summary>
        public System.DateTime ProductionCreateTime { get; set; }

        /// <summary>
        /// 外发单创建时间（yyyy-MM-dd HH:mm）
        /// </summary>
        public string ProductionCreateTimeString { get; set; }

        /// <summary>
        /// 外发单创建时间
        /// </summary>
        public System.DateTime CreateTime { get; set; }

        /// <summary>
        /// 订单创建时间
        /// </summary>
        public System.DateTime OrderTime { get; set; }

        /// <summary>
        /// 预计交货日期
        /// </summary>
        public System.DateTime? EstimatedDeliveryDate { get; set; }

        /// <summary>
        /// 预计交货日期（yyyy-MM-dd）
        /// </summary>
        public string EstimatedDeliveryDateString { get; set; }
    }
}
