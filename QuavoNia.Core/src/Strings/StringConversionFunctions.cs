/*
 * Converts strings to bool, double, DateTime and int without throwing, using a fixed fallback on
 * failure: false, 0, DateTime.MinValue or 0.
 */
using System;
using System.Text.RegularExpressions;

namespace QuavoNia.Core.Strings
{
	public static class StringConversionFunctions
	{
		/// <summary>
		/// Whole-word match, so only "yes", "true", "1" and "on" count as true.
		/// </summary>
		public static bool StringAsBool(this string input) =>
			Regex.IsMatch(input.EmptyIfNull().ToLower(), "^((yes)|(true)|(1)|(on))$");

		/// <summary>
		/// Parsing follows the current culture, so "1,5" reads differently by locale.
		/// </summary>
		public static double StringAsDouble(this string input) =>
			double.TryParse(input, out var value) ? value : 0;

		public static DateTime StringAsDateTime(this string value) =>
			DateTime.TryParse(value, out var dateTimeResult) ? dateTimeResult : DateTime.MinValue;

		public static int StringAsInt(this string value)
		{
			var intResult = 0;
			return int.TryParse(value, out intResult) ? intResult : 0;
		}
	}
}
