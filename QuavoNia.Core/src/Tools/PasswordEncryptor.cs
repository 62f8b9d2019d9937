/*
 * Turns strings into Base64 text with Triple DES and back, using one lazily created provider whose
 * key and IV are fixed in code. EncryptString goes UTF-8, then encrypt, then Base64. DecryptString
 * reverses these steps and returns an empty string for blank or undecryptable input.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace QuavoNia.Core.Tools
{
    public static class PasswordEncryptor
    {
        public static string EncryptString(this string text)
        {
            return Convert.ToBase64String(Encrypt(UTF8Encoding.UTF8.GetBytes(text)));
        }
        public static string DecryptString(this string data)
        {
            if (string.IsNullOrWhiteSpace(data))
                return string.Empty;

            try
            {
                // Decrypt fills a buffer as long as the ciphertext, so padding leaves trailing
                // zero bytes for TrimEnd to strip. For example, 5 plaintext bytes make 8
                // ciphertext bytes, leaving 3 zeros to trim. Plaintext that really ends in NUL
                // characters loses them too. A null from Decrypt makes GetString throw, and the
                // catch turns that into an empty string as well.
                return UTF8Encoding.UTF8.GetString(Decrypt(Convert.FromBase64String(data))).TrimEnd((char)0);
            }
            catch
            {
                return string.Empty;
            }
        }

        static TripleDESCryptoServiceProvider _symm;
        private static TripleDESCryptoServiceProvider CryptoServiceProvider()
        {
            // Built on the first call and then reused by every later call.
            if (_symm != null)
                return _symm;

            var td = new TripleDESCryptoServiceProvider();

            td.Padding = PaddingMode.PKCS7;
            td.Key = new byte[24]
            {
                1,  2,  3,  4,  5,  6,  7,  8,
                9,  10, 11, 12, 13, 14, 15, 16,
                17, 18, 19, 20, 21, 22, 23, 24
            };
            td.IV = new byte[8]
            {
                1, 2, 3, 4,
                5, 6, 7, 8
            };
            _symm = td;
            return _symm;
        }

        private static byte[] Encrypt(byte[] data)
        {
            return Encrypt(data, data.Length);
        }

        private static byte[] Encrypt(byte[] data, int length)
        {
            try
            {
                var memoryStream = new MemoryStream();
                var cryptoStream = new CryptoStream(
                    memoryStream, CryptoServiceProvider().CreateEncryptor(CryptoServiceProvider().Key, CryptoServiceProvider().IV), CryptoStreamMode.Write);
                cryptoStream.Write(data, 0, length);
                // Writes the final padded block; without this step the output would lack its last
                // block.
                cryptoStream.FlushFinalBlock();
                var buf = memoryStream.ToArray();

                cryptoStream.Close();
                memoryStream.Close();

                return buf;
            }
            catch (CryptographicException e)
            {
                // On a cryptographic failure the message goes to the console and the method
                // returns null.
                Console.WriteLine("A cryptographic error occured: {0}", e.Message);
            }

            return null;
        }

        private static byte[] Decrypt(byte[] data)
        {
            return Decrypt(data, data.Length);
        }

        private static byte[] Decrypt(byte[] data, int length)
        {
            try
            {
                var memoryStream = new MemoryStream(data);
                // Disposing the crypto stream at the end also closes the memory stream beneath it.
                using var cryptoStream = new CryptoStream(memoryStream, CryptoServiceProvider().CreateDecryptor(CryptoServiceProvider().Key, CryptoServiceProvider().IV), CryptoStreamMode.Read);
                // Plaintext is never longer than its ciphertext, so this buffer always has room.
                var dataBuf = new byte[length];
                // A single Read may return only part of the plaintext, so it reads until the end.
                int read = 0, count;
                while ((count = cryptoStream.Read(dataBuf, read, dataBuf.Length - read)) > 0) read += count;
                return dataBuf;
            }
            catch (CryptographicException e)
            {
                Console.WriteLine("A cryptographic error occured: {0}", e.Message);
            }

            return null;
        }


    }
}
