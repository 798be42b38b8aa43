using System;
using System.Collections.Generic;

namespace Com._welnoza.ClientWeb.Model
{
    /// <summary>
    /// 厂家订单模型
    /// </summary>
    public class FactoryOrderModel
    {
        /// <summary>
        /// Orders and Details start as empty lists, so a factory order with no linked orders or
        /// line items can be enumerated without a null check.
        /// </summary>
        public FactoryOrderModel()
        {
            // This side holds OrderModel instances while each OrderModel holds OrderFactoryModel,
            // a different type, so the two models do not point back at each other's class.
            Orders = new List<OrderModel>();
            // Details holds FactoryOrderDetailModel, not the OrderDetailModel used on OrderModel,
            // so the two detail lists are not interchangeable.
            Details = new List<FactoryOrderDetailModel>();
        }
        /// <summary>
        /// 厂家订单编号
        /// </summary>
        public string FactoryOrderNo { get; set; }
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
        public double Price { get; set; }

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
        /// Price here is double while Amount, Discount and UnPaid are decimal, and OrderModel.Price
        /// is decimal, so copying between them needs an explicit conversion.
        /// </summary>
        public DateTime CreatedTime { get; set; }
        /// <summary>
        /// 订单列表
        /// </summary>
        public List<OrderModel> Orders { get; set; }
        /// <summary>
        /// 厂家订单明细
        /// </summary>
        public List<FactoryOrderDetailModel> Details { get; set; }
        /// <summary>
        /// 设置当前用户是否有支付权限
        /// </summary>
        public bool HasPaymentPermission { get; set; }
    }
}
