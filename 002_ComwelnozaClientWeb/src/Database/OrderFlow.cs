using System;

namespace Com._welnoza.ClientWeb.Database
{
    /// <summary>
    /// 订单进度
    /// </summary>
    public class OrderFlow
    {
        /// <summary>
        /// ID
        /// </summary>
        public int OrderFlowNo { get; set; }

        /// <summary>
        /// 订单编号
        /// </summary>
        public string OrderNo { get; set; }

        /// <summary>
        /// 工作流编号
        /// </summary>
        public int WorkFlowNo { get; set; }

        /// <summary>
        /// 工作流步骤编号
        /// </summary> 
        public int WorkFlowStepNo { get; set; }

        /// <summary>
        /// 开始日期
        /// </summary>
        public DateTime? BeginDate { get; set; }

        /// <summary>
        /// 结束日期
        /// </summary>
        public DateTime? EndDate { get; set; }

        /// <summary>
        /// 用户ID
        /// </summary>
        public int? UserId { get; set; }

        /// <summary>
        /// 用户姓名
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// 是否完成（admin关闭）
        /// </summary>
        public bool IsFinished { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Memo { get; set; }


        /// <summary>
        /// Order this progress row belongs to, matched through OrderNo; one order has a row per
        /// workflow step.
        /// </summary>
        public virtual Order Order { get; set; }

        /// <summary>
        /// Handling user; UserId is nullable, so this is null while no one is assigned, and
        /// UserName is stored on the row separately from this record.
        /// </summary>
        public virtual User User { get; set; }

        /// <summary>
        /// Workflow that WorkFlowNo refers to.
        /// </summary>
        public virtual WorkFlow WorkFlow { get; set; }

        /// <summary>
        /// Step that WorkFlowStepNo refers to; BeginDate and EndDate stay null until the step is
        /// started or ended.
        /// </summary>
        public virtual WorkFlowStep WorkFlowStep { get; set; }
    }
}
