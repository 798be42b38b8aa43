using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Spatial;
using Com._welnoza.ClientWeb.Models.enums;


namespace Com._welnoza.ClientWeb.Database {
	/// <summary>
	/// 报价详情
	/// </summary>
	public class QuotationDetail
	{
		public QuotationDetail () {
		}
		
		public int Id { get; set; }
	    
	    /// <summary>
	    /// 报价单主键
	    /// </summary>
		public int QuotationId { get; set; }
	    
	    /// <summary>
	    /// 明细数据
	    /// </summary>
		public string Detail { get; set; }
	    
	    /// <summary>
	    /// 明细数据文本
	    /// </summary>
		public string DetailText { get; set; }
	    
	    /// <summary>
	    /// 品类
	    /// </summary>
		public string Category { get; set; }
	    
	    /// <summary>
	    /// 品类名称
	    /// </summary>
		public string CategoryName { get; set; }
	    
	    /// <summary>
	    /// 报表显示品类名称
	    /// </summary>
		public string ReportCategory { get; set; }
	    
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
	    /// 报价单名称
	    /// </summary>
		public string QuotationName { get; set; }
	    
	    /// <summary>
	    /// 计价单位主键
	    /// </summary>
		public Nullable<int> PriceUnitId { get; set; }
	    
	    /// <summary>
	    /// 材料主键
	    /// </summary>
		public Nullable<int> MaterialId { get; set; }
	    
	    /// <summary>
	    /// 材料库存成本价格
	    /// </summary>
		public Nullable<decimal> MaterialCostPrice { get; set; }
	    
	    /// <summary>
	    /// 材料名称
	    /// </summary>
		public string MaterialName { get; set; }
	    
	    /// <summary>
	    /// 材料库存数量
	    /// </summary>
		public Nullable<decimal> StockNumber { get; set; }
	    
	    /// <summary>
	    /// 工艺
	    /// </summary>
		public string Technic { get; set; }
	    
	    /// <summary>
	    /// 工艺文本
	    /// </summary>
		public string TechnicText { get; set; }
	    
	    /// <summary>
	    /// 报表打印标记（ORDER_PRODUCT_TAG），标为不打印的明细不计入报价单名称
	    /// </summary>
		public int IsReportPrint { get; set; }
	
	    public virtual Material Material { get; set; }
	    public virtual PriceUnit PriceUnit { get; set; }
	    public virtual Quotation Quotation { get; set; }
	}
}
