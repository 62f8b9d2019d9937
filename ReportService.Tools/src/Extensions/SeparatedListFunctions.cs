/*
 * Splits strings into lists, on commas and semicolons or on pipes. Blank input yields an empty
 * list and empty segments are dropped. Entries keep surrounding whitespace, so "a, b" gives "a"
 * and " b".
 */
using System.Collections.Generic;
using System.Linq;
using QuavoNia.Core.Strings;

namespace ReportService.Tools.Extensions
{
    public static class SeparatedListFunctions
    {
        public static List<string> ExplodeCommaSeparatedList(this string list) =>
            list.ExplodeList(new[] { ',', ';' });

        public static List<string> ExplodePipeSeparatedList(this string list) =>
            list.ExplodeList(new[] { '|' });

        private static List<string> ExplodeList(this string list, char[] separator) =>
            list.IsNullOrWhiteSpace() ? new List<string>() :
                list.Split(separator, System.StringSplitOptions.RemoveEmptyEntries).ToList();
    }
}
