/*
 * COM-visible domain store of sub-estates. It adds, deletes and discards them, and fetches one by
 * id or several at once: all of them, those of a user name, or those of a user name together with
 * a group identity tag. The multi-result queries return untyped IEnumerable, which COM clients can
 * enumerate.
 */
using System.Collections;
using System.Runtime.InteropServices;
using Evtenia.Management.DomainInfrastructure;


namespace Evtenia.Management.SubEstates.DomainInfrastructure
{
    [Guid("60917A5B-C72A-4c40-86BF-7E0EA079C261"), ComVisible(true)]
    public interface ISubEstateRepository : IRepository<ISubEstate>
    {
        void Add(ISubEstate objArg);

        void Delete(ISubEstate objArg);

        void Discard(ISubEstate objArg);

        ISubEstate GetById(int idArg);

        IEnumerable GetAllSubEstates();

        IEnumerable GetByUser(string userNameArg);

        IEnumerable GetByUserAndGroup(string userNameArg, string groupIdentityTagArg);
    }
}
