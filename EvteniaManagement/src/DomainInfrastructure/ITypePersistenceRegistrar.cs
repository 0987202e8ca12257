/*
 * Declares a registry of persisters that are looked up by domain object type, with each persister
 * reporting its own PersistableType.
 */
using System;

namespace Evtenia.Management.DomainInfrastructure
{
    public interface ITypePersistenceRegistrar
    {
        void RegisterPersister(IDomainObjectPersister persister);
        IDomainObjectPersister GetPersister(Type domainObjectType);
    }
}
