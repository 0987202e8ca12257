/*
 * Maps three Int32 fields of event-type dashboard data to Int columns under the base name
 * "EventTypeDashboardData"; unlike the other definitions, it registers no stored procedure names,
 * only the column map.
 */
using System;
using System.Data;

namespace Evtenia.Management.Data.Common
{
    public sealed class EventTypeDashboardDataDataDefinition : CrudCommandMetadata
    {
        public EventTypeDashboardDataDataDefinition()
            : base("EventTypeDashboardData")
        {
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("m_eventType",           "EventType",        typeof(Int32), SqlDbType.Int));
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("m_numberOfEndpointsOver", "NumberOfEndpointsOver", typeof(Int32), SqlDbType.Int));
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("m_threshold",           "Threshold",        typeof(Int32), SqlDbType.Int));
        }
    }
}
