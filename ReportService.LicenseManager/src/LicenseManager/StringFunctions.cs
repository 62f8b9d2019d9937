/*
 * Converts between strings and their raw in-memory UTF-16 bytes, at two bytes per char, and wraps
 * base64 conversion.
 */
using System;

namespace ReportService.LicenseManager.LicenseManager
{
    public static class StringFunctions
    {
        private static string ConvertToString(this char[] charBuffer, byte[] byteBuffer)
        {
            Buffer.BlockCopy(byteBuffer, 0, charBuffer, 0, byteBuffer.Length);
            return new string(charBuffer);
        }

        private static byte[] CopyToByteBuffer(this byte[] byteBuffer, string stringValue)
        {
            Buffer.BlockCopy(stringValue.ToCharArray(), 0, byteBuffer, 0, byteBuffer.Length);
            return byteBuffer;
        }

        public static byte[] FromBase64(this string data) => Convert.FromBase64String(data);

        /// <summary>
        /// Example: on a little-endian machine "AB" gives the four bytes 41 00 42 00 in hex.
        /// </summary>
        public static byte[] GetBytes(this string stringValue) => NewByteBuffer(stringValue).CopyToByteBuffer(stringValue);

        /// <summary>
        /// The byte count must be even: for five bytes the char buffer holds two chars, which is
        /// four bytes, and the BlockCopy of five bytes throws.
        /// </summary>
        public static string GetString(this byte[] bytes) => NewCharBuffer(bytes).ConvertToString(bytes);

        private static byte[] NewByteBuffer(this string stringValue) => new byte[stringValue.Length * 2];

        private static char[] NewCharBuffer(this byte[] bytes) => new char[bytes.Length / 2];

        public static string ToBase64(this byte[] data) => Convert.ToBase64String(data);

    }
}
