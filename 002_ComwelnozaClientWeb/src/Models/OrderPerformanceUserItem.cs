/*
 * Records one user's commission on one step of an order, with the same step number, name, ratio,
 * base and involvement fields as OrderPerformanceStepItem, plus the user, their designer role,
 * their own ratio and the resulting amount. The class computes nothing, so the amount and all
 * ratios hold whatever a caller stores. A deleted row is only marked by a flag and stays in any
 * list that holds it.
 */
namespace Com._welnoza.ClientWeb.Models
{
    /// <summary>
    /// 订单提成用户模型.
    /// </summary>
    public class OrderPerformanceUserItem
    {
        /// <summary>
        /// Nullable, unlike UserId and StepNo, which read as 0 when never set, so a missing id here
        /// can be told apart from an id of 0.
        /// </summary>
        private int? _orderUserId;
        private int _stepNo;
        private string _stepName;
        private int _userId;
        private string _userName;
        /// <summary>
        /// The two role flags are independent; nothing here stops both being true or both being
        /// false.
        /// </summary>
        private bool _isMain;
        private bool _isCooperator;
        private decimal? _ctRatio;
        private decimal? _ctBase;
        /// <summary>
        /// Not derived here: with a ratio of 0.1 and a base of 5000, the amount stays null, not
        /// 500, until a caller sets it.
        /// </summary>
        private decimal? _ctAmount;
        /// <summary>
        /// Plain string with no link enforced to the id of any step item.
        /// </summary>
        private string _stepSN;
        /// <summary>
        /// Nullable like the step's own flag, so null is kept separate from false.
        /// </summary>
        private bool? _ctInvolved;
        /// <summary>
        /// Setting this removes nothing; callers that total amounts must skip rows where it is
        /// true.
        /// </summary>
        private bool _isDeleted;
        /// <summary>
        /// Held apart from CtRatio, and no property in this class combines the two values.
        /// </summary>
        private decimal? _ctStepRatio;

        /// <summary>
        /// 订单提成ID号
        /// </summary>
        public int? OrderUserId { get { return _orderUserId; } set { _orderUserId = value; } }

        /// <summary>
        /// 提成节点
        /// </summary>
        public int StepNo { get { return _stepNo; } set { _stepNo = value; } }

        /// <summary>
        /// 提成节点名称
        /// </summary>
        public string StepName { get { return _stepName; } set { _stepName = value; } }

        /// <summary>
        /// 提成用户ID
        /// </summary>
        public int UserId { get { return _userId; } set { _userId = value; } }

        /// <summary>
        /// 提成用户姓名
        /// </summary>
        public string UserName { get { return _userName; } set { _userName = value; } }

        /// <summary>
        /// 是否主设计师
        /// </summary>
        public bool IsMain { get { return _isMain; } set { _isMain = value; } }

        /// <summary>
        /// 是否配合设计师
        /// </summary>
        public bool IsCooperator { get { return _isCooperator; } set { _isCooperator = value; } }

        /// <summary>
        /// 提成比例
        /// </summary>
        public decimal? CtRatio { get { return _ctRatio; } set { _ctRatio = value; } }

        /// <summary>
        /// 提成基数
        /// </summary>
        public decimal? CtBase { get { return _ctBase; } set { _ctBase = value; } }

        /// <summary>
        /// 用户实际提成金额
        /// </summary>
        public decimal? CtAmount { get { return _ctAmount; } set { _ctAmount = value; } }

        /// <summary>
        /// 节点ID号
        /// </summary>
        public string StepSN { get { return _stepSN; } set { _stepSN = value; } }

        /// <summary>
        /// 用途：流程节点是否参与提成计算
        /// </summary>
        public bool? CtInvolved { get { return _ctInvolved; } set { _ctInvolved = value; } }

        /// <summary>
        /// 用途：记录是否被删除
        /// </summary>
        public bool IsDeleted { get { return _isDeleted; } set { _isDeleted = value; } }

        /// <summary>
        /// 设计师提成比例(与设计节点ID号的比例组合以达到提成获取目的)
        /// </summary>
        public decimal? CtStepRatio { get { return _ctStepRatio; } set { _ctStepRatio = value; } }
    }
}
