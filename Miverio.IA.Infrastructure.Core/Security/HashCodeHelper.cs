/*
 * Hashes a whole file with MD5 or SHA-1 and returns the digest as lower-case hex. Md5Helper is a
 * shortcut for the MD5 case.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace Miverio.IA.Infrastructure.Core.Security
{
    /// <summary>
    /// File hashes as lower-case hex, to tell attached files apart.
    /// </summary>
    public static class HashCodeHelper
    {
        public enum HashType
        {
            MD5,
            SHA1
        }

        public static string FileHashCode(string fileName, HashType type)
        {
            // Only HashType.SHA1 selects SHA-1; any other value, including an out-of-range cast,
            // falls back to MD5.
            using (HashAlgorithm algorithm = type == HashType.SHA1 ? (HashAlgorithm)SHA1.Create() : MD5.Create())
            using (var stream = File.OpenRead(fileName))
            {
                // Hex doubles the digest length: 32 characters for MD5 and 40 for SHA-1.
                return Convert.ToHexString(algorithm.ComputeHash(stream)).ToLowerInvariant();
            }
        }
    }

    public static class Md5Helper
    {
        public static string GetFileMd5Hash(string fileName)
        {
            return HashCodeHelper.FileHashCode(fileName, HashCodeHelper.HashType.MD5);
        }
    }
}
