/*
 * Finds the Monday that starts a date's week and compares two weeks by their Mondays.
 */
using System;

/// <summary>
/// 周工具（周一为一周的第一天）
/// </summary>
public static class WeekTimeTool
{
    /// <summary>
    /// 两个日期是否在同一周
    /// </summary>
    public static bool DetectionSameWeek(DateTime _date1, DateTime _date2)
    {
        return GetMondayDate(_date1) == GetMondayDate(_date2);
    }

    /// <summary>
    /// 本周周一的日期
    /// </summary>
    public static DateTime GetMondayDate()
    {
        return GetMondayDate(DateTime.Now);
    }

    private static DateTime GetMondayDate(DateTime _date)
    {
        // Maps Sunday (0) to 6 and Monday (1) to 0, so a Wednesday steps back 2 days; the time of
        // day is dropped.
        int days = ((int)_date.DayOfWeek + 6) % 7;
        return _date.Date.AddDays(-days);
    }
}
