using System;

namespace Com._welnoza.ClientWeb.Database
{
    /// <summary>
    /// 订单详情
    /// </summary>
    public class OrderDetail
    {
        /// <summary>
        /// 订单详情ID
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// 订单编号
        /// </summary>
        public string OrderNo { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary>
        public string Detail { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string DetailText { get; set; }

        /// <summary>
        /// 商品款号
        /// </summary>
        public string Category { get; set; }

        /// <summary>
        /// 商品款式名
        /// </summary>
        public string CategoryName { get; set; }

        /// <summary>
        /// 报表商品类别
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
        /// 创建时间
        /// </summary>
        public DateTime CreateTime { get; set; }

        /// <summary>
        /// 订单名称
        /// </summary>
        public string OrderName { get; set; }

        /// <summary>
        /// 价格单位
        /// </summary>
        public int? PriceUnitId { get; set; }

        /// <summary>
        /// 物料id
        /// </summary>
        public int? MaterialId { get; set; }

        /// <summary>
        /// 物料成本价
        /// </summary>
        public decimal? MaterialCostPrice { get; set; }

        /// <summary>
        /// 物料名
        /// </summary>
        public string MaterialName { get; set; }

        /// <summary>
        /// 物料库存量
        /// </summary>
        public decimal? StockNumber { get; set; }

        /// <summary>
        /// 工艺备注
        /// </summary>
        public string Technic { get; set; }

        /// <summary>
        /// 工艺文本
        /// </summary>
        public string TechnicText { get; set; }

        /// <summary>
        /// 打印时不显示
        /// </summary>
        public bool NoShow { get; set; }

        /// <summary>
        /// 是否配件
        /// </summary>
        public Nullable<bool> IsAccessory { get; set; }

        /// <summary>
        /// 是否删除
        /// </summary>
        public bool IsDeleted { get; set; }


        /// <summary>
        /// Optional link to the material record; MaterialId is nullable, so this can be null, and
        /// MaterialName, MaterialCostPrice and StockNumber are kept on the line as their own
        /// copies, not read through this property.
        /// </summary>
        public virtual Material Material { get; set; }

        /// <summary>
        /// Parent order for this line; OrderNo holds the order number rather than an integer key,
        /// so any relationship mapping must pair this navigation with that string column.
        /// </summary>
        public virtual Order Order { get; set; }

        /// <summary>
        /// Optional price unit; PriceUnitId is nullable, so lines without a unit leave this null
        /// and callers must check before reading it.
        /// </summary>
        public virtual PriceUnit PriceUnit { get; set; }
    }
}
