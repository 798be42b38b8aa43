/*
 * Formats decimals for reports and Excel. Whole numbers drop their decimals, and four places are
 * used only when two would lose digits. The two nullable forms differ only in what null gives.
 */
namespace Com._welnoza.ClientWeb.Utilities
{
    /// <summary>
    /// 数字显示格式（报表、Excel）
    /// </summary>
    public static class NFormat
    {
        /// <summary>
        /// 整数不带小数，否则保留两位小数，如 3 -> "3"，2.5 -> "2.50"
        /// </summary>
        public static string Fix0or2Decimal(this decimal value)
        {
            // The comparison is with the truncated value, so 2.00m counts as whole and gives "2";
            // 2.346 is rounded by the format to "2.35".
            return value == decimal.Truncate(value) ? value.ToString("0") : value.ToString("0.00");
        }

        /// <summary>
        /// 保留两位小数，两位不够精确时保留四位，如 12.5 -> "12.50"，0.125 -> "0.1250"
        /// </summary>
        public static string Fix2or4Decimal(this decimal value)
        {
            // Digits past the fourth are rounded by the format, e.g. 0.12346 gives "0.1235".
            return decimal.Round(value, 2) == value ? value.ToString("0.00") : value.ToString("0.0000");
        }

        /// <summary>
        /// 金额/数量显示，没有值时显示 0，如 null -> "0"，12.5 -> "12.50"
        /// </summary>
        public static string FormatWithZero(decimal? value)
        {
            return value.HasValue ? value.Value.Fix2or4Decimal() : "0";
        }

        /// <summary>
        /// 金额/数量显示，没有值时留空，如 null -> ""，12.5 -> "12.50"
        /// </summary>
        public static string FormatWithEmpty(decimal? value)
        {
            return value.HasValue ? value.Value.Fix2or4Decimal() : "";
        }
    }
}
