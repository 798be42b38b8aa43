/*
 * Describes one order status that many orders and workflow steps can point to; the constructor
 * fills both collections with empty HashSets, so callers can add to them without a null check.
 */
using System.Collections.Generic;
using System.Web;

namespace Com._welnoza.ClientWeb.Database
{
    //订单的状态
    public class OrderStatus
    {
        public OrderStatus()
        {
            this.Order = new HashSet<Order>();
            this.WorkFlowStep = new HashSet<WorkFlowStep>();
        }

        public int StatusNo { get; set; }
        public string StatusName { get; set; }
        public bool IsSystemReversed { get; set; }
        public string Icon { get; set; }
        /// <summary>
        /// Nothing here keeps IsBegin and IsEnd from both being true.
        /// </summary>
        public bool IsBegin { get; set; }
        public bool IsEnd { get; set; }
        public virtual ICollection<Order> Order { get; set; }
        public virtual ICollection<WorkFlowStep> WorkFlowStep { get; set; }
    }
}
