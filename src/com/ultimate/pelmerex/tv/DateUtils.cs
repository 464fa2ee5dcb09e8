/*
 * Converts between DateTime ticks and unix seconds, and formats times as dd.MM.yyyy or HH:mm in
 * the invariant culture.
 */
using System;
using System.Globalization;

namespace com.ultimate.pelmerex.tv
{
    public static class DateUtils
    {
        public static long GetUnixTotalSeconds(long localTicks)
        {
            // The ticks are read as local time, so the local offset is removed before counting
            // unix seconds.
            return new DateTimeOffset(new DateTime(localTicks, DateTimeKind.Local)).ToUnixTimeSeconds();
        }

        public static string GetDayMonthYear(long ticks)
        {
            return new DateTime(ticks).ToString("dd.MM.yyyy", CultureInfo.InvariantCulture);
        }

        public static string GetHourMinute(long ticks)
        {
            return new DateTime(ticks).ToString("HH:mm", CultureInfo.InvariantCulture);
        }

        public static string GetLocalUnixHourMinute(long unixSeconds)
        {
            // The unix time is shifted to the device's local time before formatting.
            return GetHourMinute(DateTimeOffset.FromUnixTimeSeconds(unixSeconds).LocalDateTime.Ticks);
        }
    }
}
