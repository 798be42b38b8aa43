/*
 * Shapes a user performance report as a three-level tree: the report holds groups named by
 * workflow, each group holds subgroups named by step, and each subgroup holds report items.
 */
using System.Collections.Generic;

namespace Com._welnoza.ClientWeb.Model
{
    public class UserPerformanceReport
    {
        /// <summary>
        /// The report carries two separate date ranges as strings, and nothing here checks their
        /// format or order.
        /// </summary>
        public string CBeginDate { get; set; }
        public string CEndDate { get; set; }
        public string TBeginDate { get; set; }
        public string TEndDate { get; set; }

        public bool CalCooperator { get; set; }
        public List<UserPerformanceReportGroup> Groups { get; set; }
        /// <summary>
        /// Each constructor in this file creates its child list, so a new report, group or subgroup
        /// can be filled with Add straight away.
        /// </summary>
        public UserPerformanceReport()
        {
            Groups = new List<UserPerformanceReportGroup>();
        }
    }
    public class UserPerformanceReportGroup
    {
        public string WorkFlowName { get; set; }
        public List<UserPerformanceReportSubGroup> SubGroups { get; set; }
        public UserPerformanceReportGroup()
        {
            SubGroups = new List<UserPerformanceReportSubGroup>();
        }
    }
    public class UserPerformanceReportSubGroup
    {
        public string StepName { get; set; }
        public List<UserPerformanceReportItem> Items { get; set; }
        public UserPerformanceReportSubGroup()
        {
            Items = new List<UserPerformanceReportItem>();
        }
    }
    
}
