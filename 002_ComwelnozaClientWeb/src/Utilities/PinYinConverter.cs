using System.Text;

namespace Com._welnoza.ClientWeb.Utilities
{
    /// <summary>
    /// Initial letters of Chinese text, used as a search key: each common (GB2312 level 1) hanzi
    /// becomes the first letter of its pinyin; letters and digits stay, other characters are dropped.
    /// </summary>
    public static class PinYinConverter
    {
        // GB2312 level-1 hanzi are sorted by pinyin; each code below is where an initial starts.
        private static readonly int[] Starts = { 0xB0A1, 0xB0C5, 0xB2C1, 0xB4EE, 0xB6EA, 0xB7A2, 0xB8C1, 0xB9FE, 0xBBF7, 0xBFA6, 0xC0AC, 0xC2E8, 0xC4C3, 0xC5B6, 0xC5BE, 0xC6DA, 0xC8BB, 0xC8F6, 0xCBFA, 0xCDDA, 0xCEF4, 0xD1B9, 0xD4D1, 0xD7FA };
        private const string Letters = "ABCDEFGHJKLMNOPQRSTWXYZ";

        public static string GetFirst(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }
            Encoding gb2312 = Encoding.GetEncoding("GB2312");
            StringBuilder result = new StringBuilder();
            foreach (char c in text)
            {
                if (c < 0x80)
                {
                    if (char.IsLetterOrDigit(c))
                    {
                        result.Append(char.ToUpper(c));
                    }
                    continue;
                }
                byte[] bytes = gb2312.GetBytes(c.ToString());
                if (bytes.Length != 2)
                {
                    continue;
                }
                int code = bytes[0] << 8 | bytes[1];
                for (int i = Letters.Length - 1; i >= 0; i--)
                {
                    if (code >= Starts[i] && code < Starts[i + 1])
                    {
                        result.Append(Letters[i]);
                        break;
                    }
                }
            }
            return result.ToString();
        }
    }
}
