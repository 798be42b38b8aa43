namespace Com._welnoza.ClientWeb.Model
{
    /// <summary>
    /// One performance summary row per user; CtAmount is nullable, so a user with no dispatch
    /// amount carries null rather than zero.
    /// </summary>
    public class UserOrderPerformanceItem
    {
        /// <summary>
        /// 用户ID
        /// </summary>
        public int UserId { get; set; }

        /// <summary>
        /// 用户名
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// 派工金额
        /// </summary>
        public decimal? CtAmount { get; set; }
    }
}
