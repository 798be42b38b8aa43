/*
 * Gathers what is shown for one order task: order and customer fields, free-text memo and detail,
 * a number, the workflow steps and the next step.
 */
using Com._welnoza.ClientWeb.Common;
using System.Collections.Generic;

namespace Com._welnoza.ClientWeb.Model
{
    public class TaskDetail
    {
        public List<JSOrderWorkFlow> Steps { get; set; }
        public string OrderNo { get; set; }

        public string OrderName { get; set; }

        public string TransactionDate { get; set; }

        public string CustomerName { get; set; }

        public string Contact { get; set; }

        public string DeliveryAddress { get; set; }

        public string Memo { get; set; }

        public string DetailText { get; set; }

        public int Number { get; set; }

        public OrderNextStep NextStep { get; set; }

        /// <summary>
        /// Steps and NextStep are left null here, unlike the lists in the other models, so assign
        /// them before reading.
        /// </summary>
        public TaskDetail()
        {
            
        }
    }
}
