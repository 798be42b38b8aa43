namespace Com._welnoza.ClientWeb.Utilities
{
    /// <summary>
    /// 会计科目、收支记录的界面及自动备注文字
    /// </summary>
    public static class Lang
    {
        /// <summary>
        /// 新增时的自动备注：{0} 时间，{1} 操作人
        /// </summary>
        public const string AddAutoMemo = "{0} {1} 新增；";

        /// <summary>
        /// 修改时的自动备注：{0} 时间，{1} 操作人，{2} 变更内容
        /// </summary>
        public const string UpdateAutoMemo = "{0} {1} 修改：{2}；";

        /// <summary>
        /// 一项变更：{0} 原值，{1} 新值（末尾的分隔符在拼接后去掉）
        /// </summary>
        public const string UpdateAutoMemoFieldChanged = "{0} 改为 {1}，";

        /// <summary>
        /// 科目类型：收入
        /// </summary>
        public const string AccountTitleTypeIn = "收入";

        /// <summary>
        /// 科目类型：支出
        /// </summary>
        public const string AccountTitleTypeOut = "支出";

        /// <summary>
        /// 科目状态：启用
        /// </summary>
        public const string AccountTitleIsActive = "启用";

        /// <summary>
        /// 科目状态：停用
        /// </summary>
        public const string AccountTitleIsInActive = "停用";
    }
}
