/*
 * Registers the ComputerHost table with the generic CRUD layer. It records four stored procedure
 * names keyed by operation and eight member-to-column entries. CrudPersister.PersistAll turns each
 * entry's column name, SQL type and size into parameters and column mappings for its data adapter.
 */
using System;
using System.Data;

namespace Evtenia.Management.Data.Common
{
    /// <summary>
    /// Defines the structure of the database and the CRUD procs that operate on the ComputerHost class
    /// </summary>
    public sealed class ComputerHostDataDefinition : CrudCommandMetadata
    {
        /// <summary>
        /// ComputerHost constructor
        /// </summary>
        public ComputerHostDataDefinition()
            : base("ComputerHost")
        {
            // Each call stores the name in the array slot indexed by the operation, so a second
            // call for the same operation overwrites the first. Passing NumberOfOperations is
            // rejected with an ArgumentException.
            AddCommandName(CrudOperation.Insert, "dbo.ComputerHostInsert");
            AddCommandName(CrudOperation.Select, "dbo.ComputerHostGet");
            AddCommandName(CrudOperation.Update, "dbo.ComputerHostUpdate");
            AddCommandName(CrudOperation.Delete, "dbo.ComputerHostDelete");

            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("m_id", "ID", System.Type.GetType("System.Int32"), SqlDbType.Int));
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("m_name", "Name", System.Type.GetType("System.String"), SqlDbType.NVarChar, 31));
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("m_domainName", "DomainName", System.Type.GetType("System.String"), SqlDbType.NVarChar, 128));
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("m_dnsName", "DNSName", System.Type.GetType("System.String"), SqlDbType.NVarChar, 256));
            // IPAddress is carried as a 64-bit integer, Int64 in .NET and BigInt in SQL, not as
            // text.
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("m_ipAddress", "IPAddress", System.Type.GetType("System.Int64"), SqlDbType.BigInt));
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("m_operatingSystem", "OperatingSystem", System.Type.GetType("System.Int32"), SqlDbType.Int));
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("m_description", "Description", System.Type.GetType("System.String"), SqlDbType.NVarChar, 512));
            // The member m_patchLevel feeds the column ServicePack. PersistAll builds parameter
            // names and source columns from the column name, so ServicePack is the name the
            // procedures receive.
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("m_patchLevel", "ServicePack", System.Type.GetType("System.String"), SqlDbType.NVarChar, 128));
        }
    }
}
