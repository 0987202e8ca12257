/*
 * Keeps one DatabaseAccessConfiguration, passed through Utils.AssertNullParameter at construction,
 * and hands it to a new PersistSession on each Create call. Sessions therefore share the
 * configuration but not their connection context or ObjectSpace.
 */
using Evtenia.Management.Dali;

namespace Evtenia.Management.Data
{
    public class PersistSessionFactory
    {
        private DatabaseAccessConfiguration m_databaseAccessConfiguration;

        //*---------------------------------------------------------
        // Summary: Constructor
        //---------------------------------------------------------
        public PersistSessionFactory(DatabaseAccessConfiguration databaseAccessConfiguration)
        {
            Utils.AssertNullParameter(databaseAccessConfiguration, "PersistSession construction");
            m_databaseAccessConfiguration = databaseAccessConfiguration;
        }

        public IPersistSession Create()
        {
            return new PersistSession(m_databaseAccessConfiguration);
        }
    }
}
