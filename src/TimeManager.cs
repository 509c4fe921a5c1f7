using System;
using MTUnity.Utils;

/// <summary>
/// Day checks on UTC timestamps in seconds.
/// </summary>
public class TimeManager
{
    /// <summary>
    /// True when the two times fall on different UTC days.
    /// </summary>
    public static bool IsCrossDay(long time1, long time2)
    {
        return TimeUtil.FromUTCTimestamp(time1).Date != TimeUtil.FromUTCTimestamp(time2).Date;
    }

    /// <summary>
    /// True when now falls on another local day than the given time. isMilliseconds says the time
    /// is in milliseconds rather than seconds.
    /// </summary>
    public static bool IsCrossDayLocal(long time, bool isMilliseconds)
    {
        long seconds = isMilliseconds ? time / 1000 : time;
        DateTime then = TimeUtil.FromUTCTimestamp(seconds).ToLocalTime();
        DateTime now = TimeUtil.UtcNow.ToLocalTime();
        return then.Date != now.Date;
    }
}
