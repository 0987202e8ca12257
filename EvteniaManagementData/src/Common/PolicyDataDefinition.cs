/*
 * Maps policy records to four stored procedures, one per CRUD operation, and six fields to
 * columns, all in the constructor; unlike the other definitions here, the class is not sealed.
 */
using System;
using System.Data;

namespace Evtenia.Management.Data.Common
{
    public class PolicyDataDefinition : CrudCommandMetadata
    {

        //*---------------------------------------------------------
        // Summary: Default constructor
        //---------------------------------------------------------
        public PolicyDataDefinition() : base("Policy")
        {
            AddCommandName(CrudOperation.Insert, "dbo.PolicyAdd");
            // Select is served by dbo.PolicyDetailsGet rather than a procedure named like the
            // other three.
            AddCommandName(CrudOperation.Select, "dbo.PolicyDetailsGet");
            AddCommandName(CrudOperation.Update, "dbo.PolicyUpdate");
            AddCommandName(CrudOperation.Delete, "dbo.PolicyDelete");

            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("m_id", "ID", typeof(Int32), SqlDbType.Int));
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("m_type", "Type", typeof(Int32), SqlDbType.Int));
            // 0x80 is 128, the same width IdentityTag below gives in decimal.
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("m_name", "Name", typeof(String), SqlDbType.NVarChar, 0x80));
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("m_correlationId", "CorrelationID", typeof(String), SqlDbType.NVarChar, 0x80));
            // The XML content goes to column PolicyXML with length 1073741823 (2^30 − 1), the
            // nvarchar(max) character limit.
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("m_contentXml", "PolicyXML", typeof(String), SqlDbType.NVarChar, 1073741823));
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("m_identityTag", "IdentityTag", typeof(String), SqlDbType.NVarChar, 128));
        }
    }
}
