/*
 * Protects short strings such as stored passwords with AES, and turns strings into lowercase hex
 * MD5 digests. Encrypt and Decrypt derive the same key from the machine and user names, so text
 * encrypted here decrypts only where both names match. Encrypt puts a random IV ahead of the
 * ciphertext, and Decrypt reads it back from there. FileCache uses GetMd5Hash to name cached
 * files.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace HomeWorking.Universals
{
    public static class CryptoService
    {
        /// <summary>
        /// The key is bound to this user on this machine.
        /// </summary>
        private static byte[] Key()
        {
            // SHA-256 yields 32 bytes, so the AES key is 256 bits, and the same names always give
            // the same key.
            using (SHA256 sha = SHA256.Create())
            {
                return sha.ComputeHash(Encoding.UTF8.GetBytes("HomeWorking|" + Environment.MachineName + "|" + Environment.UserName));
            }
        }

        /// <summary>
        /// 加密：AES，随机 IV 置于密文前，Base64 输出
        /// </summary>
        public static string Encrypt(string plainText)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = Key();
                // A fresh IV on every call makes the same text encrypt to different output each
                // time.
                aes.GenerateIV();
                using (MemoryStream ms = new MemoryStream())
                {
                    // The IV is written raw before the CryptoStream wraps ms, so the output is the
                    // IV followed by the ciphertext.
                    ms.Write(aes.IV, 0, aes.IV.Length);
                    using (CryptoStream cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        byte[] data = Encoding.UTF8.GetBytes(plainText ?? string.Empty);
                        cs.Write(data, 0, data.Length);
                    }
                    // Disposing the CryptoStream writes the final padded block and closes ms. That
                    // is why ToArray is read after that using block; a closed MemoryStream still
                    // returns its bytes.
                    return Convert.ToBase64String(ms.ToArray());
                }
            }
        }

        public static string Decrypt(string cipherText)
        {
            byte[] data = Convert.FromBase64String(cipherText);
            using (Aes aes = Aes.Create())
            {
                aes.Key = Key();
                // BlockSize is 128 bits, so the first 16 bytes become the IV, matching what
                // Encrypt wrote.
                byte[] iv = new byte[aes.BlockSize / 8];
                Array.Copy(data, iv, iv.Length);
                aes.IV = iv;
                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                {
                    // Decrypts everything after the IV in one call. A different key or altered
                    // data usually fails the padding check and throws CryptographicException.
                    byte[] plain = decryptor.TransformFinalBlock(data, iv.Length, data.Length - iv.Length);
                    return Encoding.UTF8.GetString(plain);
                }
            }
        }

        public static string GetMd5Hash(string input)
        {
            using (MD5 md5 = MD5.Create())
            {
                StringBuilder sb = new StringBuilder();
                foreach (byte b in md5.ComputeHash(Encoding.UTF8.GetBytes(input)))
                {
                    // "x2" gives two lowercase hex digits per byte, so the 16-byte digest becomes
                    // 32 characters.
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }
    }
}
