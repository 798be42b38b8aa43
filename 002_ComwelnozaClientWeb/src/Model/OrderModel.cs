using System;
using System.Collections.Generic;

namespace Com._welnoza.ClientWeb.Model
{
    /// <summary>
    /// 礼品订单模型
    /// </summary>
    public class OrderModel
    {
        /// <summary>
        /// Both lists start empty rather than null, so views and mappers can enumerate or append to
        /// them on a freshly built model without a null check. FactoryOrders is not set here and
        /// stays null until assigned.
        /// </summary>
        public OrderModel()
        {
            // Factories and FactoryOrders share the same element type and description, but only
            // Factories gets an empty list; code reading FactoryOrders must still allow for null.
            this.Factories = new List<OrderFactoryModel>();
            // Details starts empty, so an order with no line items renders as an empty list rather
            // than failing on enumeration.
            this.Details = new List<OrderDetailModel>();
        }
        /// <summary>
        /// 订单编号
        /// </summary>
        public string OrderNo { get; set; }
        /// <summary>
        ///订单名称
        /// </summary>
        public string OrderName { get; set; }

        /// <summary>
        /// 联系人
        /// </summary>
        public string Contact { get; set; }
        /// <summary>
        /// 客户名称
        /// </summary>
        public string CustomerName { get; set; }
        /// <summary>
        /// 实际金额
        /// </summary>
        public decimal Amount { get; set; }
        /// <summary>
        /// 折扣
        /// </summary>
        public decimal? Discount { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public int Number { get; set; }
        /// <summary>
        /// 单价
        /// </summary>
        public decimal Price { get; set; }

        /// <summary>
        /// 厂家
        /// </summary>
        public string FactoryName { get; set; }
        /// <summary>
        /// 礼品种类
        /// </summary>
        public string CategoryName { get; set; }
        /// <summary>
        /// 详情
        /// </summary>
        public string DetailText { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Memo { get; set; }
        /// <summary>
        /// 订单状态
        /// </summary>
        public string OrderStatus { get; set; }
        /// <summary>
        /// 支付状态
        /// </summary>
        public string PaymentStatus { get; set; }
        /// <summary>
        /// 未支付金额
        /// </summary>
        public decimal UnPaid { get; set; }
        /// <summary>
        /// 成交日期
        /// </summary>
        public string TransactionDate { get; set; }
        /// <summary>
        /// 配送类型
        /// </summary>
        public string DeliveryType { get; set; }
        /// <summary>
        /// 配送地址
        /// </summary>
        public string DeliveryAddress { get; set; }
        /// <summary>
        /// CreatedTime is a non-nullable DateTime, so an unset model holds DateTime.MinValue, while
        /// TransactionDate is a string and is null when unset.
        /// </summary>
        public DateTime CreatedTime { get; set; }
        /// <summary>
        /// 厂家订单列表
        /// </summary>
        public List<OrderFactoryModel> Factories { get; set; }
        /// <summary>
        /// 订单的第一个产品的标题
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// 厂家订单列表
        /// </summary>
        public List<OrderFactoryModel> FactoryOrders { get; set; }
        /// <summary>
        /// 订单明细
        /// </summary>
        public List<OrderDetailModel> Details { get; set; }
        /// <summary>
        /// 设置当前用户是否有支付权限
        /// </summary>
        public bool HasPaymentPermission { get; set; }
    }
}
