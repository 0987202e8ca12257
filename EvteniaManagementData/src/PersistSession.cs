/*
 * Gives callers one database session built from a DatabaseAccessConfiguration. A
 * SqlConnectionContext and a Wilson ORMapper ObjectSpace are each created lazily on first access
 * and then reused for the session's lifetime. GetObject hands out either of them, or the
 * connection string, by a fixed name, and both transaction scope methods go through the same
 * connection context. Dispose releases whichever of the two objects was actually created, while
 * the finalizer only marks the session disposed.
 */
using System;
using System.Reflection;
using log4net;
using Evtenia.Management.Dali;
using Wilson.ORMapper;


namespace Evtenia.Management.Data
{
    public class PersistSession : IPersistSession, IPersistSessionContext, IDisposable
    {
        private ObjectSpace      m_wilsonObjectSpace;

        private SqlConnectionContext m_sqlConnectionContext;

        private DatabaseAccessConfiguration m_databaseAccessConfiguration;

        private bool	m_isDisposed;

        private static readonly ILog m_log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        //*---------------------------------------------------------
        // Summary: Constructor
        //---------------------------------------------------------
        public PersistSession(DatabaseAccessConfiguration databaseAccessConfiguration)
        {
            Utils.AssertNullParameter(databaseAccessConfiguration, "PersistSession construction");
            m_databaseAccessConfiguration = databaseAccessConfiguration;
        }


        private SqlConnectionContext SqlConnectionContextObject
        {
            get
            {
                if (m_sqlConnectionContext == null)
                {
                    m_sqlConnectionContext = new SqlConnectionContext(DatabaseAccessConfiguration);
                }
                return m_sqlConnectionContext;
            }
        }

        private ObjectSpace WilsonObjectSpace
        {
            get
            {
                if (m_wilsonObjectSpace == null)
                {
                    // The ObjectSpace is built from the configured connection string; of the
                    // factory's Create result, only its Engine is kept.
                    WilsonObjectSpaceFactory wilsonObjectSpaceFactory = new WilsonObjectSpaceFactory(
                        DatabaseAccessConfiguration.ConnectionString);

                    var wos = wilsonObjectSpaceFactory.Create();
                    m_wilsonObjectSpace = wos.Engine;
                }
                return m_wilsonObjectSpace;
            }
        }

        private DatabaseAccessConfiguration DatabaseAccessConfiguration
        {
            get { return m_databaseAccessConfiguration; }
        }

        public ISqlConnectionContext SqlConnectionContext
        {
            get { return SqlConnectionContextObject; }
        }

        public object GetObject(string objectName)
        {
            string message;
            // Null and empty names are rejected separately, and each is logged before an
            // ArgumentException is thrown.
            if (objectName == null)
            {
                message = "Null passed to GetObject";
                m_log.Error(message);
                throw new ArgumentException(message);
            }
            if (objectName.Length == 0)
            {
                message = "Blank string passed to GetObject";
                m_log.Error(message);
                throw new ArgumentException(message);
            }

            // Exactly three names are recognised, matched case-sensitively by the string switch.
            // For example, "ConnectionString" returns the configured string without creating a
            // context, while "connectionString" falls to default and throws.
            switch (objectName)
            {
                case "WilsonORMObjectSpace":
                    return WilsonObjectSpace;

                case "SqlConnectionContext":
                    return SqlConnectionContext;

                case "ConnectionString":
                    return DatabaseAccessConfiguration.ConnectionString;

                default:
                    message = "Object name not found: " + objectName;
                    m_log.Error(message);
                    throw new ArgumentException(message);
            }
        }

        public ITransactionScope CreateBusinessTransactionScope()
        {
            return SqlConnectionContext.CreateBusinessTransactionScope();
        }

        /// <summary>
        /// Unlike CreateBusinessTransactionScope, the nested scope is built here from the concrete
        /// SqlConnectionContext; either call creates the context on first use.
        /// </summary>
        public ITransactionScope	CreateNestedDatabaseTransactionScope()
        {
            NestedSqlTransactionScope nestedSqlTransactionScope
                = new NestedSqlTransactionScope(SqlConnectionContextObject);
            return nestedSqlTransactionScope;
        }

        public void Dispose()  
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!m_isDisposed)
            {
                // When called from the finalizer, disposing is false and the managed objects are
                // left alone, since they may already have been finalized.
                if (disposing)
                {
                    if (m_sqlConnectionContext != null)
                    {
                        m_sqlConnectionContext.Dispose();
                        // Fields are reset to null after disposal, so a later read of
                        // SqlConnectionContext or WilsonObjectSpace would build a new instance.
                        m_sqlConnectionContext = null;
                    }

                    if (m_wilsonObjectSpace != null)
                    {
                        m_wilsonObjectSpace.Dispose();
                        m_wilsonObjectSpace = null;
                    }
                }
            }
            // The flag is set on every call, so a second Dispose skips the release block.
            m_isDisposed = true;
        }


        //*---------------------------------------------------------
        // Summary: Finalizer.
        //---------------------------------------------------------
        ~PersistSession()
        {
            Dispose(false);
        }

    }
}
