/*
 * Returns the current UTC time as whole milliseconds or whole seconds since the Unix epoch; the
 * cast to long drops the fractional part.
 */
using System;

namespace LibCommon.Utils
{
    public class TimeUtils
    {
        public static long GetCurrentUnixTimestampMillis()
        {
            DateTime utcTime = DateTime.UtcNow;
            DateTime unixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            return (long)(utcTime - unixEpoch).TotalMilliseconds;
        }

        public static long GetCurrentUnixTimestampSecond()
        {
            DateTime utcTime = DateTime.UtcNow;
            DateTime unixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            return (long)(utcTime - unixEpoch).TotalSeconds;
        }
    }
}
