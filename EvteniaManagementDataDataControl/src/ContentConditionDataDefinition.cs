/*
 * Builds the persistence metadata for content conditions. The constructor binds each CRUD
 * operation to one stored procedure and then adds a five-entry member-to-column map, pairing each
 * field name with a database column, a CLR type and a SQL type. Objects look columns up in such a
 * map by field name, as RuleCclDto does with FindColumnName.
 */
using System.Data;


namespace Evtenia.Management.Data.DataControl
{
    /// <summary>
    /// Class used to store Crud command and member map information for the
    /// <c>ContentConditionDto</c> class to SQL Server database documents.
    /// </summary>
    internal sealed class ContentConditionDataDefinition : CrudCommandMetadata
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public ContentConditionDataDefinition() : base ("ContentCondition")
        {
            // Each operation is bound to one stored procedure name, and
            // ContentConditionDescriptionDataDefinition registers these same four names.
            AddCommandName(CrudOperation.Insert, "dbo.ContentControlListAdd");
            AddCommandName(CrudOperation.Select, "dbo.ContentControlListGet");
            AddCommandName(CrudOperation.Update, "dbo.ContentControlListUpdate");
            AddCommandName(CrudOperation.Delete, "dbo.ContentControlListDelete");

            // The integer entry passes no size, while the string entries pass a character length
            // as the fifth argument.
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

            // 1073741823 is 2^30 − 1, the largest character count an nvarchar(max) value can hold,
            // so the configuration text gets no practical length cap.
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry(
                "m_configuration",
                "Configuration",
                System.Type.GetType("System.String"),
                SqlDbType.NVarChar, 1073741823));

            // The member and column names differ here, so a lookup for m_isReadOnly resolves to
            // the IsCustomCondition column.
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry(
                "m_isReadOnly",
                "IsCustomCondition",
                System.Type.GetType("System.Boolean"),
                SqlDbType.Bit));
        }
    }
}
