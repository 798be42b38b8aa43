/*
 * Describes one workflow step. It holds the step's number and name, its workflow number, its
 * status, users and follow-ups as list options, and flags for begin, end and reserved steps.
 */
using System.Collections.Generic;
using System;

namespace Com._welnoza.ClientWeb.Models
{
    public class WorkFlowStepModel
    {
        public int WorkFlowStepNo { get; set; }
        public string WorkFlowStepName { get; set; }
        public int WorkFlowNo { get; set; }
        public bool CanMarkComplete { get; set; }
        public string StatusName { get; set; }
        public List<ListOption> Users { get; set; }
        public List<ListOption> FollowUps { get; set; }
        public int StatusNo { get; set; }
        public string SN { get; set; }
        public bool IsSystemReserved { get; set; }
        public bool IsBeginPoint { get; set; }
        public bool IsEndPoint { get; set; }

        /// <summary>
        /// Both values are nullable, so null means no value, which is distinct from zero or false.
        /// </summary>
        public Nullable<decimal> CtPercent { get; set; }
        public Nullable<bool> CtInvolved { get; set; }
    }
}
