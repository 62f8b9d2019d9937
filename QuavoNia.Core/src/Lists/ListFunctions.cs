/*
 * List and string helpers: an appending Add that returns the list, and a pair of conversions
 * between a separator-delimited string and a list of strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuavoNia.Core.Lists
{
    public static class ListFunctions
    {
        public static List<T> AppendItem<T>(this List<T> list, T item)
        {
            list.Add(item);
            return list;
        }

        public static List<string> MapSeparatedStringToList(this string separatedString, string separator)
        {
            if (separatedString == null) return new List<string>();
            // RemoveEmptyEntries drops only zero-length pieces, and trimming happens afterwards.
            // So " a, ,b" split on "," gives "a", "" and "b": the blank middle entry survives as
            // an empty string.
            return separatedString.Split(new[] {separator}, StringSplitOptions.RemoveEmptyEntries).ToList().TrimAllStringListItems();
        }

        private static List<string> TrimAllStringListItems(this List<string> list)
        {
            return list.Select(i => i.Trim()).ToList();
        }

        public static string MapListToSeparatedString(this List<string> list, string separator)
        {
            // Two or more items are joined ("a","b" with "," gives "a,b"). One item is returned as
            // is without the separator, and an empty list gives string.Empty.
            return list.Count switch
                   {
                       var x when x > 1 => string.Join(separator, list),
                       var x when x == 1 => list[0],
                       _ => string.Empty
                   };
        }
    }
}
