/*
 * Encrypts and decrypts strings with Windows DPAPI at machine scope, turning UTF-8 text into
 * Base64 ciphertext and back. When no key is passed, the machine name's UTF-8 bytes serve as the
 * extra entropy. So Unprotect must get the same key, or run where the machine name is unchanged,
 * to read what Protect wrote.
 */
using System;

using System.Text;
using System.Security.Cryptography;

namespace GarroTor
{
    public class ProtectClass
    {
        public static string Protect(string str, byte[] key)
        {
            // An empty string maps to empty without calling DPAPI, so Unprotect accepts that empty
            // output in turn.
            if (str == String.Empty)
                return String.Empty;

            if (key == null)
                key = GetKeyDefault();

            byte[] plainTextBytes = System.Text.Encoding.UTF8.GetBytes(str);

            byte[] encryptedData = ProtectedData.Protect(plainTextBytes, key, DataProtectionScope.LocalMachine);

            return Convert.ToBase64String(encryptedData);
        }

        public static string Protect(string str)
        {
            return Protect(str, null);
        }

        public static string Unprotect(string str, byte[] key)
        {
            if (str == String.Empty)
                return String.Empty;

            if (key == null)
                key = GetKeyDefault();

            // Input must be Base64 as produced by Protect; other text makes FromBase64String
            // throw.
            byte[] encryptedData = Convert.FromBase64String(str);

            byte[] decryptedData = ProtectedData.Unprotect(encryptedData, key, DataProtectionScope.LocalMachine);

            return System.Text.Encoding.UTF8.GetString(decryptedData);
        }

        public static string Unprotect(string str)
        {
            return Unprotect(str, null);
        }

        public static byte[] GetKeyDefault()
        {
            string machine_name = System.Environment.MachineName;

            return System.Text.Encoding.UTF8.GetBytes(machine_name);
        }
    }
}
