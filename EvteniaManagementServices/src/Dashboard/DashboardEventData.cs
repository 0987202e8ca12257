using System;
using Evtenia.Management.Common;

namespace Evtenia.Management.Services.Dashboard
{
    /// <summary>
    /// Object that transfers information about a specific status event occurance in a sub estate to the UI tier.
    /// </summary>
    internal class DashboardEventData : IDashboardEventData
    {
        /// <summary>
        /// A unique identifier for the status event to describe what it means.
        /// <example>UpdateFailed for event type for failed update occurance.</example>
        /// </summary>
        private EventType m_eventType;

        /// <summary>
        /// Number of computers in sub estate that match specific type of event.
        /// <example>5 computers have UpdateFailed event as last status event.</example>
        /// </summary>
        private int m_numberOfComputers;

        /// <summary>
        /// Creates new DashboardEventData instance with specified event type and number of endpoints with that event.
        /// </summary>
        /// <param name="eventType">Unique identifier of value of last stored event for matching computers.</param>
        /// <param name="numberOfComputers">Number of computers that match given event type.</param>
        internal DashboardEventData(EventType eventType, int numberOfComputers)
        {
            // The count is stored as given. Zero or negative values are not checked.
            m_eventType = eventType;
            m_numberOfComputers = numberOfComputers;
        }

        #region IDashboardEventData implementation
        /// <summary>
        /// Returns event type this object contains.
        /// </summary>
        public EventType EventType
        {
            get
            {
                return m_eventType;
            }
        }

        /// <summary>
        /// Returns number of endpoints with the corresponding event type in the sub estate this object was created for.
        /// </summary>
        public int NumberOfComputers
        {
            get
            {
                return m_numberOfComputers;
            }
        }
        #endregion
    }
}
