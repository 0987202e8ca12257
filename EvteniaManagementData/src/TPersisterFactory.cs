/*
 * Creates persisters: Create makes a new TPersister through its parameterless constructor and
 * binds it to the given connection context. The CRUD command metadata is a single
 * TCrudCommandMetadata instance per factory, made on first read.
 */
using System;

namespace Evtenia.Management.Data
{
    public class TPersisterFactory<TPersister, TCrudCommandMetadata> : IPersisterFactory
        where TPersister : IPersister, new()
        where TCrudCommandMetadata : ICrudCommandMetadata, new()
    {
        private ICrudCommandMetadata m_crudCommandMetadata;

        public IPersister Create(ISqlConnectionContext cc)
        {
            // A new persister on each call; nothing is cached, so each one is bound only to the
            // context passed in.
            IPersister persister = new TPersister();
            persister.SqlConnectionContext = cc;
            return persister;
        }

        // Lazy initialisation of the CRUD command metadata object avoids creation of
        // the object at the static level
        public ICrudCommandMetadata CrudCommandMetadata
        {
            get
            {
                if (m_crudCommandMetadata == null)
                {
                    m_crudCommandMetadata = new TCrudCommandMetadata();
                }
                return m_crudCommandMetadata;
            }
        }
    }
}
