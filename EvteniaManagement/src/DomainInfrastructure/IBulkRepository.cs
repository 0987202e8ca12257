using System.Collections.ObjectModel;

namespace Evtenia.Management.DomainInfrastructure
{
    /// <summary>
    /// IBulkRepository is an interface that declares a contract for
    /// classes that will provide bulk functionality on repositories.
    /// </summary>
    public interface IBulkRepository<TDomainObject>
        where TDomainObject : IDomainObject
    {
        /// <summary>
        /// Returns all domain objects of the type managed by the repository.
        /// </summary>
        ReadOnlyCollection<TDomainObject> GetAll();
    }
}
