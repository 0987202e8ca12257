using System.Collections.Generic;
using Evtenia.Management.Common.Dali;
 
using Evtenia.Management.Dali;
using Evtenia.Management.Common;


namespace Evtenia.Management.Common.Dali
{
    /// <summary>
    /// Reads the thresholds set for each event type.
    /// </summary>
    public interface IEventTypeConfigurationDao : IDao<IEventTypeConfigurationDto>
    {
        /// <summary>
        /// Returns one DTO per configured event type.
        /// </summary>
        List<IEventTypeConfigurationDto> FetchAll();


        /// <summary>
        /// Get data for the Dashboard.
        /// Note that the result set can contain various rows for a single event type. Each
        /// row relating to a single case. Users of the resulting List must be aware of this
        /// fact and should filter the result appropriately.
        /// </summary>
        List<IEventTypeDashboardData> DashboardDataGet();
    }
}
