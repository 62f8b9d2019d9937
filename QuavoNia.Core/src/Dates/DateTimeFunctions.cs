/*
 * Calendar arithmetic on DateTime values: month and day boundaries, comparison and age-style
 * counts of whole years.
 */
using System;

namespace QuavoNia.Core.Dates
{
    public static class DateTimeFunctions
    {
        public static bool IsMinValue(this DateTime value)
        {
            return value == DateTime.MinValue;
        }

        public static DateTime MaxOfThisAnd(this DateTime date1, DateTime date2)
        {
            // Building from ticks drops Kind, so the larger value comes back as Unspecified.
            return new DateTime(Math.Max(date1.Ticks, date2.Ticks));
        }

        public static DateTime LastDayOfLastMonth(this DateTime referenceDate)
        {
            // Steps to the 1st of the month and back one day, so any day in March gives the last
            // day of February, leap years included.
            return referenceDate.FirstDayOfMonth().AddDays(-1);
        }

        public static DateTime FirstDayOfMonth(this DateTime referenceDate)
        {
            return new DateTime(referenceDate.Year, referenceDate.Month, 1);
        }

        public static DateTime LastDayOfMonth(this DateTime referenceDate)
        {
            return new DateTime(referenceDate.Year, referenceDate.Month, DateTime.DaysInMonth(referenceDate.Year, referenceDate.Month));
        }

        public static DateTime StartOfDay(this DateTime referenceDate)
        {
            return new DateTime(referenceDate.Year, referenceDate.Month, referenceDate.Day, 0, 0, 0);
        }

        public static DateTime EndOfDay(this DateTime referenceDate)
        {
            // Seconds are the finest part set, so a time such as 23:59:59.5 is later than this end
            // of day.
            return new DateTime(referenceDate.Year, referenceDate.Month, referenceDate.Day, 23, 59, 59);
        }

        public static int WholeYearsBetween(this DateTime pastDate, DateTime futureDate)
        {
            // Counts completed anniversaries. From 10 May to 9 May a year later gives 1 − 1 + 0 =
            // 0, and to 10 May gives 1 − 1 + 1 = 1.
            return futureDate.Year - pastDate.Year - 1 + (futureDate.Month <= pastDate.Month && (futureDate.Month != pastDate.Month || futureDate.Day < pastDate.Day) ? 0 : 1);
        }

        public static DateTime DayBefore(this DateTime referenceDate)
        {
            return referenceDate.AddDays(-1);
        }
    }
}
