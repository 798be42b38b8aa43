/*
 * Names of the query-string parameters that performance list page links carry, so the filters
 * survive paging.
 */
namespace Com._welnoza.ClientWeb.Models.ClientSide
{
    /// <summary>
    /// 绩效统计列表分页链接带的查询参数名（与 Finance/Performance 的参数名相同）
    /// </summary>
    public static class PageParam
    {
        /// <summary>
        /// A value changed here no longer binds to the action parameter of the same name, and that
        /// filter is lost when the user changes page.
        /// </summary>
        public const string Status = "sStatus";
        public const string CtStatus = "sCtStatus";
        public const string BeginDate = "sBeginDate";
        public const string EndDate = "sEndDate";
        public const string CompletionBDate = "sCompletionBDate";
        public const string CompletionEDate = "sCompletionEDate";
        public const string CustomerNo = "sCustomerNo";
        public const string PaymentStatus = "sPaymentStatus";
        public const string WorkFlow = "sWorkFlow";
        public const string Key = "sKey";
    }
}
