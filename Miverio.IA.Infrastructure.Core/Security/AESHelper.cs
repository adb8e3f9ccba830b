using System.Security.Cryptography;
using System.Text;

namespace Miverio.IA.Infrastructure.Core.Security
{
    /// <summary>
    /// AES-CBC with PKCS7 padding; the key's UTF-8 bytes serve as key and IV (so a 16-character key
    /// gives AES-128). Used for the .brain export/import file format.
    /// </summary>
    public static class AESHelper
    {
        public static byte[] Encrypt(string key, byte[] data)
        {
            using (var aes = Create(key))
            using (var encryptor = aes.CreateEncryptor())
            {
                return encryptor.TransformFinalBlock(data, 0, data.Length);
            }
        }

        public static byte[] Decrypt(string key, byte[] data)
        {
            using (var aes = Create(key))
            using (var decryptor = aes.CreateDecryptor())
            {
                return decryptor.TransformFinalBlock(data, 0, data.Length);
            }
        }

        private static Aes Create(string key)
        {
            var aes = Aes.Create();
            aes.Key = Encoding.UTF8.GetBytes(key);
            aes.IV = Encoding.UTF8.GetBytes(key);
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            return aes;
        }
    }
}
