/*
 * User data access that finds a user record by name; each record exposes a read-only view of the
 * sub-estates it belongs to.
 */
using System.Collections.ObjectModel;
using Evtenia.Management.Dali;


namespace Evtenia.Management.SubEstates.Dali
{
    public interface IUserDao : IDao<IUserDto>
    {
        IUserDto FetchByName(string name);
    }

    public interface IUserDto : IDto
    {
        string Name { get; set; }

        ReadOnlyCollection<ISubEstateDto> SubEstates { get; }
    }
}
