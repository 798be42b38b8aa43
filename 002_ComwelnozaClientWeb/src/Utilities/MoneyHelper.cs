/*
 * Spells out a decimal amount string in words. GetCnString uses formal Chinese numerals with
 * currency units, and GetEnString uses English words in three-digit groups. Both split at the
 * first '.', keep two fractional digits (padding with zeros and dropping the rest), and turn any
 * exception during conversion into an empty string. A null argument throws at Split before that.
 * The static arrays and strings below are read-only lookup tables indexed by digit value or by
 * position.
 */
using System;

namespace Com._welnoza.ClientWeb.Utilities
{
    /// <summary>
    /// 金额数据帮助类
    /// </summary>
    public class MoneyHelper
    {
        /// <summary>
        /// Indexed by value 0–19. Entry 0 is empty so a zero adds no word, and teens are found at
        /// index 10 + units.
        /// </summary>
        private static readonly string[] EnglishNumberPlus = { "", "One", "Two", "Three", "Four", "Five", "Six", "Seven", "Eight", "Nine", "Ten", "Eleven", "Twelve", "Thirteen", "Fourteen", "Fifteen", "Sixteen", "Seventeen", "Eighteen", "Nineteen" };
        /// <summary>
        /// Starts at Twenty, so a tens digit d maps to index d - 2.
        /// </summary>
        private static readonly string[] TenEnglishNumber = { "Twenty", "Thirty", "Forty", "Fifty", "Sixty", "Seventy", "Eighty", "Ninety" };
        /// <summary>
        /// Holds the scale word for each three-digit group, counted from the right. Five entries
        /// cover the 15 integer digits GetEnString accepts.
        /// </summary>
        private static readonly string[] NumberDivide = { "", "Thousand", "Million", "Billion", "Trillion" };
        private static readonly string bitCnNum = "零壹贰叁肆伍陆柒捌玖";
        /// <summary>
        /// Indexed by a digit's distance from the right end of the integer part joined with two
        /// fraction digits: 0 分, 1 角, 2 元, 3–5 拾佰仟, 6 万, 10 亿, 14 万.
        /// </summary>
        private static readonly string bitCnPower = "分角元拾佰仟万拾佰仟亿拾佰仟万";

