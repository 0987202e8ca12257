/*
 * Maps event-type configuration records to four dashboard-configuration stored procedures, one per
 * CRUD operation, and maps four Int32 fields to Int columns; all of it is set in the constructor.
 */
using System;
using System.Data;

namespace Evtenia.Management.Data.Common
{
    public sealed class EventTypeConfigurationDataDefinition : CrudCommandMetadata
    {
        public EventTypeConfigurationDataDefinition()
            : base("EventTypeConfiguration")
        {
            AddCommandName(CrudOperation.Insert, "dbo.DashboardConfigurationEventsAdd");
            AddCommandName(CrudOperation.Delete, "dbo.DashboardConfigurationEventsDelete");
            AddCommandName(CrudOperation.Select, "dbo.DashboardConfigurationEventsGet");
            AddCommandName(CrudOperation.Update, "dbo.DashboardConfigurationEventsUpdate");
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("m_id",                  "ID",            typeof(Int32), SqlDbType.Int));
            // SubestateID uses the same string for member and column, without the m_ prefix the
            // other three members carry; it is kept as written.
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("SubestateID",                  "SubestateID",           typeof(Int32), SqlDbType.Int));
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("m_eventType",           "EventType",        typeof(Int32), SqlDbType.Int));
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("m_threshold",           "Threshold",        typeof(Int32), SqlDbType.Int));
        }
    }
}
