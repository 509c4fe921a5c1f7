// Working replacement of the company framework's TimeUtil, written from its callers.
using System;

namespace MTUnity.Utils
{
    public static class TimeUtil
    {
        /// <summary>
        /// The clock every timestamp reads. Null (the default) reads the system clock; only a
        /// test sets it.
        /// </summary>
        public static Func<DateTime> UtcNowProvider;

        /// <summary>Test hook: fixes the clock at the given UTC time; null restores the system clock.</summary>
        public static void SetNowForTest(DateTime? utcNow)
        {
            if (utcNow.HasValue)
            {
                DateTime fixedNow = ToUtc(utcNow.Value);
                UtcNowProvider = () => fixedNow;
            }
            else
            {
                UtcNowProvider = null;
            }
        }

        /// <summary>The current UTC time.</summary>
        public static DateTime UtcNow
        {
            get
            {
                Func<DateTime> provider = UtcNowProvider;
                return provider != null ? ToUtc(provider()) : DateTime.UtcNow;
            }
        }

        /// <summary>
        /// Whole seconds since 1970-01-01 UTC. Every caller treats the result as seconds, with or
        /// without the flag, so the flag does not change it.
        /// </summary>
        public static long GetUTCTimestamp(bool flag = false)
        {
            return (long)Math.Floor((UtcNow - DateTime.UnixEpoch).TotalSeconds);
        }

        /// <summary>The UTC time of a timestamp in seconds.</summary>
        public static DateTime FromUTCTimestamp(long seconds)
        {
            return DateTime.UnixEpoch.AddSeconds(seconds);
        }

        private static DateTime ToUtc(DateTime time)
        {
            if (time.Kind == DateTimeKind.Local)
            {
                return time.ToUniversalTime();
            }
            return DateTime.SpecifyKind(time, DateTimeKind.Utc);
        }
    }
}
