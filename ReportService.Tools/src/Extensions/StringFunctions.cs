/*
 * Uppercases a string's first character; null or blank input becomes an empty string, and a
 * one-character string is uppercased whole.
 */
using System;
using QuavoNia.Core.Strings;

namespace ReportService.Tools.Extensions
{
    public static class StringFunctions
    {
        public static string FirstLetterToUpper(this string value)
        {
            if (value.IsNullOrWhiteSpace()) return String.Empty;
            if (value.Length > 1)
                return Char.ToUpper(value[0]) + value.Substring(1);
            return value.ToUpper();
        }
    }
}
