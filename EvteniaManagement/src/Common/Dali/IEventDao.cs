/*
 * Declares event data access: filtered queries return lists of event ids, optionally capped at a
 * maximum count, or two-dimensional string grids of event details.
 */
using System.Collections.Generic;
using Evtenia.Management.Dali;


namespace Evtenia.Management.Common.Dali
{
    public interface IEventDao : IDao<IEventDto>
    {
        List<int> FetchFilteredEventIDList(EventType eventType, IEventFilter filter);

        List<int> FetchFilteredEventIDList(EventType eventType, IEventFilter filter, int maxNumberOfEvents);

        string[,] GetEventListDetails(EventType eventType, List<int> eventIDs);

        string[,] FetchFilteredEventData(EventType eventType, IEventFilter filter);
    }
}
