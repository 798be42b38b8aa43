/*
 * Entity Framework entity recording a stocked quantity of one material and the time it was put
 * into stock.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Spatial;
using Com._welnoza.ClientWeb.Models.enums;


namespace Com._welnoza.ClientWeb.Database {
	/// <summary>
	/// 库存
	/// </summary>
	public class Stock
	{
		public Stock () {
		}
		
		public int Id { get; set; }
	    
	    /// <summary>
	    /// 材料主键
	    /// </summary>
		public int MaterialId { get; set; }
	    
	    /// <summary>
	    /// 数量
	    /// </summary>
		public decimal Number { get; set; }
	    
	    /// <summary>
	    /// 入库时间
	    /// </summary>
		public System.DateTime InStockTime { get; set; }
	
	    /// <summary>
	    /// Virtual so that Entity Framework can load the material linked by MaterialId on demand.
	    /// </summary>
	    public virtual Material Material { get; set; }
	}
}
