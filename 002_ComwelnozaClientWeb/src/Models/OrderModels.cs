/*
 * View models for order screens: the order and factory-order list models pair a queryable source
 * with a materialized list of rows, filter option lists and decimal totals, and take their paging
 * state from PagerModel. The quotation list carries only its rows, and the edit model pairs an
 * order record with its detail lines.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Com._welnoza.ClientWeb.Model;

namespace Com._welnoza.ClientWeb.Models
{
    public class OrderList: PagerModel
    {
        /// <summary>
        /// An IQueryable is deferred, so each enumeration runs the query again; Orders holds rows
        /// already loaded into memory.
        /// </summary>
        public System.Linq.IQueryable<OrderInfo> Query { get; set; }
        public List<OrderInfo> Orders { get; set; }

        /// <summary>
        /// Each Ddl list is a set of option items of the same Common.SimpleItemList type, one list
        /// per filter.
        /// </summary>
        public List<Common.SimpleItemList> DdlCustomer { get; set; }
        public List<Common.SimpleItemList> DdlStatus { get; set; }
        public List<Common.SimpleItemList> DdlCtStatus { get; set; }
        public List<Common.SimpleItemList> DdlWorkFlow { get; set; }
        public List<Common.SimpleItemList> DdlPaymentStatus { get; set; }
        public List<Common.SimpleItemList> DdlInvoiceStatus { get; set; }
        public List<Common.SimpleItemList> DdlPaymentType { get; set; }
        public List<Common.SimpleItemList> DdlMaterial { get; set; }
        public List<Common.SimpleItemList> DdlFactory { get; set; }
        public List<Common.SimpleItemList> DdlUser { get; set; }
        /// <summary>
        /// Totals are separate decimal properties, not computed from Orders, so they keep whatever
        /// value was assigned.
        /// </summary>
        public decimal TotalAmount { get; set; }
        public decimal TotalPaid { get; set; }
        public decimal TotalUnpaid { get; set; }
        public List<Common.SimpleItemList> DdlDueDay { get; set; }
        /// <summary>
        /// Both flags default to false unless they are set.
        /// </summary>
        public bool ShowCustomerFlag { get; set; }
        public bool ShowOrderDueDay { get; set; }
    }
    public class QuotationList : PagerModel
    {
        public List<Database.Quotation> Quotations { get; set; }
    }
    public class FactoryOrderList : PagerModel
    {
        /// <summary>
        /// Same pairing as in OrderList: a deferred query plus a loaded list of rows.
        /// </summary>
        public System.Linq.IQueryable<FactoryOrderInfo> Query { get; set; }
        public List<FactoryOrderInfo> Orders { get; set; }

        public List<Common.SimpleItemList> DdlStatus { get; set; }
        public List<Common.SimpleItemList> DdlPaymentStatus { get; set; }
        public List<Common.SimpleItemList> DdlInvoiceStatus { get; set; }
        public List<Common.SimpleItemList> DdlPaymentType { get; set; }
        public List<Common.SimpleItemList> DdlFactory { get; set; }
        public List<Common.SimpleItemList> DdlUser { get; set; }
        public decimal TotalAmount { get; set; }
        public decimal TotalPaid { get; set; }
        public decimal TotalUnpaid { get; set; }
    }

    public class OrderEditModel
    {
        public Database.Order BasicInfo { get; set; }
        /// <summary>
        /// Detail lines are separate models, not part of the BasicInfo order entity.
        /// </summary>
        public List<OrderDetailModel> DetailInfo { get; set; }
    }
}
