/*
 * Encrypts and decrypts text with AES in CBC mode with PKCS7 padding. The output is a 16-byte IV
 * followed by the ciphertext, encoded as Base64. Both directions build the cipher through
 * createAes, which turns the given key string into 32 key bytes. pwdDecrypt uses the class key
 * AesKey for locally saved passwords and turns any failure into an empty string.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace jallaza.project.jyq.Tools
{
    /// <summary>
    /// 加解密：AES-256-CBC，PKCS7，随机IV放在密文前，Base64
    /// </summary>
    public class CSecret
    {
        /// <summary>
        /// 应用密钥
        /// </summary>
        public static string AesKey = "YOUR_AES_KEY";

        public static string Encrypt(string plain, string key)
        {
            using (Aes aes = createAes(key))
            {
                // A new random IV on each call means the same text encrypts to different output
                // every time. The IV travels in front of the ciphertext so Decrypt can recover it.
                aes.GenerateIV();
                using (ICryptoTransform enc = aes.CreateEncryptor())
                {
                    byte[] data = Encoding.UTF8.GetBytes(plain);
                    byte[] cipher = enc.TransformFinalBlock(data, 0, data.Length);
                    // Example: 20 bytes of UTF-8 text pad to 32 bytes of ciphertext, so this
                    // buffer holds 16 + 32 = 48 bytes, which Base64 turns into 64 characters.
                    byte[] all = new byte[aes.IV.Length + cipher.Length];
                    Buffer.BlockCopy(aes.IV, 0, all, 0, aes.IV.Length);
                    Buffer.BlockCopy(cipher, 0, all, aes.IV.Length, cipher.Length);
                    return Convert.ToBase64String(all);
                }
            }
        }

        public static string Decrypt(string cipherText, string key)
        {
            byte[] all = Convert.FromBase64String(cipherText);
            using (Aes aes = createAes(key))
            {
                // The first 16 bytes are the IV that Encrypt wrote. This matches because an AES
                // block, and so its IV, is 16 bytes.
                byte[] iv = new byte[16];
                Buffer.BlockCopy(all, 0, iv, 0, 16);
                aes.IV = iv;
                using (ICryptoTransform dec = aes.CreateDecryptor())
                {
                    // The rest after the IV is the ciphertext. A wrong key or altered data usually
                    // shows up here as a CryptographicException from the padding check.
                    byte[] plain = dec.TransformFinalBlock(all, 16, all.Length - 16);
                    return Encoding.UTF8.GetString(plain);
                }
            }
        }

        /// <summary>
        /// 本地保存的密码（用应用密钥加密）解密，失败返回空
        /// </summary>
        public static string pwdDecrypt(string strPwd)
        {
            if (string.IsNullOrEmpty(strPwd))
            {
                return string.Empty;
            }
            try
            {
                return Decrypt(strPwd, AesKey);
            }
            catch (Exception)
            {
                // Any error, such as bad Base64 or a failed padding check, is returned as an empty
                // string, the same value returned for an empty input.
                return string.Empty;
            }
        }

        // 密钥取32字节，不足补0
        private static Aes createAes(string key)
        {
            Aes aes = Aes.Create();
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            // Keys longer than 32 UTF-8 bytes are cut to 32, and shorter ones are padded with zero
            // bytes. For example, a 10-byte key gives those 10 bytes followed by 22 zeros, so the
            // key is 256 bits.
            byte[] k = new byte[32];
            byte[] src = Encoding.UTF8.GetBytes(key ?? string.Empty);
            Buffer.BlockCopy(src, 0, k, 0, Math.Min(src.Length, 32));
            aes.Key = k;
            return aes;
        }
    }
}
