/*
 * Plain data holders for an order's payment summary and history, a factory order's equivalent, and
 * the steps of an order workflow with the users attached to them. No behaviour beyond
 * construction: each constructor that is defined starts its list properties as empty lists, so a
 * fresh object can be enumerated or added to without a null check.
 */
using Com._welnoza.ClientWeb.Common;
using System;
using System.Collections.Generic;
using System.Web;

namespace Com._welnoza.ClientWeb.Model
{
    public class OrderPaymentInfo
    {
        public string OrderName { get; set; }
        public List<OrderPaymentDetail> Histories { get; set; }
        public string PaymentStatus { get; set; }
        public decimal Unpaid { get; set; }
        public List<SimpleItemList> PaymentType { get; set; }

        /// <summary>
        /// Setters can still replace Histories or PaymentType with null later, so the empty lists
        /// only guard freshly built instances.
        /// </summary>
        public OrderPaymentInfo()
        {
            this.Histories = new List<OrderPaymentDetail>();
            this.PaymentType = new List<SimpleItemList>();
        }
    }

    public class OrderPaymentDetail
    {
        public string Title { get; set; }
        public decimal Amount { get; set; }
        public string Creator { get; set; }
        /// <summary>
        /// The creation time is kept as text, so nothing here parses, validates or orders it, and
        /// any format is accepted.
        /// </summary>
        public string CreateTime { get; set; }
        public string PaymentType { get; set; }
        public string Memo { get; set; }
    }

    /// <summary>
    /// Same members as OrderPaymentInfo, but it holds FactoryOrderPaymentDetail entries, so the two
    /// types' history lists are not interchangeable.
    /// </summary>
    public class FactoryOrderPaymentInfo
    {
        public string OrderName { get; set; }
        public List<FactoryOrderPaymentDetail> Histories { get; set; }
        public string PaymentStatus { get; set; }
        public decimal Unpaid { get; set; }
        public List<SimpleItemList> PaymentType { get; set; }

        public FactoryOrderPaymentInfo()
        {
            this.Histories = new List<FactoryOrderPaymentDetail>();
            this.PaymentType = new List<SimpleItemList>();
        }
    }

    public class FactoryOrderPaymentDetail
    {
        public string Title { get; set; }
        public decimal Amount { get; set; }
        public string Creator { get; set; }
        public string CreateTime { get; set; }
        public string PaymentType { get; set; }
        public string Memo { get; set; }
    }
    public class JSOrderWorkFlow
    {
        public string StepName { get; set; }
        public string UserName { get; set; }
        public string DateTime { get; set; }
        public string Memo { get; set; }
        public bool IsFinished { get; set; }
        public bool IsEndPoint { get; set; }
        public int StepNo { get; set; }
        /// <summary>
        /// Starts empty through the constructor, so a step with no users serializes or iterates as
        /// an empty list rather than null.
        /// </summary>
        public List<SimpleItemList> Users { get; set; }

        public JSOrderWorkFlow()
        {
            this.Users = new List<SimpleItemList>();
        }
    }
    public class OrderNextStep
    {
        public List<OrderNextStepFollowup> FollowUps { get; set; }
        public List<SimpleItemList> OtherUsers { get; set; }
        public bool IsEndPoint { get; set; }

        public OrderNextStep()
        {
            this.FollowUps = new List<OrderNextStepFollowup>();
            this.OtherUsers = new List<SimpleItemList>();
            // This matches the bool default, so it changes nothing about the object's initial
            // state.
            this.IsEndPoint = false;
        }
    }
    public class OrderNextStepFollowup
    {
        public string StepName { get; set; }
        public int StepNo { get; set; }
        public List<SimpleItemList> Users { get; set; }
        /// <summary>
        /// UserIds is a separate string next to Users, and nothing in this type keeps the two
        /// consistent.
        /// </summary>
        public string UserIds { get; set; }
        public bool IsEndPoint { get; set; }

        public OrderNextStepFollowup()
        {
            this.Users = new List<SimpleItemList>();
        }
    }
}
