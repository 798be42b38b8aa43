namespace Com._welnoza.ClientWeb.Models.ClientSide
{
    /// <summary>
    /// 收支记录列表分页链接带的查询参数名（与 Finance/InAndOut 的参数名相同）
    /// </summary>
    public static class PublicsRouterDirectoryParam
    {
        /// <summary>
        /// 科目
        /// </summary>
        public const string Amount = "km";

        /// <summary>
        /// 科目类型
        /// </summary>
        public const string Amount2 = "kl";

        public const string StartDate = "sb";
        public const string EndDate = "se";

        /// <summary>
        /// 关键字
        /// </summary>
        public const string Key = "sk";

        public const string UserName = "sUserName";
    }
}
