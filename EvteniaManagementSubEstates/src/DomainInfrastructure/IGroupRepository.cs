/*
 * COM-visible domain store of groups with a fixed interface GUID, offering add, delete and discard
 * plus lookups by numeric id or by identity tag.
 */
using System.Runtime.InteropServices;
using Evtenia.Management.DomainInfrastructure;


namespace Evtenia.Management.SubEstates.DomainInfrastructure
{
    [Guid("C8B7C8B9-EABB-4718-8931-A3AC998B7962"), ComVisible(true)]
    public interface IGroupRepository : IRepository<IGroup>
    {
        void Add(IGroup objArg);

        void Delete(IGroup objArg);

        void Discard(IGroup objArg);

        IGroup GetById(int idArg);

        IGroup GetByIdentityTag(string identityTagArg);
    }
}
