using System.Data;
using Evtenia.Management.SubEstates.Dali;

namespace Evtenia.Management.Data.SubEstates
{
    /// <summary>
    /// Class used to store Crud command and member map information for the
    /// <c>UserDto</c> class, with the relation to the sub-estates of a user.
    /// </summary>
    internal sealed class UserDataDefinition : CrudCommandMetadata
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public UserDataDefinition() : base("SubEstateUser")
        {
            AddCommandName(CrudOperation.Insert, "dbo.SubEstateUserAdd");
            AddCommandName(CrudOperation.Select, "dbo.SubEstateUserGet");
            AddCommandName(CrudOperation.Update, "dbo.SubEstateUserUpdate");
            AddCommandName(CrudOperation.Delete, "dbo.SubEstateUserDelete");

            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("m_id", "ID", System.Type.GetType("System.Int32"), SqlDbType.Int));
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("m_name", "Name", System.Type.GetType("System.String"), SqlDbType.NVarChar, 256));

            // Read only: membership is written through the sub-estate's user list.
            RelationFetchCommands.Add(typeof(ISubEstateDto), new RelationCommandMetadata("dbo.SubEstateUserSubEstatesGet", "@SubEstateUserID"));
        }
    }
}
