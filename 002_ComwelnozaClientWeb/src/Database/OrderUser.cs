/*
 * Holds one user's link to an order at a workflow step, with role flags and optional decimal
 * amounts, plus references to the related Order, User and WorkFlowStep objects.
 */
using System;

namespace Com._welnoza.ClientWeb.Database
{
    public class OrderUser
    {
        public int Id { get; set; }
        public string OrderNo { get; set; }
        public int WorkFlowStepNo { get; set; }
        public int UserId { get; set; }
        public string UserName { get; set; }
        public bool IsMain { get; set; }
        public bool IsCooperator { get; set; }
        public bool CtInvolved { get; set; }
        /// <summary>
        /// These four stay null when no value is set, unlike a plain decimal, which defaults to 0.
        /// </summary>
        public Nullable<decimal> CtBase { get; set; }
        public Nullable<decimal> CtRatio { get; set; }
        public Nullable<decimal> CtAmount { get; set; }
        public Nullable<decimal> CtStepRatio { get; set; }

        public virtual Order Order { get; set; }
        public virtual User User { get; set; }
        public virtual WorkFlowStep WorkFlowStep { get; set; }
    }
}
