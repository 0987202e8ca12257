/*
 * Supplies the lighter member map used for rule descriptions. It shares the base name Rule and all
 * four stored procedures with RuleDataDefinition, but maps only ID, Name, Comment, RuleType and
 * ApplyToAll, leaving out GUID and Configuration, and it adds no relation fetch or update
 * commands. RuleDao registers it for IDBRuleDescription and uses its map to hydrate each row
 * returned by dbo.RuleDescriptionGetAll.
 */
using System.Data;


namespace Evtenia.Management.Data.DataControl
{
    /// <summary>
    /// Class used to store Crud command and member map information for the
    /// <c>RuleDescriptionDto</c> class to SQL Server database documents.
    /// </summary>
    internal sealed class RuleDescriptionDataDefinition : CrudCommandMetadata
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public RuleDescriptionDataDefinition() : base ("Rule")
        {
            // These procedures are identical to RuleDataDefinition's, so a description sent
            // through a CRUD call reaches the same procedures as a full rule.
            AddCommandName(CrudOperation.Insert, "dbo.RuleAdd");
            AddCommandName(CrudOperation.Select, "dbo.RuleGet");
            AddCommandName(CrudOperation.Update, "dbo.RuleUpdate");
            AddCommandName(CrudOperation.Delete, "dbo.RuleDelete");

            AddMemberToColumnMapEntry(new MemberToColumnMapEntry(
                "m_id",
                "ID",
                System.Type.GetType("System.Int32"),
                SqlDbType.Int));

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

            // ApplyToAll is a bit column read into a Boolean member, the same pairing that
            // RuleDataDefinition maps.
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry(
                "m_applyToAll",
                "ApplyToAll",
                System.Type.GetType("System.Boolean"),
                SqlDbType.Bit));
        }
    }
}
