/*
 * Turns line-based key=value text, read from a file or passed directly, into a dictionary with
 * trimmed, lowercased keys, and runs an action over each pair.
 */
using QuavoNia.Core.Strings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace QuavoNia.Core.FileSystem
{
    public static class KeyValueFileFunctions
    {
        public static Dictionary<string, string> LoadKeyValueFile(this string fileName)
            => FileFunctions.ReadTextFromFile(fileName).ParseKeyValueData();
        /// <summary>
        /// Lines are trimmed, and blank lines or lines starting with # are dropped; for duplicate
        /// keys the first value wins, so a=1 then A=2 gives a mapped to 1.
        /// </summary>
        public static Dictionary<string, string> ParseKeyValueData(this string keyValues)
            => Regex.Split(keyValues, "\r|\n", RegexOptions.Multiline).Select(a => a.Trim())
                .Where(a => a.IsNullOrWhiteSpace() == false && Regex.IsMatch(a, "^[^#]"))
                .Select(ParseKeyValuePair)
                .GroupBy(a => a.Key)
                .Select(a => new KeyValuePair<string, string>(a.Key, (a.FirstOrDefault().Value ?? "")))
                .ToDictionary(a => a.Key, b => (b.Value));
        public static KeyValuePair<string, string> ParseKeyValuePair(this string keyValuePair)
        {
            var strings = Regex.Split(keyValuePair, "=");
            var key = strings[0].EmptyIfNull();
            // Everything after the first '=' is joined back, so url=a=b yields key url and value
            // a=b; a line without '=' gets an empty value.
            var value = string.Join("=", strings.Skip(1).ToArray());
            return new KeyValuePair<string, string>(key.Trim().ToLower(), value);
        }
        public static void ForEachKeyValuePair(this Dictionary<string, string> data, Action<KeyValuePair<string, string>> action)
        {
            foreach (var dataItem in data)
                action(dataItem);
        }
        public static void ForEachKeyValuePair(this string fileName, Action<KeyValuePair<string, string>> action)
        => LoadKeyValueFile(fileName).ForEachKeyValuePair(action);
    }
}
