using System.Data.SqlClient;

namespace Com._welnoza.ClientWeb.Model
{
    /// <summary>
    /// Links one sales order number to one factory order number. Order name and customer name are
    /// carried alongside so a list can be shown without looking them up again.
    /// </summary>
    public class FactoryOrderRelationModel
    {
        /// <summary>
        /// 记录编号
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// 订单编号（卖产品单编号）
        /// </summary>
        public string OrderNo { get; set; }

        /// <summary>
        /// 工厂订单编号（买产品单）
        /// </summary>
        public string FactoryOrderNo { get; set; }

        /// <summary>
        /// 订单名称
        /// </summary>
        public string OrderName { get; set; }

        /// <summary>
        /// 客户名称（签单单位）
        /// </summary>
        public string CustomerName { get; set; }
    }
}
