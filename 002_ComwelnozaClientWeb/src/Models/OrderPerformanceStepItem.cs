/*
 * Holds the settings of one commission step: its number, name, ratio, base, whether it takes part
 * in the calculation, and an id string. Every property just wraps a private field with no checks
 * or computation, so negative or empty values pass through unchanged.
 */
#region Using namespaces


#endregion

namespace Com._welnoza.ClientWeb.Models
{
    /// <summary>
    /// 订单提成流程模型.
    /// </summary>
    public class OrderPerformanceStepItem
    {
        private int _stepNo;
        private string _stepName;
        /// <summary>
        /// Nullable, so an unset ratio stays distinct from a real ratio of 0.
        /// </summary>
        private decimal? _ctRatio;
        /// <summary>
        /// Also nullable, for the same reason as the ratio.
        /// </summary>
        private decimal? _ctBase;
        /// <summary>
        /// Has three states; null is kept separate from false, and callers must decide how to treat
        /// it.
        /// </summary>
        private bool? _ctInvolved;
        private string _sn;

        /// <summary>
        /// 提成节点
        /// </summary>
        public int StepNo { get { return _stepNo; } set { _stepNo = value; } }

        /// <summary>
        /// 提成节点名称
        /// </summary>
        public string StepName { get { return _stepName; } set { _stepName = value; } }

        /// <summary>
        /// 提成比例
        /// </summary>
        public decimal? CtRatio { get { return _ctRatio; } set { _ctRatio = value; } }

        /// <summary>
        /// 提成基数
        /// </summary>
        public decimal? CtBase { get { return _ctBase; } set { _ctBase = value; } }

        /// <summary>
        /// 是否参与提成计算
        /// </summary>
        public bool? CtInvolved { get { return _ctInvolved; } set { _ctInvolved = value; } }

        /// <summary>
        /// 节点ID号
        /// </summary>
        public string SN { get { return _sn; } set { _sn = value; } }
    }
}
