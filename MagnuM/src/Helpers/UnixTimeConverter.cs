/*
 * Converts between int Unix timestamps in whole seconds and DateTime values in local time.
 */
using System;

namespace MagnuM.Helpers
{
    public static class UnixTimeConverter
    {
        public static DateTime ToDateTime(this int unixTimeStamp)
        {
            return DateTimeOffset.FromUnixTimeSeconds(unixTimeStamp).DateTime.ToLocalTime();
        }

        public static int ToUnixTimeStamp(this DateTime dateTime)
        {
            // Sub-second parts are dropped, so a round trip loses milliseconds.
            return (int) new DateTimeOffset(dateTime.ToUniversalTime()).ToUnixTimeSeconds();
        }
    }
}
