/*
 * Static hashing utilities built on SHA-1: a new algorithm instance is made and disposed for each
 * call. Strings, byte arrays, array segments and streams are turned into digests. Digests can then
 * be rendered as hex text, parsed back, or compared byte by byte.
 */
using System.IO;
using System.Security.Cryptography;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.CommonTypes.Utils;

namespace TalbeVia.Offline.Common.Helpers
{
    public class CryptographyHelper
    {
        private static HashAlgorithm GetHashAlgorithm()
        {
            return new SHA1Managed();
        }

        public static string GetHash(string str)
        {
            // The bytes come from the system default encoding, so a non-ASCII string hashes the
            // same only where that encoding matches.
            var bytes = System.Text.Encoding.Default.GetBytes(str);
            var hash = GetHash(bytes);
            return GetHashString(hash);
        }

        public static byte[] GetHash(byte[] byteArray)
        {
            using (var hashAlgorithm = GetHashAlgorithm())
            {
                return hashAlgorithm.ComputeHash(byteArray);
            }
        }

        /// <summary>
        /// ComputeHash reads from the stream's current position to its end, leaving the stream
        /// open.
        /// </summary>
        public static byte[] GetHash(Stream stream)
        {
            using (var hashAlgorithm = GetHashAlgorithm())
            {
                return hashAlgorithm.ComputeHash(stream);
            }
        }

        public static string GetHashString(byte[] hash)
        {
            return CommonTools.ToHex(hash);
        }

        public static byte[] GetHashFromHashString(string hashString)
        {
            return CommonUtils.HexToBytes(hashString);
        }

        /// <summary>
        /// Two nulls count as equal through the first reference test; a single null is unequal.
        /// </summary>
        public static bool HashesAreEqual(byte[] hash1, byte[] hash2)
        {
            if (hash1 == hash2)
                return true;
            
            if ((hash1 == null) || (hash2 == null))
                return false;
            
            if (hash1.Length != hash2.Length)
                return false;

            for (int i = 0; i < hash1.Length; i++)
            {
                if (hash1[i] != hash2[i])
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Hashes only count bytes starting at offset; the range must lie within byteArray or
        /// ComputeHash throws.
        /// </summary>
        public static byte[] GetHash(byte[] byteArray, int offset, int count)
        {
            using (var hashAlgorithm = GetHashAlgorithm())
            {
                return hashAlgorithm.ComputeHash(byteArray, offset, count);
            }
        }
    }
}
