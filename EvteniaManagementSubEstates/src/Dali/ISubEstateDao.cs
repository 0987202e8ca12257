/*
 * Sub-estate data access and the record it carries. A record holds a name, an identity tag and its
 * linked user and group records, and can be fetched all at once or by the identity tag of a group.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Evtenia.Management.Dali;


namespace Evtenia.Management.SubEstates.Dali
{
    public interface ISubEstateDao : IDao<ISubEstateDto>
    {
        ReadOnlyCollection<ISubEstateDto> FetchAll();

        ReadOnlyCollection<ISubEstateDto> FetchByGroup(string groupIdentityTag);
    }

    public interface ISubEstateDto : IDto
    {
        string Name { get; set; }

        string IdentityTag { get; set; }

        IList<IUserDto> Users { get; }

        IList<IGroupDto> Groups { get; }
    }
}
