/*
 * Turns text into Base64 DES ciphertext and back for template files. Each call builds a fresh DES
 * instance from one fixed key, converts the text as UTF-8, and transforms it in a single final
 * block.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Miverio.IA.Infrastructure.Core.Security
{
    /// <summary>
    /// DES-CBC text encoding of template files, as Base64.
    /// </summary>
    public static class DESCode
    {
        /// <summary>
        /// Eight ASCII bytes, which match DES's 64-bit key and block size. The same bytes also
        /// serve as the IV, so equal text always gives equal output.
        /// </summary>
        private static readonly byte[] Key = Encoding.ASCII.GetBytes("TPLFILE1");

        public static string EncryptDES(string text)
        {
            using (var des = Create())
            using (var encryptor = des.CreateEncryptor())
            {
                var bytes = Encoding.UTF8.GetBytes(text);
                return Convert.ToBase64String(encryptor.TransformFinalBlock(bytes, 0, bytes.Length));
            }
        }

        public static string DecryptDES(string text)
        {
            using (var des = Create())
            using (var decryptor = des.CreateDecryptor())
            {
                var bytes = Convert.FromBase64String(text);
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(bytes, 0, bytes.Length));
            }
        }

        private static DES Create()
        {
            var des = DES.Create();
            des.Key = Key;
            des.IV = Key;
            return des;
        }
    }
}
