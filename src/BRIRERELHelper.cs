/*
 * Converts between local time and counts of seconds or milliseconds since the 1970 epoch in UTC.
 * It also formats the current local time in the en-US general pattern, whatever the device culture
 * is.
 */
using System;
using System.Globalization;

public static class BRIRERELHelper
{
    // return seconds of 1970
    public static ulong UTCTimeFrom1970InSeconds()
    {
        var st = new DateTime(1970, 1, 1);
        DateTime dtNow = DateTime.Now;
        TimeSpan toNow = TimeZone.CurrentTimeZone.GetUtcOffset(dtNow);
        // Local now minus the epoch minus the local UTC offset: 08:00 local at UTC+8 counts as
        // 00:00 UTC, and the fraction is truncated by the cast.
        return (ulong)(dtNow - st - toNow).TotalSeconds;
    }
    
    public static ulong UTCTimeFrom1970InMilliseconds()
    {
        var st = new DateTime(1970, 1, 1);
        DateTime dtNow = DateTime.Now;
        TimeSpan toNow = TimeZone.CurrentTimeZone.GetUtcOffset(dtNow);
        return (ulong)(dtNow - st - toNow).TotalMilliseconds;
    }

    public static DateTime DateTimeFromUTCTime(ulong utc)
    {
        // Treats utc as whole seconds after the UTC epoch and converts the result to local time.
        return TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(utc));
    }
    
    public static string GetDateTimeString()
    {
        CultureInfo cult = CultureInfo.GetCultureInfo("en-US");
        string localDateTime = DateTime.Now.ToString(cult.DateTimeFormat);
        return localDateTime;
    }
}
