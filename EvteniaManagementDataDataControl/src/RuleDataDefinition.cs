using System.Data;
using Evtenia.Management.DataControl.Dali;

namespace Evtenia.Management.Data.DataControl
{
    /// <summary>
    /// Class used to store Crud command and member map information for the
    /// <c>RuleDto</c> class to SQL Server database documents.
    /// </summary>
    internal sealed class RuleDataDefinition : CrudCommandMetadata
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public RuleDataDefinition() : base ("Rule")
        {
            AddCommandName(CrudOperation.Insert, "dbo.RuleAdd");
            AddCommandName(CrudOperation.Select, "dbo.RuleGet");
            AddCommandName(CrudOperation.Update, "dbo.RuleUpdate");
            AddCommandName(CrudOperation.Delete, "dbo.RuleDelete");

            AddMemberToColumnMapEntry(new MemberToColumnMapEntry(
                "m_id",
                "ID",
                System.Type.GetType("System.Int32"),
                SqlDbType.Int));

            // 38 characters fits a GUID string written with braces and hyphens.
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry(
                "m_guid",
                "GUID",
                System.Type.GetType("System.String"),
                SqlDbType.NVarChar, 38));

            AddMemberToColumnMapEntry(new MemberToColumnMapEntry(
                "m_name",
                "Name",
                System.Type.GetType("System.String"),
                SqlDbType.NVarChar, 128));

            AddMemberToColumnMapEntry(new MemberToColumnMapEntry(
                "m_comment",
                "Comment",
                System.Type.GetType("System.String"),
                SqlDbType.NVarChar, 256));

            AddMemberToColumnMapEntry(new MemberToColumnMapEntry(
                "m_ruleType",
                "RuleType",
                System.Type.GetType("System.Int32"),
                SqlDbType.Int));

            // 1073741823 is 2^30-1, the nvarchar(max) character limit for the rule configuration.
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry(
                "m_configuration",
                "Configuration",
                System.Type.GetType("System.String"),
                SqlDbType.NVarChar, 1073741823));

            AddMemberToColumnMapEntry(new MemberToColumnMapEntry(
                "m_applyToAll",
                "ApplyToAll",
                System.Type.GetType("System.Boolean"),
                SqlDbType.Bit));
    
            // A rule reaches its links here and reaches each content condition list through
            // RuleCclDataDefinition.
            RelationFetchCommands.Add(
                typeof(IRuleCCLDto),
                new RelationCommandMetadata(
                    "dbo.RuleRuleCCLMappingsGet", "@RuleID"));

            // Saving a rule's links passes the rule ID with the list of link IDs. The content
            // condition mapping itself is saved per link.
            RelationUpdateCommands.Add(
                typeof(IRuleCCLDto),
                new RelationUpdateMetadata(
                    "dbo.RuleRuleCCLListMappingUpdate",
                    "@RuleID",
                    "@RuleContentControlListIDList"));

            // NOTE: The raw relation ID uses actual foreign keys to link up leaf records together,
            //       unlike the metadata information provided in this file.  For more information on
            //       raw relation ID's, please see comments and example code for the
            //       RelationUpdateMetadata class.
        }
    }
}
