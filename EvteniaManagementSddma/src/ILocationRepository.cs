/*
 * COM-visible location repository with add, delete and discard, plus lookups by id, address,
 * publisher tag or ownership; the tag and ownership lookups return sequences.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

using Evtenia.Management.DomainInfrastructure;

namespace Evtenia.Management.Sddma
{
    [ComVisible(true), Guid("B21DF1AF-DF99-4217-B074-F6C38B0F83A1")]
    public interface ILocationRepository : IRepository<ILocation>
    {
        void Add(ILocation objArg);

        void Delete(ILocation objArg);

        void Discard(ILocation objArg);

        ILocation GetById(int idArg);

        IEnumerable GetByPublisherIdentityTag(string publisherIdentityTagArg);

        ILocation GetByAddress(string addressArg);

        /// <summary>
        /// Takes two flags: whether to select locations owned by a publisher and whether to include
        /// local ones.
        /// </summary>
        IEnumerable GetByOwnership(bool ownedByAPublisherArg, bool includeLocalArg);
    }
}
