/*
 * Holds a read-only pair of event type and default threshold; both values are fixed at
 * construction and there are no setters, unlike DashboardEventConfiguration, which writes through
 * to a DTO.
 */
using Evtenia.Management.Common;

namespace Evtenia.Management.Services.Dashboard
{
    internal class DashboardEventDefaultConfiguration : IDashboardEventDefaultConfiguration
    {
        private EventType m_eventType;
        private int m_thresholdValue;

        internal DashboardEventDefaultConfiguration(EventType eventType, int thresholdValue)
        {
            m_eventType = eventType;
            m_thresholdValue = thresholdValue;
        }

        public EventType EventType
        {
            get { return m_eventType; }
        }
        
        public int ThresholdValue
        {
            get { return m_thresholdValue; }
        }
    }
}
