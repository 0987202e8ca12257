// Stand-in for Quartz.NET 1.0 written for this project (no served version has the 1.0 API): a trigger that fires
// from its start time on, every interval, without end.
using System;

namespace Quartz
{
    /// <summary>When a scheduled job runs: first at <see cref="StartTimeUtc"/>, then every <see cref="RepeatInterval"/>.</summary>
    public class Trigger
    {
        public string Name { get; set; }

        public DateTime StartTimeUtc { get; set; } = DateTime.UtcNow;

        public TimeSpan RepeatInterval { get; set; }
    }

    /// <summary>Makes triggers.</summary>
    public static class TriggerUtils
    {
        /// <summary>A trigger that fires now and then every <paramref name="intervalInSeconds"/> seconds, without end.</summary>
        public static Trigger MakeSecondlyTrigger(int intervalInSeconds)
        {
            return new Trigger { RepeatInterval = TimeSpan.FromSeconds(intervalInSeconds) };
        }
    }
}
