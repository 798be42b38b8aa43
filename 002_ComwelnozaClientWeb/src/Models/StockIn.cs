/*
 * View models for stock-in records and a paged stock-out list. StockInModel wraps a stock-in with
 * dropdown option lists and form strings, and BindFromDbEntity copies a database entity onto it.
 * StockInBasicInfo adds prepayment inputs. StockInInfo adds display strings, payment figures and
 * detail rows. StockOutList adds paging from PagerModel and filter dropdowns. Apart from
 * BindFromDbEntity and the StockOutList constructor, these classes hold only properties.
 */
using Com._welnoza.ClientWeb.Common;
using Com._welnoza.ClientWeb.Database;
using Com._welnoza.ClientWeb.Model;
using System;
using System.Collections.Generic;
using System.Web;

namespace Com._welnoza.ClientWeb.Models
{
    public class StockInModel : StockIn
    {
        public List<SimpleItemList> DdlSupplier { get; set; }

        public List<SimpleItemList> DdlType { get; set; }

        public List<SimpleItemList> DdlPaymentType { get; set; }

        public List<SimpleItemList> DdlCategry { get; set; }

        public List<SimpleItemList> DdlPriceUnit { get; set; }

        public List<SimpleItemList> DdlMaterial { get; set; }

        public decimal RealAmount { get; set; }

        public string StockInDetailString { get; set; }

        public List<OrderFactoryModel> FactoryList { get; set; }

        public string StockInDateStr { get; set; }

        public string BackURL { get; set; }

        public StockInModel()
        {
        }

        /// <summary>
        /// Copies the listed fields from the entity onto this model; the dropdown lists and string
        /// properties are left untouched. A null argument throws NullReferenceException on the
        /// first assignment.
        /// </summary>
        public void BindFromDbEntity(StockIn order)
        {
            this.Id = order.Id;
            this.SN = order.SN;
            this.SupplierId = order.SupplierId;
            this.Type = order.Type;
            this.Status = order.Status;
            this.PaymentStatus = order.PaymentStatus;
            this.Memo = order.Memo;
            this.Operator = order.Operator;
            this.StockInTime = order.StockInTime;
            this.MarketAmount = order.MarketAmount;
            this.Discount = order.Discount;
            // RealAmount is taken from the entity's Amount rather than derived from MarketAmount
            // and Discount, so after binding it always equals Amount.
            this.RealAmount = order.Amount;
            this.Amount = order.Amount;
            this.Paid = order.Paid;
            this.StockInDetail = order.StockInDetail;
        }
    }

    public class StockInBasicInfo : StockIn
    {
        /// <summary>
        /// Nullable, so a missing prepayment stays distinguishable from a prepayment of zero.
        /// </summary>
        public decimal? PrePaid { get; set; }

        public string PrePaidPaymentType { get; set; }

        public string PrePaidMemo { get; set; }

        /// <summary>
        /// Non-nullable, so it reads 0 when never assigned.
        /// </summary>
        public decimal RealAmount { get; set; }
    }

    public class StockInInfo : StockIn
    {
        public string History { get; set; }

        public string StatusDescription { get; set; }

        public string PaymentStatusDescription { get; set; }

        public string TypeDescription { get; set; }

        public string StockInTimeString { get; set; }

        public string CreatedTimeString { get; set; }

        public string Payment { get; set; }

        public decimal? Unpaid { get; set; }

        public string SupplierName { get; set; }

        public List<StockInDetailModel> Details { get; set; }

        public StockInInfo()
        {
        }
    }

    public class StockInDetailModel
    {
        public string MaterialName { get; set; }

        public string UnitName { get; set; }

        public decimal Number { get; set; }

        public decimal Price { get; set; }

        public decimal Amount { get; set; }

        public string Memo { get; set; }

        public StockInDetailModel()
        {
        }
    }

    public class StockOutList : PagerModel
    {
        public List<Com._welnoza.ClientWeb.Database.StockOut> List { get; set; }

        public List<SimpleItemList> DdlCategry { get; set; }

        public List<SimpleItemList> DdlMaterial { get; set; }

        public List<SimpleItemList> DdlType { get; set; }

        public List<SimpleItemList> DdlStatus { get; set; }

        public StockOutList()
        {
            // Only DdlMaterial is created here. List, DdlCategry, DdlType and DdlStatus stay null
            // until they are assigned.
            DdlMaterial = new List<SimpleItemList>();
        }
    }
}
