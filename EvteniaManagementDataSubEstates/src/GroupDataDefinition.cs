using System.Data;

namespace Evtenia.Management.Data.SubEstates
{
    /// <summary>
    /// Class used to store Crud command and member map information for the
    /// <c>GroupDto</c> class.
    /// </summary>
    internal sealed class GroupDataDefinition : CrudCommandMetadata
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public GroupDataDefinition() : base("Group")
        {
            // Groups are only updated through this layer (Evtenia.Management.Services.SubEstates's GroupPersister refuses inserts and
            // deletes), so only Get and Update exist as procedures.
            AddCommandName(CrudOperation.Insert, "dbo.GroupAdd");
            AddCommandName(CrudOperation.Select, "dbo.GroupGet");
            AddCommandName(CrudOperation.Update, "dbo.GroupUpdate");
            AddCommandName(CrudOperation.Delete, "dbo.GroupDelete");

            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("m_id", "ID", System.Type.GetType("System.Int32"), SqlDbType.Int));
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("m_name", "Name", System.Type.GetType("System.String"), SqlDbType.NVarChar, 256));
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("m_externalTag", "ExternalTag", System.Type.GetType("System.String"), SqlDbType.NVarChar, 256));
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("m_parentId", "ParentID", System.Type.GetType("System.Int32"), SqlDbType.Int));
        }
    }
}
