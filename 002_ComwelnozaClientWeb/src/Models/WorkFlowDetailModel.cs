/*
 * Plain data for a workflow's detail page: its number, name, steps and the order-status dropdown
 * items.
 */
using System.Collections.Generic;
using Com._welnoza.ClientWeb.Common;

namespace Com._welnoza.ClientWeb.Models
{
    /// <summary>
    /// 工作流详细：工作流与其步骤
    /// </summary>
    public class WorkFlowDetailModel
    {
        /// <summary>
        /// Nothing here sorts the step list; whoever fills it must put the steps in SN order.
        /// </summary>
        public int WorkFlowNo { get; set; }

        public string WorkFlowName { get; set; }

        /// <summary>
        /// 步骤（按SN排序）
        /// </summary>
        public List<WorkFlowStepModel> Steps { get; set; }

        /// <summary>
        /// 订单状态下拉
        /// </summary>
        public List<SimpleItemList> DdlOrderStatus { get; set; }
    }
}
