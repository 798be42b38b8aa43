/*
 * Entity for one step of a workflow, tied to its WorkFlow through WorkFlowNo and to an OrderStatus
 * through StatusNo. It carries begin, end, completion and reserved flags. The constructor starts
 * both collections empty so related order flows and users can be added directly.
 */
namespace Com._welnoza.ClientWeb.Database
{
    using System;
    using System.Collections.Generic;
    
    public class WorkFlowStep
    {
        public WorkFlowStep()
        {
            this.OrderFlow = new HashSet<OrderFlow>();
            this.OrderUser = new HashSet<OrderUser>();
        }
    
        public int WorkFlowStepNo { get; set; }
        public string WorkFlowStepName { get; set; }
        public int WorkFlowNo { get; set; }
        public bool CanMarkComplete { get; set; }
        /// <summary>
        /// These three hold plain strings, not related rows, so any code that reads them must parse
        /// the values itself.
        /// </summary>
        public string FollowupSteps { get; set; }
        public int StatusNo { get; set; }
        public string DepartmentNos { get; set; }
        public string UserIds { get; set; }
        public string SN { get; set; }
        public bool IsSystemReserved { get; set; }
        public bool IsBeginPoint { get; set; }
        public bool IsEndPoint { get; set; }
        /// <summary>
        /// Both are nullable, so null means no value was stored and readers must handle it.
        /// </summary>
        public Nullable<decimal> CtPercent { get; set; }
        public Nullable<bool> CtInvolved { get; set; }
    
        public virtual ICollection<OrderFlow> OrderFlow { get; set; }
        public virtual OrderStatus OrderStatus { get; set; }
        public virtual ICollection<OrderUser> OrderUser { get; set; }
        public virtual WorkFlow WorkFlow { get; set; }
    }
}
