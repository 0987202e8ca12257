using System;
using System.Runtime.InteropServices;
using Evtenia.Management.DomainInfrastructure;

namespace Evtenia.Management.Common
{
    /// <summary>
    /// Interface for SettingsRegistry services.
    /// </summary>
    [ComVisible(true)]
    [Guid("B101AE1E-5A5C-450c-9C12-7EDB346DFC54")]
    public interface ISettingsRegistryService
    {
        /// <summary>
        /// Creates a new <see cref="IUnitOfWork"/>. This unit of work is
        /// only independent within the scope of the <see cref="ISettingsRegistryService"/>.
        /// </summary>
        /// <returns>A new <see cref="IUnitOfWork"/>.</returns>
        IUnitOfWork CreateUnitOfWork();

        /// <summary>
        /// Creates an <see cref="ISettingsRegistryRepository"/>.
        /// </summary>
        /// <param name="unitOfWorkArg">The unit of work.</param>
        /// <returns>The created <see cref="ISettingsRegistryRepository"/>.</returns>
        /// <exception cref="ArgumentNullException">Thrown if argument is null.</exception>
        /// <exception cref="ArgumentException">
        /// Thrown if <i>unitOfWorkArg</i> does not belong to this service.
        /// </exception>
        ISettingsRegistryRepository CreateSettingsRegistryRepository(IUnitOfWork unitOfWorkArg);
    }
}