        /// <summary>
        /// 把金额转成中文大写
        /// </summary>
        /// <param name="MoneyString">需要转换的字符串</param>
        /// <returns>转换后的字符串</returns>
        public static string GetCnString(string MoneyString)
        {
            string[] mString = MoneyString.Split('.');
            string m1 = MoneyString;
            string m2 = "";
            string result = "";
            if (mString.Length > 1)
            {
                m1 = mString[0];
                m2 = mString[1];
            }
            // Makes the fraction exactly two characters ("5" → "50", none → "00", "239" → "23"),
            // so after joining, the last two characters are always jiao and fen.
            m2 += "00";
            m2 = m2.Substring(0, 2);
            m1 = m1 + m2;
            try
            {
                int nMaxPosition = m1.Length - 1;
                // The joined string has at least two characters; for example ".5" gives "50". A
                // joined string of 19 or more characters returns an empty string.
                if (nMaxPosition > 0 && nMaxPosition < 18)
                {
                    int i, j;
                    for (i = 0; i <= nMaxPosition; i++)
                    {
                        // Subtracting 48 turns a digit character into its value. Any other
                        // character falls outside 0–9, so the table lookup throws and the catch
                        // returns an empty string.
                        int nPartNum = m1[i] - 48;
                        if (i + 1 < nMaxPosition)
                        {
                            j = m1[i + 1] - 48;
                        }
                        else
                        {
                            j = m1[nMaxPosition] - 48;
                        }
                        if (nPartNum == 0)
                        {
                            // A zero at distance 2, 6, 10 or 14 still writes 元, 万, 亿 or 万 so that
                            // its group is named. Other zeros write 零 only before a non-zero
                            // digit, so runs of zeros collapse. Trace "105.5" → "10550": 壹佰, then
                            // 零 because 5 follows, then 伍元 and 伍角; the last 0 adds nothing.
                            if (nMaxPosition - i == 2 || nMaxPosition - i == 6 || nMaxPosition - i == 10 || nMaxPosition - i == 14)
                            {
                                result += bitCnPower[nMaxPosition - i];
                            }
                            else if (j != 0)
                            {
                                result += bitCnNum[nPartNum];
                            }
                        }
                        else
                        {
                            result += bitCnNum[nPartNum].ToString() + bitCnPower[nMaxPosition - i];
                        }
                    }
                    result = result.Replace("零拾", "零");
                    result = result.Replace("零佰", "零");
                    result = result.Replace("零仟", "零");
                    // Cleans up amounts under one yuan: "0.5" becomes "050", builds 元伍角 and ends
                    // as 伍角.
                    result = result.TrimStart(new char[] { '元' });
                    result = result.TrimStart(new char[] { '零' });
                    // When no jiao or fen follow, 整 is added: "100" builds 壹佰元 and returns 壹佰元整.
                    if (result.EndsWith("元"))
                    {
                        result += "整";
                    }
                    return result;
                }
                else
                    return "";
            }
            catch
            {
                return "";
            }
        }
        /// <summary>
        /// 把数字转成英文大写语句,如 1234.12转成One Thousand Two Hundred Thirty Four AND Twelve Cents Only.
        /// </summary>
        /// <param name="MoneyString">需要转换的字符串</param>
        /// <returns>转换后的字符串</returns>
        public static string GetEnString(string MoneyString)
        {
            string[] mString = MoneyString.Split('.');
            string m1 = MoneyString;
            string m2 = "";
            string result = "";
            if (mString.Length > 1)
            {
                m1 = mString[0];
                m2 = mString[1];
            }
            m2 += "00";
            m2 = m2.Substring(0, 2);
            try
            {
                string cNum;
                string sNum;
                string gNum;
                int nMaxPosition = m1.Length - 1;
                int j;
                // Accepts 1 to 15 integer digits. An empty integer part, as in ".5", goes straight
                // to the cents.
                if (nMaxPosition >= 0 && nMaxPosition < 15)
                {
                    int i;
                    int nCut = 0;
                    // i marks the last digit of each three-digit group from the right, and nCut
                    // marks that group's scale. Each non-zero group is prepended with its words
                    // and scale word, and zero groups add nothing, so "1000000" gives One Million.
                    for (i = nMaxPosition; i >= 0; i = i - 3)
                    {
                        cNum = "";
                        sNum = "";
                        gNum = "";
                        if (i >= 2)
                        {
                            j = int.Parse(m1.Substring(i - 2, 3));
                            if (j != 0)
                            {
                                int bai = j / 100;
                                // For example, 234 splits into 2, 3 and 4 and reads Two Hundred
                                // Thirty Four. A tens digit of 1 reads the teen word instead, so
                                // 15 → Fifteen.
                                int shi = (j - bai * 100) / 10;
                                int ge = j - bai * 100 - shi * 10;
                                if (bai != 0)
                                {
                                    cNum = EnglishNumberPlus[bai] + " Hundred ";
                                }
                                if (shi != 0)
                                {
                                    if (shi == 1)
                                    {
                                        sNum = EnglishNumberPlus[shi * 10 + ge] + " ";
                                    }
                                    else
                                    {
                                        sNum = TenEnglishNumber[shi - 2] + " ";
                                        if (ge != 0)
                                        {
                                            gNum = EnglishNumberPlus[ge] + " ";
                                        }
                                    }
                                }
                                else
                                {
                                    if (ge != 0)
                                    {
                                        gNum = EnglishNumberPlus[ge] + " ";
                                    }
                                }
                                result = cNum + sNum + gNum + NumberDivide[nCut] + " " + result;
                            }
                        }
                        else
                        {
                            j = int.Parse(m1.Substring(0, i + 1));
                            if (j != 0)
                            {
                                int shi = j / 10;
                                int ge = j - shi * 10;
                                if (shi != 0)
                                {
                                    if (shi == 1)
                                    {
                                        sNum = EnglishNumberPlus[shi * 10 + ge] + " ";
                                    }
                                    else
                                    {
                                        sNum = TenEnglishNumber[shi - 2] + " ";
                                        if (ge != 0)
                                        {
                                            gNum = EnglishNumberPlus[ge] + " ";
                                        }
                                    }
                                }
                                else
                                {
                                    if (ge != 0)
                                    {
                                        gNum = EnglishNumberPlus[ge] + " ";
                                    }
                                }
                                result = sNum + gNum + NumberDivide[nCut] + " " + result;
                            }
                        }
                        nCut = nCut + 1;
                    }
                    // With an empty char array, TrimEnd strips trailing white space, such as the
                    // double space left by the lowest group's empty scale word.
                    result = result.TrimEnd(new char[] { });
                }
                sNum = "";
                gNum = "";
                // A non-digit in the cents makes int.Parse throw, so the call returns an empty
                // string.
                j = int.Parse(m2);
                if (j != 0)
                {
                    int shi = j / 10;
                    int ge = j - shi * 10;
                    if (shi != 0)
                    {
                        if (shi == 1)
                        {
                            sNum = EnglishNumberPlus[shi * 10 + ge] + " ";
                        }
                        else
                        {
                            sNum = TenEnglishNumber[shi - 2] + " ";
                            if (ge != 0)
                            {
                                gNum = EnglishNumberPlus[ge] + " ";
                            }
                        }
                    }
                    else
                    {
                        if (ge != 0)
                        {
                            gNum = EnglishNumberPlus[ge] + " ";
                        }
                    }
                    // With no integer words, as in "0.05", the text begins with "zero dollars
                    // and". An amount of zero with no cents returns an empty string.
                    if (result.Length > 0)
                        result = result + "AND " + sNum + gNum;
                    else
                        result = "zero dollars and " + sNum + gNum;
                }
                result = result.TrimEnd(new char[] { });
                return result;
            }
            catch
            {
                return "";
            }
        }
    }
}
