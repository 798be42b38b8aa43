/*
 * Extends the Quotation entity into a view model for the quotation page, adding drop-down option
 * lists, template and detail strings, and page-state values such as the return URL and token. The
 * constructor starts QuotationDetail empty and records Id in QuotationId, and BindFromOrderEntity
 * later copies a stored quotation's fields onto the same instance.
 */
using System.Collections.Generic;
using Com._welnoza.ClientWeb.Common;
using Com._welnoza.ClientWeb.Database;

namespace Com._welnoza.ClientWeb.Models
{
    public class QuotationModel : Com._welnoza.ClientWeb.Database.Quotation
    {
        public int QuotationId { get; set; }
        /// <summary>
        /// 客户
        /// </summary>
        public List<SimpleItemList> DdlCustomer { get; set; }
        /// <summary>
        /// 材料
        /// </summary>
        public List<SimpleItemList> DdlMaterial { get; set; }
        /// <summary>
        /// 联系人
        /// </summary>
        public List<SimpleItemList> DdlContact { get; set; }
        /// <summary>
        /// 计价单位
        /// </summary>
        public List<SimpleItemList> DdlPriceUnit { get; set; }
        /// <summary>
        /// 税种
        /// </summary>
        public List<SimpleItemList> DdlTaxType { get; set; }
        /// <summary>
        /// 报价单模板字符串
        /// </summary>
        public string OrderTemplateString { get; set; }
        /// <summary>
        /// 实际合同总额（总价扣除优惠）
        /// </summary>
        public decimal RealAmount { get; set; }
        /// <summary>
        /// 报价单详细清单 字符串
        /// </summary>
        public string OrderDetailString { get; set; }
        /// <summary>
        /// 联系人电话，隐藏，充当验证属性
        /// </summary>
        public int? hContactNo { get; set; }
        public string QuotationDateStr { get; set; }
        /// <summary>
        /// 要跳转的页面
        /// </summary>
        public string BackURL { get; set; }
        /// <summary>
        /// 与控制器交互的令牌
        /// </summary>
        public string Token { get; set; }

        public QuotationModel()
        {
            QuotationDetail = new List<QuotationDetail>();
            // QuotationId receives Id's value as it is during construction; as a separate
            // property, it keeps that value when Id is reassigned later, including by
            // BindFromOrderEntity.
            QuotationId = Id;
        }

        /// <summary>
        /// 根据订单Info初始化订单详细
        /// </summary>
        /// <param name="order"></param>
        public void BindFromOrderEntity(Quotation order)
        {
            // Id is copied along with the other stored fields, but the Ddl lists, template and
            // detail strings, BackURL and Token already set on this model are left untouched.
            Id = order.Id;
            QuotationDate = order.QuotationDate;
            CustomerNo = order.CustomerNo;
            CustomerName = order.CustomerName;
            Contact = order.Contact;
            ContactNo = order.ContactNo;
            QuotationName = order.QuotationName;
            Amount = order.Amount;
            Memo = order.Memo;
            OrderTemplate = order.OrderTemplate;
            MarketAmount = order.MarketAmount;
            FeeInstallation = order.FeeInstallation;
            FeeDelivery = order.FeeDelivery;
            FeeDesign = order.FeeDesign;
            FeeOther = order.FeeOther;
            Discount = order.Discount;
            // RealAmount is seeded from order.Amount, while Discount is copied separately and not
            // subtracted.
            RealAmount = order.Amount;
            // Takes the source quotation's detail list by reference, so both objects share one
            // list afterwards.
            QuotationDetail = order.QuotationDetail;
            WidthUnit = order.WidthUnit;
            EditModel = order.EditModel;
            TaxAmount = order.TaxAmount;
            FeeTax = order.FeeTax;
            TaxRatio = order.TaxRatio;
            TaxType = order.TaxType;
        }


    }
}
