/*
 * Static helpers that produce an MD5 hex digest of a string or of a file's contents, and random
 * passwords drawn from a fixed alphabet. The only state the methods share is that alphabet.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Com._welnoza.ClientWeb.Utilities
{
    public class MD5Utility
    {
        /// <summary>
        /// MD5加密密码
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static string MD5Encrypt(string input)
        {
            // FormsAuthentication returns the digest as uppercase hex, while ComputeMD5 returns
            // lowercase, so compare the two results case-insensitively.
            return System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(input, "MD5");
        }

        /// <summary>
        /// The alphabet has 34 characters: the lowercase letters without l and o, then the ten
        /// digits.
        /// </summary>
        static string chars = "abcdefghijkmnpqrstuvwxyz0123456789";

        /// <summary>
        /// 获取随机密码
        /// </summary>
        /// <param name="passwordLen"></param>
        /// <returns></returns>
        public static string GetRandomPassword(int passwordLen)
        {
            string passwd = string.Empty;
            int pos;
            using (var rng = RandomNumberGenerator.Create())
            {
                byte[] buffer = new byte[4];
                for (int i = 0; i < passwordLen; i++)
                {
                    rng.GetBytes(buffer);
                    // Each character takes four fresh random bytes, read as an unsigned integer,
                    // modulo 34. For example, 100 % 34 = 32 picks '8'. A length of zero or less
                    // returns an empty string.
                    pos = (int)(BitConverter.ToUInt32(buffer, 0) % (uint)chars.Length);
                    passwd += chars[pos];
                }
            }

            return passwd;
        }

        /// <summary>
        /// 计算文件的MD5
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static string ComputeMD5(string fileName)
        {
            string result = string.Empty;

            // A missing file returns an empty string instead of throwing.
            if (File.Exists(fileName))
            {
                using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                {
                    MD5 md5 = MD5.Create();
                    byte[] hash = md5.ComputeHash(fs);
                    md5.Clear();

                    StringBuilder hashStr = new StringBuilder();
                    for (int i = 0; i < hash.Length; i++)
                    {
                        // Each of the 16 hash bytes becomes two lowercase hex digits, so the
                        // result is 32 characters long.
                        hashStr.Append(hash[i].ToString("x2"));
                    }
                    result = hashStr.ToString();
                }
            }

            return result;
        }
    }
}
