/*
 * Exposes a stored event type configuration to the dashboard, reading and writing straight through
 * to the wrapped DTO.
 */
using Evtenia.Management.Common;
using Evtenia.Management.Common.Dali;

namespace Evtenia.Management.Services.Dashboard
{
    internal class DashboardEventConfiguration : IDashboardEventConfiguration
    {
        /// <summary>
        /// Keeps reference to dto for saving new values.
        /// </summary>
        private IEventTypeConfigurationDto m_dto;

        internal DashboardEventConfiguration(IEventTypeConfigurationDto dto)
        {
            m_dto = dto;
        }

        public EventType EventType
        {
            get 
            {
                return (EventType)m_dto.EventType;
            }
        }

        public int ThresholdValue
        {
            get
            {                
                return m_dto.Threshold;
            }
            set
            {
                // Setting a threshold writes it to the DTO and flags the DTO as modified, even
                // when the new value equals the old one.
                m_dto.Threshold = value;
                m_dto.ModifiedFlag = true;
            }
        }
    }
}
