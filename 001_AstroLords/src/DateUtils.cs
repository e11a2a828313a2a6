/*
 * Date and duration texts. A duration is shown as a date counted from year 1 (new DateTime()
 * plus the span), so its day number beyond the first is the count of whole days.
 */
using System;
using Assets.Scripts.AstroLords.Config;

public static class DateUtils
{
    /// <summary>
    /// from minus what, or zero when what is later, so the result can be added to new DateTime().
    /// </summary>
    public static TimeSpan Substract(DateTime from, DateTime what)
    {
        TimeSpan span = from - what;
        return span < TimeSpan.Zero ? TimeSpan.Zero : span;
    }

    /// <summary>
    /// "HH:mm:ss", preceded by the number of whole days for a duration of a day or more, as in
    /// "2d 03:00:15".
    /// </summary>
    public static string getTimeDate(DateTime date)
    {
        string time = date.ToString("HH:mm:ss");
        if (date.Year == 1 && date.Month == 1 && date.Day > 1)
        {
            return string.Format("{0}d {1}", date.Day - 1, time);
        }
        return time;
    }

    public static string getDateWithTime(DateTime date)
    {
        return date.ToString("dd.MM.yyyy HH:mm");
    }

    /// <summary>
    /// The server timestamp (Unix milliseconds) as shown to the player.
    /// </summary>
    public static string getDateWithTime(long timestamp)
    {
        return getDateWithTime(AppGlobalVariables.LocalDateByTimestamp(timestamp));
    }

    public static double totalSecondsFromMilliseconds(long milliseconds)
    {
        return milliseconds / 1000.0;
    }
}
