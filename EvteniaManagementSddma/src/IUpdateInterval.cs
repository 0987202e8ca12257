using System.Runtime.InteropServices;

namespace Evtenia.Management.Sddma
{
    /// <summary>
    /// Finite repeatable periods of time in a day during which the targeted set of data is available.
    /// </summary>
    /// <remarks>
    /// <see cref="Start"/> hour is inclusive, <see cref="End"/> hour is exclusive, e.g. if Start = 10 and End = 12, data will be available between hours 10 and 12 but not from 12.
    /// </remarks>
    [Guid ( "054F3B14-7B68-4492-B97E-C897FE534E7E" )]
    [ComVisible ( true )]
    public interface IUpdateInterval : IValueObject
    {
        /// <summary>
        /// The start hour of the interval.
        /// </summary>
        int Start { get; }

        /// <summary>
        /// The end hour of the interval.
        /// </summary>
        int End { get; }

        /// <summary>
        /// The duration of the interval.
        /// </summary>
        int Duration { get; }

        /// <summary>
        /// The number of hours that the schedule remains valid for updating.
        /// </summary>
        int TriggerPeriod { get; }

        /// <summary>
        /// Whether the interval is enabled.
        /// </summary>
        bool IsEnabled { get; }
    }
}
