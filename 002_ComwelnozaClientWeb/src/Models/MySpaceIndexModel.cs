using Com._welnoza.ClientWeb.Common;
using Com._welnoza.ClientWeb.Database;
using System.Collections.Generic;
using System.Web;

namespace Com._welnoza.ClientWeb.Models
{
    public class IndexMode
    {
        /// <summary>
        /// 未完成工单数量
        /// </summary>
        public int UnProccessCount { get; set; }

        /// <summary>
        /// 未完成生产单数量
        /// </summary>
        public int UnCompletedFactoryCount { get; set; }

        /// <summary>
        /// 交期订单数量
        /// </summary>
        public int OrderDueCount { get; set; }

        /// <summary>
        /// 过期订单数量
        /// </summary>
        public int OrderExpiredcount { get; set; }

        /// <summary>
        /// 今日已收款金额
        /// </summary>
        public decimal? TodayAmount { get; set; }

        /// <summary>
        /// 昨日已收款金额
        /// </summary>
        public decimal? YesterdayAmount { get; set; }

        /// <summary>
        /// 本月应收款总和
        /// </summary>
        public double ReceivableAmount { get; set; }

        /// <summary>
        /// 本月应付工资总和
        /// </summary>
        public double PayableAmount { get; set; }

        public List<MySpaceWorkFlowTask> WorkFlows { get; set; }

        /// <summary>
        /// Only WorkFlows is initialized; the nullable amounts stay null and the counts stay zero
        /// until set.
        /// </summary>
        public IndexMode()
        {
            // Starts empty rather than null so views can iterate without a null check.
            WorkFlows = new List<MySpaceWorkFlowTask>();
        }
    }

    /// <summary>
    /// One dashboard group per workflow, holding a count per step.
    /// </summary>
    public class MySpaceWorkFlowTask
    {
        /// <summary>
        /// 流程NO
        /// </summary>
        public int WorkFlowNo { get; set; }
        /// <summary>
        /// 流程名称
        /// </summary>
        public string WorkFlowName { get; set; }

        /// <summary>
        /// 步骤数据
        /// </summary>
        public List<MySpaceWorkFlowTaskDetail> Tasks { get; set; }

        public MySpaceWorkFlowTask()
        {

            // Starts empty so a workflow with no steps still renders without a null check.
            Tasks = new List<MySpaceWorkFlowTaskDetail>();

        }
    }

    /// <summary>
    /// StatusNo and WorkFlowStepNo are both carried so a step can be matched by order status or by
    /// workflow step.
    /// </summary>
    public class MySpaceWorkFlowTaskDetail
    {
        /// <summary>
        /// 步骤图标
        /// </summary>
        public string TaskIcon { get; set; }

        /// <summary>
        /// 步骤名称
        /// </summary>
        public string TaskName { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public int TaskNumber { get; set; }

        /// <summary>
        /// 步骤SN
        /// </summary>
        public string TaskSn { get; set; }

        /// <summary>
        /// 订单状态代码
        /// </summary>
        public int StatusNo { get; set; }

        /// <summary>
        /// 工作流步骤NO
        /// </summary>
        public int WorkFlowStepNo { get; set; }
        
    }

}
