/*
 * Wraps Windows DPAPI (ProtectedData) with LocalMachine scope and a fixed entropy, so protected
 * data can be unprotected only on the same machine and with the same entropy bytes; helpers add
 * string and Base64 conversions.
 */
using System;
using JetBrains.Annotations;
using System.Security.Cryptography;
using QuavoNia.Core.Strings;

namespace QuavoNia.Core.Encryption
{
    public static class EncryptionFunctions
    {
        // The entropy adds obfuscation to the protected data. Use your own value and keep it the same wherever data must be shared.
        static readonly byte[] Entropy = { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07 };

        [Pure]
        public static byte[] Encrypt(this string data) => data.GetBytes().Encrypt();

        [Pure]
        public static string EncryptToBase64(this byte[] data) => Convert.ToBase64String(data.Encrypt());

        [Pure]
        public static byte[] Encrypt(this byte[] data) => ProtectedData.Protect(data, Entropy, DataProtectionScope.LocalMachine);

        [Pure]
        public static string DecryptToString(this byte[] data) => data.Decrypt().GetStringUtf16();

        /// <summary>
        /// Convert.FromBase64String throws FormatException on text that isn't valid Base64, before
        /// Unprotect is reached.
        /// </summary>
        [Pure]
        public static byte[] DecryptFromBase64(this string base64EncryptedData) => Convert.FromBase64String(base64EncryptedData).Decrypt();

        [Pure]
        public static byte[] Decrypt(this byte[] encryptedData) => ProtectedData.Unprotect(encryptedData, Entropy, DataProtectionScope.LocalMachine);
    }
}
