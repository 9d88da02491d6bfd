/*
 * Converts between DateTime values and Unix-epoch millisecond timestamps. Both directions go
 * through UTC, so a local time comes back as the same instant.
 */
using System;

/// <summary>
/// 时间戳工具（1970-01-01 起的毫秒数）
/// </summary>
public static class TimeTool
{
    private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    /// <summary>
    /// 本地时间转毫秒时间戳
    /// </summary>
    public static long ConvertDateTimeToInt(DateTime _time)
    {
        // ToUniversalTime treats a time of Unspecified kind as local.
        return (long)(_time.ToUniversalTime() - Epoch).TotalMilliseconds;
    }

    /// <summary>
    /// 毫秒时间戳转本地时间
    /// </summary>
    public static DateTime ConvertStringToDateTime(string _timeStamp)
    {
        return Epoch.AddMilliseconds(long.Parse(_timeStamp)).ToLocalTime();
    }
}
