/*
 * Makes random tokens from the system's cryptographic random generator and writes them as
 * lowercase hex.
 */
using System.Security.Cryptography;
using System.Text;

namespace Com._welnoza.ClientWeb.Utilities
{
    /// <summary>
    /// 安全相关的帮助方法
    /// </summary>
    public static class SecurityHelper
    {
        /// <summary>
        /// 生成新的用户令牌：32位随机十六进制字符串（修改密码后旧令牌即失效）
        /// </summary>
        public static string CreateToken()
        {
            byte[] bytes = new byte[16];
            using (var rng = new RNGCryptoServiceProvider())
            {
                rng.GetBytes(bytes);
            }
            var sb = new StringBuilder(32);
            foreach (byte b in bytes)
            {
                // "x2" keeps the leading zero, so every byte gives two characters and the token is
                // always 32 long; 0x0A gives "0a".
                sb.Append(b.ToString("x2"));
            }
            return sb.ToString();
        }
    }
}
