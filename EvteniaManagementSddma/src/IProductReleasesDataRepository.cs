/*
 * COM-visible repository of release catalogues. It offers add, delete and discard, lookup by id or
 * name, and GetCurrent and GetPrevious for the current and prior catalogue.
 */
using System;
using System.Runtime.InteropServices;

using Evtenia.Management.DomainInfrastructure;

namespace Evtenia.Management.Sddma
{
    [ComVisible(true), Guid("58CD5ED9-9844-4f9b-8E5A-E4BF2C50BB94")]
    public interface IProductReleasesDataRepository : IRepository<IProductReleasesData>
    {
        void Add(IProductReleasesData objArg);

        void Delete(IProductReleasesData objArg);

        void Discard(IProductReleasesData objArg);

        IProductReleasesData GetById(int idArg);

        IProductReleasesData GetByName(string nameArg);

        /// <summary>
        /// Methods rather than properties, with CA1024 suppressed for both this one and
        /// GetPrevious.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
        IProductReleasesData GetCurrent();

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
        IProductReleasesData GetPrevious();
    }
}
