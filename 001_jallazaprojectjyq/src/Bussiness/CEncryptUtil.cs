/*
 * Hashes a string's UTF-8 bytes with MD5 and returns the digest as hex text.
 */
using System.Security.Cryptography;
using System.Text;

namespace jallaza.project.jyq.Bussiness
{
    public class CEncryptUtil
    {
        /// <summary>
        /// 32位MD5（大写十六进制）
        /// </summary>
        public static string Md532(string str)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(str));
                StringBuilder sb = new StringBuilder();
                foreach (byte b in hash)
                {
                    // X2 writes each byte as two uppercase digits, so 10 becomes "0A" and the
                    // 16-byte digest always gives 32 characters.
                    sb.Append(b.ToString("X2"));
                }
                return sb.ToString();
            }
        }
    }
}
