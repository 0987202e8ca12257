/*
 * Group data access: on top of the base DAO operations, it looks up a group by identity tag and
 * reports a system identifier string.
 */
using Evtenia.Management.Dali;


namespace Evtenia.Management.SubEstates.Dali
{
    public interface IGroupDao : IDao<IGroupDto>
    {
        IGroupDto FetchByIdentityTag(string groupIdentityTag);

        string GetSystemIdentifier();
    }

    public interface IGroupDto : IDto
    {
        string Name { get; set; }
        string ExternalTag { get; set; }
        int ParentID { get; set;  }
    }
}
