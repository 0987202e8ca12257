/*
 * Registers the persistence metadata for a package record. The base receives "SddmPackage", and
 * the constructor names a command for Insert, Delete, Select and Update. It then adds eight
 * member-to-column entries, each giving a member name, a column, a CLR type and an SqlDbType, with
 * a size on every NVarChar column.
 */
using System;
using System.Data;
using Evtenia.Management.Data;
using Evtenia.Management.Data.Sddma;

namespace Evtenia.Management.Data.Sddma
{
    /// <summary>
    /// This object contains all the mappings that are
    /// required to persist an object of SDDMPackage to RMD
    /// </summary>
    public sealed class SddmPackageDataDefinition : CrudCommandMetadata
    {
        /// <summary>
        /// Constructor - set up all the entries
        /// </summary>
        public SddmPackageDataDefinition()
            :
            base("SddmPackage")
        {
            AddCommandName(CrudOperation.Insert, "dbo.SDDMPackageAdd");
            AddCommandName(CrudOperation.Delete, "dbo.SDDMPackageDelete");
            AddCommandName(CrudOperation.Select, "dbo.SDDMPackageGet");
            AddCommandName(CrudOperation.Update, "dbo.SDDMPackageUpdate");

            //add members -
            
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("m_computerId",
                "ComputerID", System.Type.GetType("System.Int32"), SqlDbType.Int));

            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("m_engineVersion",
                "EngineVersion", System.Type.GetType("System.String"), SqlDbType.NVarChar, 128));

            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("m_id",
                "ID", System.Type.GetType("System.Int32"), SqlDbType.Int));

            // Text sizes differ per column: 32 characters for IDEChecksum, 38 for ProductID and
            // 128 for each version string, so a member value must fit its column's size.
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("m_ideChecksum",
                "IDEChecksum", System.Type.GetType("System.String"), SqlDbType.NVarChar, 32));

            // NotificationTime is the only date column here and takes no size, since
            // SqlDbType.DateTime is fixed width.
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("m_notificationTime",
                "NotificationTime", System.Type.GetType("System.DateTime"), SqlDbType.DateTime));

            // ProductID is held as text of at most 38 characters rather than as a number.
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("m_productId",
                "ProductID", System.Type.GetType("System.String"), SqlDbType.NVarChar, 38));

            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("m_savVersion",
                "SAVVersion", System.Type.GetType("System.String"), SqlDbType.NVarChar, 128));

            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("m_virusDataVersion",
                "VirusDataVersion", System.Type.GetType("System.String"), SqlDbType.NVarChar, 128));
            
        }
    }
}
