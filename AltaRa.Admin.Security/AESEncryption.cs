/*
 * Encrypts text to the Base64 of the IV followed by the CBC ciphertext, and decrypts by splitting
 * that IV back off. The two methods read and write only this combined format.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace AltaRa.Admin.Security
{
    /// <summary>
    /// 文本的 AES 加解密（CBC，PKCS7）：密钥为 key 的 UTF-8 字节（16、24 或 32 字节），
    /// 密文为随机 IV 加密文的 Base64。
    /// </summary>
    public static class AESEncryption
    {
        public static string AESEncrypt(string plainText, string key)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = Encoding.UTF8.GetBytes(key);
                aes.GenerateIV();
                byte[] plain = Encoding.UTF8.GetBytes(plainText);
                byte[] cipher = aes.EncryptCbc(plain, aes.IV, PaddingMode.PKCS7);
                // The layout is 16 IV bytes, then the ciphertext. For example, a 5-byte text pads
                // to one 16-byte block, giving 32 bytes and 44 Base64 characters.
                byte[] result = new byte[aes.IV.Length + cipher.Length];
                aes.IV.CopyTo(result, 0);
                cipher.CopyTo(result, aes.IV.Length);
                return Convert.ToBase64String(result);
            }
        }

        /// <summary>
        /// 密文不是本类用同一 key 加密的时抛出 CryptographicException 或 FormatException
        /// </summary>
        public static string AESDecrypt(string cipherText, string key)
        {
            byte[] data = Convert.FromBase64String(cipherText);
            using (Aes aes = Aes.Create())
            {
                aes.Key = Encoding.UTF8.GetBytes(key);
                // BlockSize is 128 bits, so the first 16 bytes are taken as the IV.
                int ivLength = aes.BlockSize / 8;
                byte[] iv = data.AsSpan(0, ivLength).ToArray();
                byte[] plain = aes.DecryptCbc(data.AsSpan(ivLength), iv, PaddingMode.PKCS7);
                return Encoding.UTF8.GetString(plain);
            }
        }
    }
}
