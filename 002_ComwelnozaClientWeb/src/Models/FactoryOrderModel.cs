/*
 * View models for the order pages. FactoryOrderModel extends the FactoryOrder entity with dropdown
 * lists and form fields, and BindFromOrderEntity fills it from a loaded entity. JsonOrder carries
 * one order line as flat properties for JSON exchange. CustomerStatement, OrderAging and
 * FactoryStatement extend list types with a customer name and a message.
 */
using System;
using System.Collections.Generic;
using System.Web;
using Com._welnoza.ClientWeb.Common;
using Com._welnoza.ClientWeb.Database;
using Com._welnoza.ClientWeb.Model;

namespace Com._welnoza.ClientWeb.Models
{
    /// <summary>
    /// 工单表，对应前端页面也是这个
    /// </summary>
    public class FactoryOrderModel : FactoryOrder
    {
        // 工厂下拉列表
        public List<SimpleItemList> DdlFactory { get; set; }
        // 付款方式
        public List<SimpleItemList> DdlPaymentType { get; set; }
        // 计价方式
        public List<SimpleItemList> DdlPriceUnit { get; set; }
        /// <summary>
        /// Not part of the entity; BindFromOrderEntity sets it to the entity's Amount, so both
        /// start equal.
        /// </summary>
        public decimal RealAmount { get; set; }
        //前端需要转换的数据
        public string OrderDetailString { get; set; }
        /// <summary>
        /// 工厂列表
        /// </summary>
        public List<OrderFactoryModel> FactoryList { get; set; }
        // 工单列表
        public List<FactoryOrderRelationModel> RelationList { get; set; }
        /// <summary>
        /// Declared here only; nothing in this class reads or sets it.
        /// </summary>
        public string hContactNo { get; set; }
        // 交易时间
        public string TransactionDateStr { get; set; }
        /// <summary>
        /// 为了限制一个工单一个分配工作流问题
        /// </summary>
        public string WorkFlowIsNull { get; set; }
        //返回URL
        public string BackURL { get; set; }
        //防止表单重复提交
        public string Token { get; set; }
        //订单模板
        public string OrderTemplate { get; set; }
        
        /// <summary>
        /// A public field rather than a property, and the constructor does not create it, so it
        /// stays null until assigned.
        /// </summary>
        public List<FactoryOrderRelationModel> RecentOrders;

        /// <summary>
        /// 构造函数
        /// </summary>
        public FactoryOrderModel()
        {
            // These three collections start empty instead of null; the dropdown lists and
            // RecentOrders get no such default.
            FactoryList = new List<OrderFactoryModel>();
            FactoryOrderDetail = new List<FactoryOrderDetail>();
            RelationList = new List<FactoryOrderRelationModel>();
        }

        /// <summary>
        /// 从数据库Model转换为JSON的Model
        /// </summary>
        /// <param name="order"></param>
        public void BindFromOrderEntity(FactoryOrder order)
        {
            // Copies only the fields listed here. Dropdowns, FactoryList, RelationList and the
            // form fields such as Token and BackURL keep whatever they already held.
            FactoryOrderNo = order.FactoryOrderNo;
            TransactionDate = order.TransactionDate;
            FactoryNo = order.FactoryNo;
            Contact = order.Contact;
            OrderName = order.OrderName;
            Amount = order.Amount;
            ExpectDeliveryDate = order.ExpectDeliveryDate;
            Memo = order.Memo;
            PaymentStatus = order.PaymentStatus;
            OrderStatus = order.OrderStatus;
            MarketAmount = order.MarketAmount;
            FeeInstallation = order.FeeInstallation;
            FeeDelivery = order.FeeDelivery;
            FeeDesign = order.FeeDesign;
            FeeOther = order.FeeOther;
            Discount = order.Discount;
            // The entity has no RealAmount of its own, so it is seeded from Amount. For example,
            // an order with Amount 1200 binds with RealAmount 1200.
            RealAmount = order.Amount;
            // Replaces the empty list from the constructor with the entity's collection, so the
            // model and the entity refer to the same detail object.
            FactoryOrderDetail = order.FactoryOrderDetail;
            OrderFactoryOrder = order.OrderFactoryOrder;
            IsInvoiced = order.IsInvoiced;

            WidthUnit = order.WidthUnit;
        }
    }

    /// <summary>
    /// 订单Json操作对象
    /// </summary>
    public class JsonOrder
    {
        public int OrderDetailNo { get; set; }
        public string OrderNo { get; set; }
        public string Content { get; set; }
        public string Category { get; set; }
        public string CategoryName { get; set; }
        public string ReportCategory { get; set; }
        public string DetailString { get; set; }
        /// <summary>
        /// Typed as Object, so it accepts any value; DetailString and DetailText sit beside it as
        /// separate string fields.
        /// </summary>
        public Object Detail { get; set; }
        public string DetailText { get; set; }
        public int Number { get; set; }
        public decimal Price { get; set; }
        public decimal Amount { get; set; }
        public decimal MarketAmount { get; set; }
        public decimal? Discount { get; set; }
        public string FactoryNo { get; set; }
        public string FactoryName { get; set; }
        public decimal? FactoryPrice { get; set; }
        public decimal? FactoryAmount { get; set; }
        public DateTime? ExpectDeliveryDate { get; set; }
        public int? WorkFlowNo { get; set; }
        public string Memo { get; set; }

        public JsonOrder()
        {
            // Only DetailString gets a default; the other string properties start null.
            DetailString = string.Empty;
        }
    }

    /// <summary>
    /// 签单明细
    /// </summary>
    public class CustomerStatement : OrderList
    {
        /// <summary>
        /// Extra fields on top of the inherited OrderList columns, set separately by whoever fills
        /// this model.
        /// </summary>
        public string CustomerName { get; set; }
        public string Message { get; set; }

        public CustomerStatement()
        {
        }
    }

    /// <summary>
    /// 账龄分析
    /// </summary>
    public class OrderAging : OrderList
    {
        public string CustomerName { get; set; }
        public string Message { get; set; }
        /// <summary>
        /// Aging-period dropdown; the empty constructor leaves it null until set.
        /// </summary>
        public List<SimpleItemList> DdlAging { get; set; }
        public OrderAging()
        {
        }
    }

    /// <summary>
    /// 工厂对账单
    /// </summary>
    public class FactoryStatement : FactoryOrderList
    {
        /// <summary>
        /// Same two extra fields as CustomerStatement, here added to FactoryOrderList.
        /// </summary>
        public string CustomerName { get; set; }
        public string Message { get; set; }

        public FactoryStatement()
        {
        }
    }

}
