/*
 * Wraps a DateTime meant as today's date, taken from the local clock or supplied by the caller. It
 * converts implicitly to DateTime and prints as year-month-day.
 */
using System;

namespace QuavoNia.Core.Dates
{
    public class TodaysDate
    {
        public DateTime Value { get; }

        private TodaysDate(DateTime today)
        {
            Value = today;
        }

        public static TodaysDate Today()
        {
            return new TodaysDate(DateTime.Today);
        }

        public static TodaysDate Today(DateTime today)
        {
            // The supplied value is kept as is, time of day included, though ToString shows only
            // the date part.
            return new TodaysDate(today);
        }

        public static implicit operator DateTime(TodaysDate todaysDate)
        {
            return todaysDate.Value;
        }

        public static explicit operator TodaysDate(DateTime value)
        {
            return new TodaysDate(value);
        }

        public override string ToString()
        {
            return Value.ToString("yyyy-MM-dd");
        }
    }
}
