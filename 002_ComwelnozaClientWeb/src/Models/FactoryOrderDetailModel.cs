using System;
using System.Web;

namespace Com._welnoza.ClientWeb.Models
{
    /// <summary>
    /// Flat view model of one supplier order line, including its workflow step, prepayment and
    /// requested delivery date. Nullable members (WorkFlowUserId, PrePaid, ExpectDeliveryDate) can
    /// hold no value, so readers must handle null rather than treat it as zero or a default date.
    /// Number, Price and Amount are separate decimals and nothing here keeps Amount equal to Number
    /// times Price.
    /// </summary>
    public class FactoryOrderDetailModel
    {        
        /// <summary>
        /// 订单标题(唯一)
        /// </summary>
        public string OrderName { get; set; }
        /// <summary>
        /// 明细编码
        /// </summary>
        public string OrderDetailNo { get; set; }
        /// <summary>
        /// 商品id
        /// </summary>
        public string did { get; set; }
        /// <summary>
        /// 技术工艺
        /// </summary>
        public string Content { get; set; }
        /// <summary>
        /// 产品分类
        /// </summary>
        public string Category { get; set; }
        /// <summary>
        /// 产品分类名称
        /// </summary>
        public string CategoryName { get; set; }
        /// <summary>
        /// 财务合计分类
        /// </summary>
        public string ReportCategory { get; set; }
        /// <summary>
        /// 商品明细名
        /// </summary>
        public string Detail { get; set; }
        /// <summary>
        /// 规格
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
        /// 金额
        /// </summary>
        public decimal Amount { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Memo { get; set; }
        /// <summary>
        /// 流程编号
        /// </summary>
        public string WorkFlowNo { get; set; }
        /// <summary>
        /// 流程环节编号
        /// </summary>
        public string WorkFlowStepNo { get; set; }
        /// <summary>
        /// 当前节点操作人
        /// </summary>
        public int? WorkFlowUserId { get; set; }
        /// <summary>
        /// 预付金额
        /// </summary>
        public decimal? PrePaid { get; set; }
        /// <summary>
        /// 预付金额支付方式
        /// </summary>
        public string PrePaidPaymentType { get; set; }
        /// <summary>
        /// 预付款备注
        /// </summary>
        public string PrePaidMemo { get; set; }
        /// <summary>
        /// 要求交期
        /// </summary>
        public DateTime? ExpectDeliveryDate { get; set; }      
    }
}
