using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Com._welnoza.ClientWeb.Utilities
{
    /// <summary>
    /// The software licence: a licence code is the machine code encrypted with the licence key, so
    /// only a code made for this machine with the stored key passes.
    /// </summary>
    public class LicenseHelper
    {
        /// <summary>
        /// True only when licenseCode decrypts with key to machineCode; an empty value, a wrong key
        /// or a code that is not a valid cipher text gives false.
        /// </summary>
        public bool CheckLicense(string machineCode, string licenseCode, string key)
        {
            if (string.IsNullOrEmpty(machineCode) || string.IsNullOrEmpty(licenseCode) || string.IsNullOrEmpty(key))
            {
                return false;
            }
            try
            {
                using (Aes aes = Aes.Create())
                using (MD5 md5 = MD5.Create())
                {
                    aes.Key = md5.ComputeHash(Encoding.UTF8.GetBytes(key));
                    aes.IV = new byte[16];
                    byte[] cipher = Convert.FromBase64String(licenseCode);
                    byte[] plain = aes.CreateDecryptor().TransformFinalBlock(cipher, 0, cipher.Length);
                    return Encoding.UTF8.GetString(plain) == machineCode;
                }
            }
            catch (FormatException)
            {
                return false;
            }
            catch (CryptographicException)
            {
                return false;
            }
        }

        /// <summary>
        /// This machine's code: the MD5 of what the machine reports about itself (its id, its name
        /// and its processor count), as 32 hex digits in groups of four.
        /// </summary>
        public string getMNum()
        {
            string machineId = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : string.Empty;
            string facts = string.Join("|", machineId, Environment.MachineName, Environment.ProcessorCount, Environment.OSVersion.Platform);
            using (MD5 md5 = MD5.Create())
            {
                string hex = BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(facts))).Replace("-", string.Empty);
                StringBuilder code = new StringBuilder();
                for (int i = 0; i < hex.Length; i += 4)
                {
                    code.Append(i == 0 ? string.Empty : "-").Append(hex, i, 4);
                }
                return code.ToString();
            }
        }
    }

    public static class ConstHelper
    {
        /// <summary>Names of the Configuration rows the login reads the licence from.</summary>
        public enum ESetting
        {
            License_Times,
            Machine_Code,
            License_Code
        }
    }
}
