/*
 * Describes the same content-condition records as ContentConditionDataDefinition but with a
 * narrower map. It registers the identical four stored procedures under the name
 * ContentConditionDescription and maps only ID, Name, Comment and the read-only flag, leaving out
 * the Configuration column.
 */
using System.Data;


namespace Evtenia.Management.Data.DataControl
{
    /// <summary>
    /// Class used to store Crud command and member map information for the
    /// <c>ContentConditionDescriptionDto</c> class to SQL Server database documents.
    /// </summary>
    internal sealed class ContentConditionDescriptionDataDefinition : CrudCommandMetadata
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public ContentConditionDescriptionDataDefinition() : base ("ContentConditionDescription")
        {
            // These procedure names match ContentConditionDataDefinition exactly; changing one
            // definition without the other would send the same operation to different procedures.
            AddCommandName(CrudOperation.Insert, "dbo.ContentControlListAdd");
            AddCommandName(CrudOperation.Select, "dbo.ContentControlListGet");
            AddCommandName(CrudOperation.Update, "dbo.ContentControlListUpdate");
            AddCommandName(CrudOperation.Delete, "dbo.ContentControlListDelete");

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

            // As in the full definition, the field m_isReadOnly is paired with the
            // IsCustomCondition column.
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry(
                "m_isReadOnly",
                "IsCustomCondition",
                System.Type.GetType("System.Boolean"),
                SqlDbType.Bit));
        }
    }
}
