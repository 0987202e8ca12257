using System.Data;
using Evtenia.Management.SubEstates.Dali;

namespace Evtenia.Management.Data.SubEstates
{
    /// <summary>
    /// Class used to store Crud command and member map information for the
    /// <c>SubEstateDto</c> class, with the relations to its users and groups.
    /// </summary>
    internal sealed class SubEstateDataDefinition : CrudCommandMetadata
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public SubEstateDataDefinition() : base("SubEstate")
        {
            AddCommandName(CrudOperation.Insert, "dbo.SubEstateAdd");
            AddCommandName(CrudOperation.Select, "dbo.SubEstateGet");
            AddCommandName(CrudOperation.Update, "dbo.SubEstateUpdate");
            AddCommandName(CrudOperation.Delete, "dbo.SubEstateDelete");

            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("m_id", "ID", System.Type.GetType("System.Int32"), SqlDbType.Int));
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("m_name", "Name", System.Type.GetType("System.String"), SqlDbType.NVarChar, 256));
            // 38 characters fits a GUID string written with braces and hyphens.
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("m_identityTag", "IdentityTag", System.Type.GetType("System.String"), SqlDbType.NVarChar, 38));

            // A sub-estate's users and groups are each one list, saved as the sub-estate ID with
            // the list of their IDs.
            RelationFetchCommands.Add(typeof(IUserDto), new RelationCommandMetadata("dbo.SubEstateUserMappingsGet", "@SubEstateID"));
            RelationUpdateCommands.Add(typeof(IUserDto), new RelationUpdateMetadata("dbo.SubEstateUserListMappingUpdate", "@SubEstateID", "@SubEstateUserIDList"));
            RelationFetchCommands.Add(typeof(IGroupDto), new RelationCommandMetadata("dbo.SubEstateGroupMappingsGet", "@SubEstateID"));
            RelationUpdateCommands.Add(typeof(IGroupDto), new RelationUpdateMetadata("dbo.SubEstateGroupListMappingUpdate", "@SubEstateID", "@GroupIDList"));
        }
    }
}
