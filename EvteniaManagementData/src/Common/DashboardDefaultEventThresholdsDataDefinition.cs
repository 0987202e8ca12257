using System;
using System.Data;
using System.Data.SqlClient;
namespace Evtenia.Management.Data.Common
{
    /// <summary>
    /// (DD) class defines the structure of the database and the CRUD procs that operate on the DashboardDefaultEventThreshold class
    /// </summary>
    public sealed class DashboardDefaultEventThresholdsDataDefinition : CrudCommandMetadata
    {
       /// <summary>
       /// DefaultEventThreshold constructor
       /// Every type that extends CrudCommandMetadata has a unique form like this. It sets up everything about how to store, retrieve, update entries of a specific type in the database.
       /// </summary>
        public DashboardDefaultEventThresholdsDataDefinition() : 
                base("DashboardDefaultEventThresholds")
        {                       
           // The order of registration does not matter, because each name is stored at its
           // operation's index.
           AddCommandName(CrudOperation.Insert, "dbo.DashboardDefaultEventThresholdAdd");
           AddCommandName(CrudOperation.Delete, "dbo.DashboardDefaultEventThresholdDelete");
           AddCommandName(CrudOperation.Select, "dbo.DashboardDefaultEventThresholdGet");
           AddCommandName(CrudOperation.Update, "dbo.DashboardDefaultEventThresholdUpdate");

			// Entries can be listed in any order. PersistAll looks for the "ID" column by name,
			// not by position.
			AddMemberToColumnMapEntry(new MemberToColumnMapEntry("m_eventType", "EventType", System.Type.GetType("System.Int32"), SqlDbType.Int));
			AddMemberToColumnMapEntry(new MemberToColumnMapEntry("m_id", "ID", System.Type.GetType("System.Int32"), SqlDbType.Int));
			AddMemberToColumnMapEntry(new MemberToColumnMapEntry("m_threshold", "Threshold", System.Type.GetType("System.Int32"), SqlDbType.Int));
		}
    }
}
