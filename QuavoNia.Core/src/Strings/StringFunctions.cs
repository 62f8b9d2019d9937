/*
 * Extension helpers for strings and bytes: handling null and blank values, trimming, joining,
 * chunking, Base64 and case conversion. The byte conversions come in pairs. GetBytes copies raw
 * UTF-16 chars, which GetStringUtf16 reads back, while GetStringUtf8 decodes UTF-8 bytes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace QuavoNia.Core.Strings
{
    public static class StringFunctions
    {
        /// <summary>
        /// Returns a substring of the specified maximum length.
        /// </summary>
        /// <param name="input">String input.</param>
        /// <param name="maxLength">Maximum length of the string</param>
        /// <returns>Trimmed string.</returns>
        public static string TrimToMaxLengthOf(this string input, int maxLength)
        {
            // A string no longer than maxLength comes back unchanged. For example, "abcdef" with 4
            // gives "abcd".
            if (string.IsNullOrEmpty(input) || input.Length < maxLength)
                return input;

            return input.Substring(0, maxLength);
        }


        /// <summary>
        /// Whitespace-only strings count as empty here too, so func runs for them as well.
        /// </summary>
        public static string PerformIfNullOrEmpty(this string stringValue, Func<string> func) => string.IsNullOrWhiteSpace(stringValue)
            ? func.Invoke()
            : stringValue;


        public static byte[] GetAsByteArray(dynamic value)
        {
            // Turns the text of the Value member into UTF-16 bytes through GetBytes.
            return GetBytes((string)value.Value.ToString());
        }

        public static byte[] GetBytes(this string str)
        {
            if (string.IsNullOrEmpty(str))
                return new byte[0];

            // Copies two bytes per char as they are laid out in memory, so "AB" yields 4 bytes. On
            // little-endian machines this matches Encoding.Unicode.
            var returnval = new byte[str.Length * sizeof(char)];
            Buffer.BlockCopy(str.ToCharArray(), 0, returnval, 0, returnval.Length);
            return returnval;
        }

        public static string GetStringUtf8(this byte[] bytes)
        {
            if (bytes == null || bytes.Length == 0)
                return string.Empty;
            return Encoding.UTF8.GetString(bytes);
        }

        /// <summary>
        /// The true flag makes any call a compile error.
        /// </summary>
        [Obsolete("Use GetStringUtf16 or GetStringUtf8.", true)]
        public static string GetString(this byte[] bytes) => "";

        public static string GetStringUtf16(this byte[] bytes)
        {
            if (bytes == null || bytes.Length == 0)
                return string.Empty;

            return Encoding.Unicode.GetString(bytes);
        }

        /// <summary>
        /// A null source returns null without calling fn. This StartsWith overload compares using
        /// the current culture.
        /// </summary>
        public static string StartsWithThen(this string sourceString, string startsWithString, Func<string, string> fn) => sourceString?.StartsWith(startsWithString) == true
                ? fn.Invoke(sourceString)
                : sourceString;

        /// <summary>
        /// A null sourceString starts an empty builder, so null.AppendFormat("{0}", 5) gives "5".
        /// </summary>
        public static string AppendFormat(this string sourceString, string format, params object[] args) =>
            new StringBuilder(sourceString).AppendFormat(format, args).ToString();

        /// <summary>
        /// When both are empty, right is returned as given. "a" and "b" with "," give "a,b".
        /// </summary>
        public static string JoinIfEitherNotEmpty(this string left, string right, string separator) =>
            string.IsNullOrEmpty(left)
                ? right
                : string.IsNullOrEmpty(right)
                    ? left
                    : string.Join(separator, left, right);

        public static string EmptyIfNull(this string textValue) => string.IsNullOrEmpty(textValue) ? string.Empty : textValue;
        /// <summary>
        /// Replaces empty strings as well as null.
        /// </summary>
        public static string DefaultIfNull(this string textValue, string defaultValue) => string.IsNullOrEmpty(textValue) ? defaultValue : textValue;

        /// <summary>
        /// Trims before lowering, and null or empty both give an empty string.
        /// </summary>
        public static string ToLowerNullOrEmpty(this string textValue) => string.IsNullOrEmpty(textValue) ? string.Empty : textValue.Trim().ToLower();

        public static string PrependNewLineIfNotEmpty(this string value) => PrependIfNotEmpty(value, Environment.NewLine);

        /// <summary>
        /// A whitespace-only value gives an empty string, not the value itself.
        /// </summary>
        public static string PrependIfNotEmpty(this string value, string prependValue) =>
            string.IsNullOrWhiteSpace(value) ? string.Empty : prependValue + value;

        public static bool IsNullOrWhiteSpace(this string value) => string.IsNullOrWhiteSpace(value);

        public static bool IsNotNullOrWhiteSpace(this string value) => !string.IsNullOrWhiteSpace(value);

        /// <summary>
        /// A quick way to pad a string the exact length you want.
        /// </summary>
        /// <param name="totalWidth">Width of the padding</param>
        /// <param name="paddingChar">the repeating char to fill the padding with</param>
        public static string Filler(this int totalWidth, char paddingChar = ' ') => "".PadRight(totalWidth, paddingChar);

        /// <summary>
        /// Runs lazily, so a null text throws only when enumerated. "abcdefg" with chunk size 3
        /// yields "abc", "def" and "g".
        /// </summary>
        public static IEnumerable<string> SplitChunk(this string text, int chunkSize)
        {
            for (var i = 0; i < text.Length; i += chunkSize)
                yield return text.Substring(i, Math.Min(chunkSize, text.Length - i));
        }

        public static byte[] FromBase64(this string data) => Convert.FromBase64String(data);
        /// <summary>
        /// Encodes the UTF-16 bytes from GetBytes, not UTF-8 bytes.
        /// </summary>
        public static string ToBase64(this string data) => Convert.ToBase64String(data.GetBytes());
        public static string ToBase64(this byte[] data) => Convert.ToBase64String(data);

        public static string ToSentenceCase(this string str)
        {
            // Each lowercase-then-uppercase pair gets a space and its capital lowered, so
            // "helloWorld" becomes "hello world". A leading capital is kept.
            return IsNullOrWhiteSpace(str)
                ? ""
                : Regex.Replace(str, "[a-z][A-Z]", m => m.Value[0] + " " + char.ToLower(m.Value[1]));
        }

        public static string ToSlug(this string str)
        {
            // "helloWorld" and "Hello World" both give "hello-world", and blank input gives an
            // empty string.
            return ToSentenceCase(str).Replace(" ", "-").ToLower();
        }
    }
}
