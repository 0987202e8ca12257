/*
 * Declares data access for default dashboard event thresholds, fetched one at a time by event type
 * or all together.
 */
using System.Collections.Generic;
using Evtenia.Management.Dali;

namespace Evtenia.Management.Dali
{
    public interface IDashboardDefaultEventThresholdsDao : IDao<IDashboardDefaultEventThresholdsDto>
    {
        IDashboardDefaultEventThresholdsDto FetchByEventType(EventType eventType );
        List<IDashboardDefaultEventThresholdsDto> FetchAll ();
    }
}
