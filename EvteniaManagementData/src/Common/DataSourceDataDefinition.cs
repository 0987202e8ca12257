using System;
using System.Data;
using System.Data.SqlClient;
namespace Evtenia.Management.Data.Common
{
    /// <summary>
    /// Defines the structure of the database and the CRUD procs that operate on the  DataSourceEntry class
    /// </summary>
    public class DataSourceDataDefinition : CrudCommandMetadata
    {
        /// <summary>
        /// DataSourceEntry constructor
        /// Every type that extends CrudCommandMetadata has a unique form like this. It sets up everything about how to store, retrieve, update entries of a specific type in the database.
		/// </summary>
		public DataSourceDataDefinition()
			: base("DataSourceEntry")
		{
			AddCommandName(CrudOperation.Insert, "dbo.DataSourceEntryAdd");
			AddCommandName(CrudOperation.Select, "dbo.DataSourceEntryGet");
			AddCommandName(CrudOperation.Update, "dbo.DataSourceEntryUpdate");
			AddCommandName(CrudOperation.Delete, "dbo.DataSourceEntryDelete");

			// Like the other definitions, "ID" is the key used by the delete and update procedures
			// and becomes an output on insert.
			AddMemberToColumnMapEntry(new MemberToColumnMapEntry("m_id", "ID", System.Type.GetType("System.Int32"), SqlDbType.Int));
			AddMemberToColumnMapEntry(new MemberToColumnMapEntry("m_dataSourceName", "DataSourceName", System.Type.GetType("System.String"), SqlDbType.NVarChar, 256));
			AddMemberToColumnMapEntry(new MemberToColumnMapEntry("m_version", "Version", System.Type.GetType("System.String"), SqlDbType.NVarChar, 256));
			// 1,073,741,823 characters is the nvarchar(max) limit, so the Data payload is not cut
			// short.
			AddMemberToColumnMapEntry(new MemberToColumnMapEntry("m_data", "Data", System.Type.GetType("System.String"), SqlDbType.NVarChar, 1024*1024*1024-1));
		}		
    }
}
