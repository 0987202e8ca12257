using System;
using System.Runtime.InteropServices;
using Evtenia.Management.DomainInfrastructure;

namespace Evtenia.Management.Common
{
    /// <summary>
    /// Interface for <see cref="SettingsRegistry"/> repositories.
    /// </summary>
    [ComVisible(true)]
    [Guid("45172342-030B-4a9a-9251-39E82690E445")]
    public interface ISettingsRegistryRepository : IRepository<ISettingsRegistry>
    {
        /// <summary>
        /// Discard changes to the object made in the current unit of work.
        /// 
        /// More specifically, restore the last known persistent state in the
        /// current unit of work, if any. I.e., if the object has been created
        /// in the current unit of work, throw an exception and leave the object
        /// unaffected, otherwise restore the last known persistent state.
        /// </summary>
        /// <param name="objArg">The object being discarded.</param>
        /// <exception cref="ArgumentNullException">Thrown if argument is null.</exception>
        /// <exception cref="UnitOfWorkException">Thrown if the current unit of work is null.</exception>
        /// <exception cref="ObjectNotManagedException">
        /// Thrown if <i>objArg</i> is not managed.
        /// </exception>
        /// <exception cref="ObjectCreatedInCurrentUnitOfWorkException">
        /// Thrown if the object was created in the current unit of work.
        /// </exception>
        void Discard(ISettingsRegistry objArg);

        /// <summary>
        /// Gets a <see cref="SettingsRegistry"/> using it's <i>Name</i>.<br/>
        /// <br/>
        /// If the <see cref="ISettingsRegistry"/> not found, then NULL
        /// is returned.
        /// </summary>
        /// <returns>
        /// Returns a <see cref="ISettingsRegistry"/> or NULL if not found.
        /// </returns>
        /// <exception cref="ArgumentNullException">Thrown if argument is null.</exception>
        /// <exception cref="UnitOfWorkException">Thrown if the current unit of work is null.</exception>
        ISettingsRegistry GetByName(string nameArg);
    }

    // END interface ISettingsRegistryRepository
}
