using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Spatial;
using Com._welnoza.ClientWeb.Models.enums;


namespace Com._welnoza.ClientWeb.Database {
	/// <summary>
	/// 报价日志
	/// </summary>
	public class QuotationLog
	{
		public QuotationLog () {
		}
		
		public int Id { get; set; }
	    
	    /// <summary>
	    /// 报价单主键
	    /// </summary>
		public int QuotationId { get; set; }
	    
	    /// <summary>
	    /// 操作人姓名
	    /// </summary>
		public string UserName { get; set; }
	    
	    /// <summary>
	    /// 操作
	    /// </summary>
		public string Operation { get; set; }
	    
	    /// <summary>
	    /// 日志日期
	    /// </summary>
		public System.DateTime LogDate { get; set; }
	
	    public virtual Quotation Quotation { get; set; }
	}
}
