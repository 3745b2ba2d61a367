/*
 * Converts between DateTime and JavaScript milliseconds since 1970-01-01 using ticks, at 10,000
 * ticks per millisecond.
 */
using System;

namespace FileUploaderHtml.Helpers
{
    internal static class DateTimeHelper
    {
        static readonly long DatetimeMinTimeTicks = (new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).Ticks;

        // .net DateTime to Javascript Milliseconds
        internal static long ToJavaScriptMilliseconds(this DateTime dt)
        {

            // Kind is ignored and integer division truncates toward zero. Example: epoch plus
            // 15,000 ticks gives 1.
            return (dt.Ticks - DatetimeMinTimeTicks) / TimeSpan.TicksPerMillisecond;
        }
        internal static DateTime FromJavaScriptMilliseconds(long jsTicks)
        {
            // The result has Kind Unspecified. Example: 1000 gives 1970-01-01 00:00:01.
            return new DateTime((TimeSpan.TicksPerMillisecond * jsTicks) + DatetimeMinTimeTicks);
        }
    }
}
