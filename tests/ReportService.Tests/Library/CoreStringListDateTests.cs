/*
 * Checks the string, exception-message, distribution-list, queue-parameter and date helpers with
 * small fixed inputs, pinning each helper's result on ordinary, empty and null input. The helpers
 * are called as extension methods and share no state, so every case stands on its own.
 */
using System;
using System.Linq;
using QuavoNia.Core.Dates;
using QuavoNia.Core.Logging;
using QuavoNia.Core.Strings;
using ReportService.Tools.Extensions;
using Xunit;

namespace ReportService.Tests.Library
{
    // String, list and date helpers (001 Strings, Lists, Dates; 012 separated-list helpers).
    public class CoreStringListDateTests
    {
        [Theory]
        [InlineData("42", 42)]
        [InlineData("report-slug", 0)]
        [InlineData(null, 0)]
        public void StringAsInt_ParsesOrGivesZero(string text, int expected) => Assert.Equal(expected, text.StringAsInt());

        [Fact]
        public void GetExceptionMessages_ListsInnerAndAggregatedMessages()
        {
            var nested = new Exception("outer", new InvalidOperationException("inner"));
            var aggregate = new AggregateException(nested, new AggregateException(new Exception("third")));

            // Messages come out outer before inner, with the nested aggregate flattened; splitting
            // on NewLine and dropping empties makes a trailing line break irrelevant.
            Assert.Equal(new[] { "outer", "inner", "third" }, aggregate.GetExceptionMessages().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries));
        }

        [Theory]
        [InlineData("a@x.com,b@y.com;c@z.com", new[] { "a@x.com", "b@y.com", "c@z.com" })]
        [InlineData(",,a@x.com", new[] { "a@x.com" })]
        [InlineData("  ", new string[0])]
        [InlineData(null, new string[0])]
        public void ExplodeDistributionList_SplitsOnCommasAndSemicolons_DropsEmptyEntries(string list, string[] expected) =>
            Assert.Equal(expected, list.ExplodeDistributionList());

        [Theory]
        [InlineData("month=3|year=2024", "month:3,year:2024")]
        [InlineData("filter=a=b||top=", "filter:a=b,top:")]
        [InlineData("", "")]
        public void GetPipeSeparatedKeyValuePairs_ParsesQueueParameters(string parameters, string expected) =>
            Assert.Equal(expected, string.Join(",", parameters.GetPipeSeparatedKeyValuePairs().Select(p => p.key + ":" + p.value)));

        [Theory]
        [InlineData("2024-03-15", "2024-02-29", "2024-03-31")]
        [InlineData("2023-01-01", "2022-12-31", "2023-01-31")]
        public void MonthBoundaries(string reference, string lastDayOfLastMonth, string lastDayOfMonth)
        {
            var date = DateTime.Parse(reference);
            Assert.Equal(DateTime.Parse(lastDayOfLastMonth), date.LastDayOfLastMonth());
            Assert.Equal(DateTime.Parse(lastDayOfMonth), date.LastDayOfMonth());
            // For a date parsed at midnight, EndOfDay is one second before the next midnight, that
            // is 23:59:59 of the same day.
            Assert.Equal(date.AddDays(1).AddSeconds(-1), date.EndOfDay());
        }

    }
}
