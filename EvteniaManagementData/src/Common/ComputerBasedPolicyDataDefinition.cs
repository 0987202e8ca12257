/*
 * Describes how ComputerBasedPolicy rows are stored. The constructor passes the table name to the
 * base class and registers one stored procedure for each CRUD operation. It then adds seven
 * member-to-column entries, which CrudPersister reads back when FetchByID or PersistAll builds its
 * commands.
 */
using System;
using System.Data;

namespace Evtenia.Management.Data.Common
{
    /// <summary>
    /// Defines the structure of the database and the CRUD procs that operate on the ComputerBasedPolicy class
    /// </summary>
    public class ComputerBasedPolicyDataDefinition : CrudCommandMetadata
    {
        /// <summary>
        /// ComputerBasedPolicy constructor
        /// </summary>
        public ComputerBasedPolicyDataDefinition()
            : base("ComputerBasedPolicy")
        {
            AddCommandName(CrudOperation.Insert, "dbo.ComputerBasedPolicyAdd");
            AddCommandName(CrudOperation.Select, "dbo.ComputerBasedPolicyGet");
            AddCommandName(CrudOperation.Update, "dbo.ComputerBasedPolicyUpdate");
            AddCommandName(CrudOperation.Delete, "dbo.ComputerBasedPolicyDelete");

            // PersistAll treats the column named exactly ID as special. It is forced to an Output
            // parameter on insert, and it is the only data parameter of the select and delete
            // commands.
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("m_id", "ID", System.Type.GetType("System.Int32"), SqlDbType.Int));
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("m_computerId", "ComputerID", System.Type.GetType("System.Int32"), SqlDbType.Int));
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("m_type", "Type", System.Type.GetType("System.Int32"), SqlDbType.Int));
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("m_name", "Name", System.Type.GetType("System.String"), SqlDbType.NVarChar, 128));
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("m_correlationId", "CorrelationID", System.Type.GetType("System.String"), SqlDbType.NVarChar, 128));
            // The size 1024*1024*1024-1 evaluates to 1,073,741,823. PersistAll passes it as the
            // parameter size for the PolicyXML column.
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("m_contentXml", "PolicyXML", System.Type.GetType("System.String"), SqlDbType.NVarChar, 1024*1024*1024-1));
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("m_identityTag", "IdentityTag", System.Type.GetType("System.String"), SqlDbType.NVarChar, 128));
        }
    }
}
