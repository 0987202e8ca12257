/*
 * Describes how a location record maps onto the database. The constructor passes "SDDMLocation" to
 * the base metadata and registers one command name for each of the four CRUD operations. It then
 * adds one member-to-column entry per field, pairing a member name with a column name, a CLR type,
 * an SqlDbType and, for text, a size.
 */
using System;
using System.Data;
using Evtenia.Management.Data;
using Evtenia.Management.Data.Sddma;

namespace Evtenia.Management.Data.Sddma
{
    public sealed class SddmLocationDataDefinition : CrudCommandMetadata
    {
        public SddmLocationDataDefinition()
            : 
            base("SDDMLocation")
        {
            AddCommandName(CrudOperation.Insert, "dbo.SDDMLocationInsert");
            AddCommandName(CrudOperation.Select, "dbo.SDDMLocationGetById");
            AddCommandName(CrudOperation.Update, "dbo.SDDMLocationUpdate");
            AddCommandName(CrudOperation.Delete, "dbo.SDDMLocationDeleteById");

            // System.Type.GetType resolves each CLR type from its name string at run time, giving
            // int for System.Int32 and string for System.String.
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("m_id",
                "ID",System.Type.GetType("System.Int32"),SqlDbType.Int));
            
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("m_address",
                "Address",System.Type.GetType("System.String"),SqlDbType.NVarChar,128));

            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("m_protocol",
                "ProtocolType",System.Type.GetType("System.Int32"),SqlDbType.Int));
            
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("m_name",
                "Name",System.Type.GetType("System.String"),SqlDbType.NVarChar,128));
            
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("m_description",
                "Description",System.Type.GetType("System.String"),SqlDbType.NVarChar,128));

            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("m_type",
                "LocationType",System.Type.GetType("System.Int32"),SqlDbType.Int));

            // The size 1073741823 is 2^30 - 1 characters, far above the 128 used by the other text
            // entries, so this column accepts much longer values.
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("m_publisherIdentityTag",
                "PublisherIdentityTag",System.Type.GetType("System.String"), SqlDbType.NVarChar, 1073741823));


        }
    }
}
