/*
 * Signs and verifies strings with RSA and SHA-256 and encodes the results as base64, and protects
 * or unprotects strings with machine-scoped data protection.
 */
using System.Security.Cryptography;
using System.Text;

namespace ReportService.LicenseManager.LicenseManager
{
    internal static class LicenseSigningFunctions
    {
        private static readonly byte[] Entropy = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

        public static string SignPayloadUsingLocalPrivateKey(this ApplicationDescriptor applicationDescriptor,
            string payload)
        {
            RSACryptoServiceProvider rsa = applicationDescriptor.GetPrivateCertificateKeys();

            return rsa.SignPayloadUsingKey(payload);
        }

        public static string SignPayloadUsingKey(this RSACryptoServiceProvider rsa, string payload)
        {
            // Strings are turned into bytes with GetBytes, which gives the raw UTF-16 form, so the
            // verifier must use the same conversion for the signature to match.
            byte[] signedBytes = rsa.SignData(payload.GetBytes(), new SHA256CryptoServiceProvider());

            return signedBytes.ToBase64();
        }

        public static bool VerifySignatureUsingLocalPublicKey(this ApplicationDescriptor applicationDescriptor,
            string payload, string signatureBase64)
        {
            RSACryptoServiceProvider rsa = applicationDescriptor.GetPublicCertificateKeys();

            return VerifySignatureUsingKey(rsa, payload, signatureBase64);
        }

        public static bool VerifySignatureUsingKey(this RSACryptoServiceProvider rsa, string payload,
            string signatureBase64)
        {
            return rsa.VerifyData(payload.GetBytes(), new SHA256CryptoServiceProvider(), signatureBase64.FromBase64());
        }

        public static string EncryptLocal(this string data)
        {
            // LocalMachine scope lets any account on this machine unprotect the data, but not
            // another machine; the Entropy array must be the same on both sides.
            return ProtectedData.Protect(data.GetBytes(), Entropy, DataProtectionScope.LocalMachine).ToBase64();
        }

        /// <summary>
        /// Takes bytes that are already decoded from base64, unlike EncryptLocal, which returns
        /// base64.
        /// </summary>
        public static string DecryptLocal(this byte[] encryptedData)
        {
            return ProtectedData.Unprotect(encryptedData, Entropy, DataProtectionScope.LocalMachine).GetString();
        }
    }
}
