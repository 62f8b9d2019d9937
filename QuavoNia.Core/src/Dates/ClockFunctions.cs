/*
 * Gives the current time and today's date on three clocks: machine local, UTC and South African.
 * It also converts Unix seconds and other instants into them. The ZA variants go through
 * AdjustForTimeZone with a fixed system time zone id, and the TodayAt and TimeHasPassed helpers
 * build on the Now and Today readers of the same clock.
 */
using System;

namespace QuavoNia.Core.Dates
{
    public static class ClockFunctions
    {
        public static DateTime AdjustForTimeZone(this DateTime date, string timeZoneId)
        {
            // FindSystemTimeZoneById throws TimeZoneNotFoundException when the id is unknown to
            // the host, so the ZA helpers depend on that id being available.
            return date.AdjustForTimeZone(TimeZoneInfo.FindSystemTimeZoneById(timeZoneId));
        }

        public static DateTime AdjustForTimeZone(this DateTime date, TimeZoneInfo timeZoneInfo)
        {
            // ConvertTime reads a value whose Kind is Unspecified as local time, so pass Utc or
            // Local values to get a defined conversion.
            return TimeZoneInfo.ConvertTime(date, timeZoneInfo);
        }

        public static DateTime AdjustForZaTimeZone(this DateTime date)
        {
            return date.AdjustForTimeZone("South Africa Standard Time");
        }

        public static DateTime FromUnixTimeLocal(long unixTime)
        {
            // Built in UTC first, so the local time shown is that of the real Unix instant.
            var epochTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            return epochTime.AddSeconds(unixTime).ToLocalTime();
        }

        public static DateTime FromUnixTimeUtc(long unixTime)
        {
            var epochTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // Example: 86400 seconds gives midnight UTC on the second day of 1970.
            return epochTime.AddSeconds(unixTime);
        }

        public static DateTime FromUnixTimeZa(long unixTime)
        {
            var epochTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            return epochTime.AddSeconds(unixTime).AdjustForZaTimeZone();
        }

        public static DateTime NowLocal()
        {
            return DateTime.Now;
        }

        public static DateTime NowUtc()
        {
            return DateTime.UtcNow;
        }

        public static TimeSpan TimeOfDayUtc()
        {
            return DateTime.UtcNow.TimeOfDay;
        }

        public static DateTime NowZa()
        {
            return DateTime.UtcNow.AdjustForZaTimeZone();
        }

        public static bool TimeHasPassedLocal(DateTime dateTime)
        {
            return NowLocal() > dateTime;
        }

        public static bool TimeHasPassedUtc(DateTime dateTime)
        {
            // The comparison ignores Kind, so the argument must already be on the same clock, and
            // an equal value does not count as passed.
            return NowUtc() > dateTime;
        }

        public static bool TimeHasPassedZa(DateTime dateTime)
        {
            return NowZa() > dateTime;
        }

        public static DateTime TodayAtLocal(int hours, int minutes = 00, int seconds = 00)
        {
            var todayDate = TodayLocal();
            return new DateTime(todayDate.Year, todayDate.Month, todayDate.Day, hours, minutes, seconds);
        }

        public static DateTime TodayAtUtc(int hours, int minutes = 00, int seconds = 00)
        {
            var todayDate = TodayUtc();
            return new DateTime(todayDate.Year, todayDate.Month, todayDate.Day, hours, minutes, seconds);
        }

        public static DateTime TodayAtZa(int hours, int minutes = 00, int seconds = 00)
        {
            var todayDate = TodayZa();
            // The result has Kind Unspecified, and hours outside 0–23 make the constructor throw
            // ArgumentOutOfRangeException.
            return new DateTime(todayDate.Year, todayDate.Month, todayDate.Day, hours, minutes, seconds);
        }

        public static DateTime TodayLocal()
        {
            return NowLocal().Date;
        }

        public static DateTime TodayUtc()
        {
            return NowUtc().Date;
        }

        public static DateTime TodayZa()
        {
            // Takes the date on the South African clock, which can be a day ahead of TodayUtc. At
            // 23:30 UTC, South Africa at UTC+2 is already past midnight.
            return DateTime.UtcNow.AdjustForZaTimeZone().Date;
        }
    }
}
