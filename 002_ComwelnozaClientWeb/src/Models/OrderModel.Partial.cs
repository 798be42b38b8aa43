/*
 * Extends the Order entity into a view model for the order page. It adds option lists for
 * drop-downs, template and detail strings, factory lists, and page-state values such as the return
 * URL and token. The constructor starts FactoryList and OrderDetail as empty lists, while the
 * option lists and RelationList stay null until a caller fills them. BindFromOrderEntity copies a
 * loaded Order's stored fields onto an existing instance of this model.
 */
using System.Collections.Generic;
using System.Web;
using Com._welnoza.ClientWeb.Common;
using Com._welnoza.ClientWeb.Database;
using Com._welnoza.ClientWeb.Model;

namespace Com._welnoza.ClientWeb.Models
{
    /// <summary>
    /// 订单实体类Order扩展类
    /// </summary>
    public class OrderModel : Com._welnoza.ClientWeb.Database.Order
    {
        /// <summary>
        /// 客户 
        /// </summary>  
        public List<SimpleItemList> DdlCustomer { get; set; }

        /// <summary>
        /// 物流方式 
        /// </summary>  
        public List<SimpleItemList> DdlDeliveryType { get; set; }

        /// <summary>
        /// 工厂 
        /// </summary>  
        public List<SimpleItemList> DdlFactory { get; set; }

        /// <summary>
        /// 工作流 
        /// </summary>  
        public List<SimpleItemList> DdlWorkFlow { get; set; }

        /// <summary>
        /// 材料 
        /// </summary>  
        public List<SimpleItemList> DdlMaterial { get; set; }

        /// <summary>
        /// 订单状态 
        /// </summary>  
        public List<SimpleItemList> DdlOrderStatus { get; set; }

        /// <summary>
        /// 订单状态 
        /// </summary>  
        public List<SimpleItemList> DdlOrderExternalStatus { get; set; }

        /// <summary>
        /// 联系人 
        /// </summary>  
        public List<SimpleItemList> DdlContact { get; set; }

        /// <summary>
        /// 付款方式 
        /// </summary>  
        public List<SimpleItemList> DdlPaymentType { get; set; }

        /// <summary>
        /// 计价单位 
        /// </summary>  
        public List<SimpleItemList> DdlPriceUnit { get; set; }

        /// <summary>
        /// 税种 
        /// </summary>  
        public List<SimpleItemList> DdlTaxType { get; set; }

        /// <summary>
        ///  加工单模板字符串
        /// </summary>
        public string FactoryOrderTemplate { get; set; }

        /// <summary>
        ///  模板ID
        /// </summary>
        public string TemplateId{ get; set; }

        /// <summary>
        /// 实际合同总额（总价扣除优惠）
        /// </summary>
        public decimal RealAmount { get; set; }

        /// <summary>
        /// 订单详细清单 字符串
        /// </summary>
        public string OrderDetailString { get; set; }

        /// <summary>
        /// 订单工厂
        /// </summary>
        public List<OrderFactoryModel> FactoryList { get; set; }

        /// <summary>
        /// 订单工厂关联关系
        /// </summary>
        public List<FactoryOrderRelationModel> RelationList { get; set; }

        public int? hContactNo { get; set; }
        /// <summary>
        /// TransactionDateStr is a separate string from TransactionDate; BindFromOrderEntity copies
        /// TransactionDate but does not fill in this text form.
        /// </summary>
        public string TransactionDateStr { get; set; }
        public string WorkFlowIsNull { get; set; }

        public string BackURL { get; set; }
        public string Token { get; set; }
        public string ShowSimpleFactoryItem { get; set; }
        public string ShowRightFactoryItem { get; set; }
        /// <summary>
        /// WorkFlowModel
        ///  0 全部显示 
        ///  1 显示业务审核
        ///  2 显示技术数量审核
        ///  3 显示财务审核
        ///  4 显示文印审核
        /// </summary>
        public string EnableWorkFlow { get; set; }
        /// <summary>
        /// 隐藏 下单工厂选择
        /// </summary>
        public bool HideFactory { get; set; }

        /// <summary>
        /// Giving FactoryList and OrderDetail empty lists lets code enumerate or add to them
        /// without a null check; none of the other list properties are created here.
        /// </summary>
        public OrderModel() {
            FactoryList = new List<OrderFactoryModel>();
            OrderDetail = new List<OrderDetail>();       
        }

        /// <summary>
        /// 根据OrderInfo初始化订单详细
        /// </summary>
        /// <param name="order"></param>
        public void BindFromOrderEntity(Order order)
        {
            // Copies field by field rather than replacing the object, so the Ddl lists,
            // FactoryList, RelationList and string properties already set on this model, such as
            // Token and BackURL, keep their values.
            OrderNo = order.OrderNo;
            TransactionDate = order.TransactionDate;
            CustomerNo = order.CustomerNo;
            CustomerShortName = order.CustomerShortName;
            Contact = order.Contact;
            ContactNo = order.ContactNo;
            IsDelivery = order.IsDelivery;
            DeliveryType = order.DeliveryType;
            DeliveryAddress = order.DeliveryAddress;
            OrderName = order.OrderName;
            Amount = order.Amount;
            ExpectDeliveryDate = order.ExpectDeliveryDate;
            Memo = order.Memo;
            OrderTemplate = order.OrderTemplate;
            PaymentStatus = order.PaymentStatus;
            OrderStatusNo = order.OrderStatusNo;
            WorkFlowNo = order.WorkFlowNo;
            MarketAmount = order.MarketAmount;
            FeeInstallation = order.FeeInstallation;
            FeeDelivery = order.FeeDelivery;
            FeeDesign = order.FeeDesign;
            FeeOther = order.FeeOther;
            Discount = order.Discount;
            // RealAmount starts equal to order.Amount, and Discount is copied on its own line
            // without being subtracted here, so with Amount 1000 and Discount 50, RealAmount is
            // 1000.
            RealAmount = order.Amount;
            Approved = order.Approved;
            // Assigns the order's detail list reference, replacing the empty list from the
            // constructor; adding to or removing from OrderDetail afterwards changes the same list
            // the source order holds.
            OrderDetail = order.OrderDetail;
            IsInvoiced = order.IsInvoiced;
            WidthUnit = order.WidthUnit;
            TaxAmount = order.TaxAmount;
            FeeTax = order.FeeTax;
            TaxRatio = order.TaxRatio;
            TaxType = order.TaxType;
        }
    }
}
