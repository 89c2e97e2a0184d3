using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Game time follows the server clock (UTC): ServerUnixTime is set from the status check and the
/// difference to this device's clock is kept. The game's data writes dates as "yyyy-MM-dd" or
/// "yyyy-MM-dd HH:mm:ss".
/// </summary>
public static class DateTimeLib
{
    public const string DateFormat = "yyyy-MM-dd";
    public const string DateTimeFormat = "yyyy-MM-dd HH:mm:ss";

    private static long serverOffsetSeconds;

    public static long ServerUnixTime
    {
        get { return DateTimeOffset.UtcNow.ToUnixTimeSeconds() + serverOffsetSeconds; }
        set { serverOffsetSeconds = value - DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }
    }

    public static DateTime BrivotraTime
    {
        get { return DateTime.SpecifyKind(DateTime.UtcNow.AddSeconds(serverOffsetSeconds), DateTimeKind.Utc); }
    }

    public static string BrivotraDateTimeString
    {
        get { return BrivotraTime.ToString(DateTimeFormat, CultureInfo.InvariantCulture); }
    }

    public static float realtimeSinceStartup
    {
        get { return Time.realtimeSinceStartup; }
    }

    public static bool TryParseDateString(string text, out DateTime time)
    {
        return DateTime.TryParseExact(text, new string[] { DateTimeFormat, DateFormat }, CultureInfo.InvariantCulture,
            DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out time);
    }

    /// <summary>
    /// "N days", "N hours" or "N minute" for a span up to maxDays long; empty when the span is
    /// over or longer than maxDays.
    /// </summary>
    public static string GetTimeSpanString(TimeSpan span, int maxDays)
    {
        if (span <= TimeSpan.Zero || span.TotalDays > maxDays)
        {
            return string.Empty;
        }
        if (span.TotalDays >= 1)
        {
            int days = (int)span.TotalDays;
            return days + " " + (days > 1 ? Locale.Strings.vip_days : Locale.Strings.vip_day);
        }
        if (span.TotalHours >= 1)
        {
            int hours = (int)span.TotalHours;
            return hours + " " + (hours > 1 ? Locale.Strings.vip_hours : Locale.Strings.vip_hour);
        }
        return Math.Max(1, (int)span.TotalMinutes) + " " + Locale.Strings.minute;
    }

    /// <summary>
    /// Date of the most recent given weekday on or before today (server time).
    /// </summary>
    public static string RecentDayOfWeekString(DayOfWeek day)
    {
        return RecentDayOfWeek(BrivotraTime, day);
    }

    /// <summary>
    /// Date of the most recent given weekday on or before the date; null when the date does not
    /// parse.
    /// </summary>
    public static string RecentDayOfWeekStringOf(string date, DayOfWeek day)
    {
        DateTime time;
        if (!TryParseDateString(date, out time))
        {
            return null;
        }
        return RecentDayOfWeek(time, day);
    }

    private static string RecentDayOfWeek(DateTime time, DayOfWeek day)
    {
        int daysBack = ((int)time.DayOfWeek - (int)day + 7) % 7;
        return time.Date.AddDays(-daysBack).ToString(DateFormat, CultureInfo.InvariantCulture);
    }
}
