/*
 * Maps a text key to its display text; only HR_SelectUser has an entry, and every other key comes
 * back unchanged.
 */
namespace Com._welnoza.ClientWeb.Utilities
{
    /// <summary>
    /// 按键名取界面文字
    /// </summary>
    public static class LocalizationUtility
    {
        /// <summary>
        /// 键名对应的文字；没有这个键时返回键名本身
        /// </summary>
        public static string GetText(string key)
        {
            switch (key)
            {
                case "HR_SelectUser":
                    return "请选择员工";
                // A null key also lands here and gives null.
                default:
                    return key;
            }
        }
    }
}
