/*
 * View models for order pages: per-factory order lines, detail dimensions, and paged lists of
 * costs, receipts and arrears. The list models inherit from PagerModel, so each carries its rows
 * together with paging data. OrderDetailWithFactoryInfo and OrderReceiptsItem extend database
 * entities with extra display fields. The classes only hold properties and contain no logic.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web;
using Com._welnoza.ClientWeb.Common;
using Com._welnoza.ClientWeb.Database;

namespace Com._welnoza.ClientWeb.Models
{
    /// <summary>
    /// One factory's share of an order line: FactoryNo is a non-nullable int, and Number, Price,
    /// Amount and MarketAmount are non-nullable decimals, so an unset value reads as zero rather
    /// than null.
    /// </summary>
    public class SimpleOrderFactoryOrder
    {
        public int FactoryNo { get; set; }

        public decimal Number { get; set; }

        public decimal Price { get; set; }

        public decimal Amount { get; set; }

        /// <summary>
        /// 销售金额（外发单的 MarketAmount 由此合计）
        /// </summary>
        public decimal MarketAmount { get; set; }

        public string Category { get; set; }

        public string ReportCategory { get; set; }

        public string OrderName { get; set; }

        public string Detail { get; set; }

        public string DetailText { get; set; }

        public int? PriceUnitId { get; set; }

        public int? MaterialId { get; set; }

        public string Memo { get; set; }

        public string Technic { get; set; }

        public string TechnicText { get; set; }

    }
    /// <summary>
    /// Width, Height, Area and PriceUnitId are all nullable, so a detail can leave any of them
    /// unset.
    /// </summary>
    public class SimpleOrderDetailMode
    {
        public decimal? Width { get; set; }

        public decimal? Height { get; set; }

        public decimal? Area { get; set; }

        public int? PriceUnitId { get; set; }
    }

    /// <summary>
    /// BeginDate and EndDate are strings rather than DateTime, so any date parsing is left to the
    /// code that reads them.
    /// </summary>
    public class OrderCostList : PagerModel
    {
        public List<QueryOrderCost_Result> OrderCosts { get; set; }

        public string BeginDate { get; set; }

        public string EndDate { get; set; }

        public string Key { get; set; }

        public bool EditModel { get; set; }
    }

    /// <summary>
    /// The added factory fields are all nullable, so an order detail with no factory data keeps
    /// them null.
    /// </summary>
    public class OrderDetailWithFactoryInfo : Database.OrderDetail
    {
        public int? FactoryNo { get; set; }

        public decimal? FactoryNumber { get; set; }

        public decimal? FactoryPrice { get; set; }

        public decimal? FactoryAmount { get; set; }

        /// <summary>
        /// 销售金额（外发单的 MarketAmount 由此合计）
        /// </summary>
        public decimal? MarketAmount { get; set; }

        public string FactoryMemo { get; set; }
    }

    public class OrderReceiptsModel : PagerModel
    {
        public List<OrderReceiptsItem> Payments { get; set; }

        public List<SimpleItemList> DdlCustomer { get; set; }

        public List<SimpleItemList> DdlPaymentType { get; set; }

        public decimal TotalPaid { get; set; }
    }

    /// <summary>
    /// Extends Database.OrderPayment with customer names and the order name; TransactionDate is
    /// also held as a string.
    /// </summary>
    public class OrderReceiptsItem : Database.OrderPayment
    {
        public int CustomerNo { get; set; }

        public string OrderName { get; set; }

        public string TransactionDate { get; set; }

        public string CustomerFullName { get; set; }

        public string CustomerShortName { get; set; }
    }

    public class OrderTechnicModel
    {
        public int TechnicId { get; set; }

        public string Name { get; set; }

        public decimal SailPrice { get; set; }

        public decimal FactoryPrice { get; set; }
    }

    public class OrderArrears : PagerModel
    {
        /*欠款订单列表*/
        public List<OrderArrearsItem> List { get; set; }

        /*订单总额*/
        public decimal TotalAmount { get; set; }

        /// <summary>
        /// TotalNumber is an int, while TotalAmount is a decimal.
        /// </summary>
        public int TotalNumber { get; set; }
    }
}
