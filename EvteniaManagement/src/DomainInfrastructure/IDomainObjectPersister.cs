using System;
using Evtenia.Management.Auditing.Interfaces;


namespace Evtenia.Management.DomainInfrastructure
{
    /// <summary>
    /// Describes an object capable of persisting instances of a specific domain 
    /// object type to a data store.
    /// </summary>
    public interface IDomainObjectPersister
    {
        /// <summary>
        /// Gets the type of object that this persister can persist.
        /// </summary>
        Type PersistableType { get; }
        /// <summary>
        /// Inserts a new domain object to the data store using the information in the 
        /// domain object.
        /// </summary>
        /// <param name="domainObject">domain object to insert into the data store</param>
        void Insert( IDomainObject domainObject, AuditEventBatch auditEventBatch );
        /// <summary>
        /// Updates an existing domain object in the data store using the information in the 
        /// domain object.
        /// </summary>
        /// <param name="domainObject"></param>
        void Update( IDomainObject domainObject, AuditEventBatch auditEventBatch );
        /// <summary>
        /// Deletes an existing domain object from the data store using the information in the 
        /// domain object. 
        /// </summary>
        /// <param name="domainObject"></param>
        void Delete( IDomainObject domainObject, AuditEventBatch auditEventBatch );
    }
}
