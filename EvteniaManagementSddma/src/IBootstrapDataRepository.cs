/*
 * Extends the generic repository for bootstrap data with adding, deleting, discarding, lookup by
 * integer id and fetching the latest data, exposed to COM under a fixed Guid.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using Evtenia.Management.DomainInfrastructure;

namespace Evtenia.Management.Sddma
{
    [Guid("3ACC6D59-C7AB-4937-9FB0-CB85E7972412")]
    [ComVisible(true)]
    public interface IBootstrapDataRepository : IRepository<IBootstrapData>
    {
        void Add(IBootstrapData objArg);
        void Delete(IBootstrapData objArg);
        void Discard(IBootstrapData objArg);
        IBootstrapData GetById(int idArg);
        
        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
        IBootstrapData GetLatest();
    }
}
