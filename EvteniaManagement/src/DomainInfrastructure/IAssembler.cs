using System;
 

namespace Evtenia.Management.DomainInfrastructure
{
    /// <summary>
    /// Interface describing object that performs the role of 
    /// assembly or marshalling between the tiers. These objects
    /// provide the ability to import and export objects
    /// in their specific data transfer object format.
    /// </summary>
    /// <typeparam name="TDomainObject">The type of the domain object.</typeparam>
    /// <typeparam name="TDto">The type of the data transfer object.</typeparam>
    public interface IAssembler<TDomainObject, TDto>
        where TDomainObject : IDomainObject
        where TDto : Evtenia.Management.Dali.IDto
    {
        /// <summary>
        /// Creates the domain object.
        /// </summary>
        /// <param name="dataTransferObject">Data transfer object.</param>
        /// <returns>Domain Object derived from the DTO.</returns>
        TDomainObject CreateDomainObject(TDto dataTransferObject);

        /// <summary>
        /// Updates the domain object in-place.
        /// </summary>
        /// <param name="dataTransferObject">Data transfer object.</param>
        /// <param name="domainObject">Domain object.</param>
        void UpdateDomainObject(TDto dataTransferObject, TDomainObject domainObject);

        /// <summary>
        /// Updates the data transfer object in-place.
        /// </summary>
        /// <param name="domainObject">Domain Object.</param>
        /// <param name="dataTransferObject">Data Transfer Object.</param>
        void UpdateDataTransferObject(TDomainObject domainObject, TDto dataTransferObject);
    }
}
