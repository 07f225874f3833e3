using System;
using System.Globalization;

namespace Tides.Core
{
    /// <summary>
    /// Unix timestamps are whole seconds, UTC.
    /// </summary>
    public static class TimeUtils
    {
        public static DateTime returnDateTime(long timestamp)
        {
            return DateTimeOffset.FromUnixTimeSeconds(timestamp).UtcDateTime;
        }

        /// <summary>
        /// The date and time fields are taken as UTC whatever the Kind, so no local offset is
        /// applied.
        /// </summary>
        public static long ConvertDateTimeToTimestamp(DateTime dateTime)
        {
            return new DateTimeOffset(DateTime.SpecifyKind(dateTime, DateTimeKind.Utc)).ToUnixTimeSeconds();
        }

        /// <summary>
        /// "15:05", or "03:05pm" when amPm is true.
        /// </summary>
        public static string TimeStringFromTimestamp(long timestamp, bool amPm)
        {
            DateTime time = returnDateTime(timestamp);
            return amPm ? time.ToString("hh:mmtt", CultureInfo.InvariantCulture).ToLowerInvariant() : time.ToString("HH:mm", CultureInfo.InvariantCulture);
        }
    }
}
