/*
 * Parses pipe-separated "key=value" entries into tuples. The list is split on '|', each entry is
 * split on '=', and entries whose key comes out blank are dropped. The key is trimmed, but the
 * value is not.
 */
using System.Collections.Generic;
using System.Linq;
using QuavoNia.Core.Strings;

namespace ReportService.Tools.Extensions
{
    public static class KeyValuePairFunctions
    {
        public static List<(string key, string value)> GetPipeSeparatedKeyValuePairs(this string keyValuePairList) =>
            SeparatedListFunctions.ExplodePipeSeparatedList(keyValuePairList).GetKeyValuePairs();

        private static List<(string key, string value)> GetKeyValuePairs(this List<string> keyValuePairList) =>
            keyValuePairList.Select(s => s.GetKeyValuePair()).Where(a => !a.key.IsNullOrWhiteSpace()).ToList();

        public static (string key, string value) GetKeyValuePair(this string keyValuePair)
        {
            //< Get the key value pair...
            var parts = keyValuePair.Split(new[] { '=' }, System.StringSplitOptions.RemoveEmptyEntries);

            return (TakeFirstElementAsKey(parts), TakeAllRemainingElementsAsValue(parts));
        }


        /// <summary>
        /// The split dropped empty segments, so the remaining ones are rejoined with single '=':
        /// "a=b==c" gives "b=c", and "a==b" gives "b".
        /// </summary>
        private static string TakeAllRemainingElementsAsValue(IReadOnlyCollection<string> parts) =>
            parts.Count >= 2 ? string.Join("=", parts.Skip(1).ToArray()) : "";

        /// <summary>
        /// Because a leading '=' also leaves no empty segment, "=x" yields key "x" with an empty
        /// value.
        /// </summary>
        private static string TakeFirstElementAsKey(IReadOnlyList<string> parts) =>
            parts.Count >= 1 ? parts[0].Trim() : "";
    }
}
