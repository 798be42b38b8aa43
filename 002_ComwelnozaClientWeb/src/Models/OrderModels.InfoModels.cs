/*
 * Extends the order, order-detail and factory-order-detail entities with extra display and lookup
 * values, and defines a small template record. The classes only hold data: nothing here computes
 * or fills them, so whatever code builds them must set every value.
 */
using Com._welnoza.ClientWeb.Common;
using Com._welnoza.ClientWeb.Database;
using Com._welnoza.ClientWeb.Model;
using System;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Web;
using System.Web.Mvc;

namespace Com._welnoza.ClientWeb.Models
{
    /// <summary>
    /// Odr Model
    /// </summary>
    public class FactoryOrderInfo : FactoryOrder
    {
        public string History { get; set; }

        public string Css { get; set; }

        public string StatusDescription { get; set; }

        public string PaymentStatusDescription { get; set; }

        /// <summary>
        /// Held as a string, so any date formatting is done before the value is assigned.
        /// </summary>
        public string TransactionDateString { get; set; }

        public string CreatedTimeString { get; set; }

        public string Payment { get; set; }

        /// <summary>
        /// Nullable, so an amount that was never set stays null rather than reading as zero.
        /// </summary>
        public decimal? Unpaid { get; set; }

        public string ExpectDeliveryDateString { get; set; }

        public List<Common.SimpleItemList> Attachments { get; set; }

        public List<JSOrderWorkFlow> steps { get; set; }

        public string QueryURL { get; set; }

        public string WorkFlowName { get; set; }

        public List<OrderModel> Orders { get; set; }

        /// <summary>
        /// A public field rather than a property, and the constructor does not set it, so it starts
        /// as null.
        /// </summary>
        public List<string> OrderNos;

        public string FactoryName { get; set; }

        public int OrderFactoryNo { get; set; }

        public string FactoryPaymentStatus { get; set; }

        public List<FactoryOrderDetailModel> Details { get; set; }

        public IEnumerable<string> Operator { get; set; }

        public int AttachmentNumber { get; set; }

        public string OrderTemplate { get; set; }

        public List<Model.FactoryOrderDetails> FactoryOrderDetails;

        /// <summary>
        /// Only Details and Orders start as empty lists that callers can add to at once.
        /// Attachments, steps, Operator and the FactoryOrderDetails field stay null until something
        /// assigns them.
        /// </summary>
        public FactoryOrderInfo()
        {
            Details = new List<FactoryOrderDetailModel>();

            Orders = new List<OrderModel>();
        }
    }

    /// <summary>
    /// OrderDetail
    /// </summary>
    public class OrderDetailInfo : OrderDetail
    {
        public string CustomerShortName { get; set; }
        public int CustomerNo { get; set; }
        /// <summary>
        /// Not nullable, so it reads as DateTime.MinValue when never set.
        /// </summary>
        public DateTime TransactionDate { get; set; }
    }

    /// <summary>
    /// FactoryOrderDetail Model
    /// </summary>
    public class FactoryOrderDetailInfo : FactoryOrderDetail
    {
        public string FactoryName { get; set; }
        public int FactoryNo { get; set; }
        public DateTime TransactionDate { get; set; }
    }

    /// <summary>
    /// OrderTemplateSimpleModel
    /// </summary>
    public class OrderTemplateSimpleModel
    {
        public string guid { get; set; }
        public string text { get; set; }
        public string id { get; set; }
        public string reportCategory { get; set; }
        /// <summary>
        /// Its elements are typed as object, so entries of any shape can be stored.
        /// </summary>
        public List<object> MaterialCategory { get; set; }
    }
}
