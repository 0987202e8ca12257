using Evtenia.Management.Dali;

namespace Evtenia.Management.Common.Dali
{
    /// <summary>
    /// Holds the configured threshold of an event type.
    /// </summary>
    public interface IEventTypeConfigurationDto : IDto
    {
        /// <summary>
        /// Event type
        /// </summary>
        int EventType { get; set; }

        /// <summary>
        /// Threshold for the event type
        /// </summary>
        int Threshold { get; set; }

    }
}
