/*
 * Entity for a named workflow that can be switched on or off, linking to its orders, order-flow
 * records and steps; the constructor starts every navigation collection empty so items can be
 * added without null checks.
 */
namespace Com._welnoza.ClientWeb.Database
{
    using System.Collections.Generic;
    
    public class WorkFlow
    {
        public WorkFlow()
        {
            this.Order = new HashSet<Order>();
            this.OrderFlow = new HashSet<OrderFlow>();
            this.WorkFlowStep = new HashSet<WorkFlowStep>();
        }
    
        /// <summary>
        /// Key that each WorkFlowStep points back to through its own WorkFlowNo.
        /// </summary>
        public int WorkFlowNo { get; set; }
        public string WorkFlowName { get; set; }
        public string WorkFlowDescription { get; set; }
        public bool IsActive { get; set; }
    
        public virtual ICollection<Order> Order { get; set; }
        public virtual ICollection<OrderFlow> OrderFlow { get; set; }
        public virtual ICollection<WorkFlowStep> WorkFlowStep { get; set; }
    }
}
