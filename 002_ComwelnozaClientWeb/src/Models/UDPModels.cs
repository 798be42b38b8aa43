using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Com._welnoza.ClientWeb.Common;
using Com._welnoza.ClientWeb.Database;

namespace Com._welnoza.ClientWeb.Models
{
    /// <summary>
    /// UDP OrderList page model
    /// </summary>
    public class UDPModels
    {
        /// <summary>
        /// UDP item list
        /// </summary>
        public List<UDPItem> List { get; set; }

        /// <summary>
        /// Total items amount
        /// </summary>
        public decimal TotalAmount { get; set; }

        /// <summary>
        /// Total items count
        /// </summary>
        public int TotalCount { get; set; }

        /// <summary>
        /// WorkFlow dropdown list
        /// </summary>
        public List<SimpleItemList> DdlWorkFlow { get; set; }

        /// <summary>
        /// PaymentStatus dropdown list
        /// </summary>
        public List<SimpleItemList> DdlPaymentStatus { get; set; }

        /// <summary>
        /// User dropdown list
        /// </summary>
        public List<SimpleItemList> DdlUser { get; set; }

        /// <summary>
        /// Steps
        /// </summary>
        public List<UDPSteps> Steps { get; set; }

        /// <summary>
        /// Only Steps and List are created here; the dropdown lists start as null and must be
        /// filled before a view reads them.
        /// </summary>
        public UDPModels()
        {
            // Steps holds the workflow step columns for the whole page, while each item keeps its
            // own step entries in UDPItem.Steps.
            this.Steps = new List<UDPSteps>();
            // An empty list stands for a page with no matching orders, so a view can loop over it
            // without a null check.
            this.List = new List<UDPItem>();
        }
    }

    /// <summary>
    /// UDP item properties
    /// </summary>
    public class UDPItem
    {
        /// <summary>
        /// Workflow number
        /// </summary>
        public int? WorkFlowNo { get; set; }
        
        /// <summary>
        /// Order number (from NAV)
        /// </summary>
        public string OrderNo { get; set; }

        /// <summary>
        /// Transaction date
        /// </summary>
        public DateTime TransactionDate { get; set; }

        /// <summary>
        /// Completion date
        /// </summary>
        public DateTime? CompletionDate { get; set; }

        /// <summary>
        /// Customer name
        /// </summary>
        public string CustomerName { get; set; }

        /// <summary>
        /// Order name
        /// </summary>
        public string OrderName { get; set; }

        /// <summary>
        /// Order status
        /// </summary>
        public string OrderStatus { get; set; }

        /// <summary>
        /// Payment status
        /// </summary>
        public string PaymentStatus { get; set; }

        /// <summary>
        /// Payment status description
        /// </summary>
        public string PaymentStatusDescription { get; set; }

        /// <summary>
        /// Fee Design
        /// </summary>
        public decimal? FeeDesign { get; set; }

        /// <summary>
        /// Fee Delivery
        /// </summary>
        public decimal? FeeDelivery { get; set; }

        /// <summary>
        /// Fee Installation
        /// </summary>
        public decimal? FeeInstallation { get; set; }

        /// <summary>
        /// Fee Tax
        /// </summary>
        public decimal? FeeTax { get; set; }

        /// <summary>
        /// Fee Other
        /// </summary>
        public decimal? FeeOther { get; set; }

        /// <summary>
        /// Paid amount
        /// </summary>
        public decimal? Paid { get; set; }

        /// <summary>
        /// Market amount
        /// </summary>
        public decimal MarketAmount { get; set; }
        
        /// <summary>
        /// Unpaid amount
        /// </summary>
        public decimal? Unpaid { get; set; }

        /// <summary>
        /// Discount amount
        /// </summary>
        public decimal? Discount { get; set; }

        /// <summary>
        /// Total amount
        /// </summary>
        public decimal Amount { get; set; }

        /// <summary>
        /// Steps
        /// </summary>
        public List<UDPItemSteps> Steps { get; set; }

        /// <summary>
        /// Step users
        /// </summary>
        public List<string> StepUsers { get; set; }

        /// <summary>
        /// Order detail
        /// </summary>
        public List<Database.OrderDetail> OrderDetail { get; set; }

        /// <summary>
        /// Steps and StepUsers start empty so callers can add to them straight away, but
        /// OrderDetail is left null until it is loaded.
        /// </summary>
        public UDPItem()
        {
            // Item steps carry the same WorkFlowStepNo as the page-level UDPSteps, so the two
            // lists can be matched on that number.
            this.Steps = new List<UDPItemSteps>();
            // The fees, Paid, Unpaid and Discount are nullable while MarketAmount and Amount are
            // not, so a sum over them must treat a null as missing rather than zero.
            this.StepUsers = new List<string>();
        }
    }

    /// <summary>
    /// UDP Steps class
    /// </summary>
    public class UDPSteps
    {
        /// <summary>
        /// WorkFlow StepNo
        /// </summary>
        public int WorkFlowStepNo { get; set; }

        /// <summary>
        /// WorkFlow StepName
        /// </summary>
        public string WorkFlowStepName { get; set; }
    }

    /// <summary>
    /// UDP item steps
    /// </summary>
    public class UDPItemSteps
    {
        /// <summary>
        /// Step end date
        /// </summary>
        public DateTime? EndDate { get; set; }

        /// <summary>
        /// User name
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// User id
        /// </summary>
        public int? UserId { get; set; }

        /// <summary>
        /// WorkFlow StepNo
        /// </summary>
        public int WorkFlowStepNo { get; set; }

        /// <summary>
        /// WorkFlow StepName
        /// </summary>
        public string WorkFlowStepName { get; set; }        
    }
}
