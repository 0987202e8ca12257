/*
 * Resolves a service object by name: GetService asks the Spring application context first and,
 * only for names the context doesn't know, falls back to a DaoFactory built on first need. Any
 * other unknown name raises ServiceNotFoundException. ApplicationContext must be set before any
 * GetService call, and DatabaseSessionHolder before the first fallback lookup. Objects from the
 * context are returned as they are, with no user session attached.
 */
using System;
using System.Runtime.InteropServices;
using System.Reflection;
using log4net;
using Evtenia.Management.Data.Rbac;
using Spring.Context;

namespace Evtenia.Management.Services
{
    /// <summary>
    /// Service core without user session handling.
    /// </summary>
    [Guid("BEFC4E94-E06F-4906-9081-C9E771CAFD36")]
    [ComVisible(true)]
    public sealed class ServicesCore : IServicesCore, IApplicationContextAware
    {
        /// <summary/>
        private static readonly ILog m_log = LogManager.GetLogger( MethodBase.GetCurrentMethod().DeclaringType );

        #region Member Variables

        private DatabaseSessionHolder databaseSession;

        /// <summary/>
        private DaoFactory m_rbaDaoFactory;

        /// <summary>
        /// First use flag
        /// </summary>
        private bool m_initialised = false;

        /// <summary/>
        private IApplicationContext applicationContext = null;

        #endregion

        /// <summary>
        /// Initialise any objects that require it
        /// </summary>
        private void Initialise()
        {
            // The flag ensures the factory is built only once, so later lookups return the same
            // instance even if DatabaseSessionHolder is replaced afterwards.
            if ( !m_initialised )
            {
                m_log.Info( @"First use of this service core - initializing" );

                m_rbaDaoFactory = new DaoFactory( DatabaseSessionHolder.PersistSession );

                m_initialised = true;
            }
        }

        /// <summary/>
        public object GetService( string serviceNameArg )
        {
            m_log.Debug( string.Format("GetService {0}",serviceNameArg) );
            // check param
            if ( String.IsNullOrEmpty( serviceNameArg ) )
            {
                // Null and empty names are both rejected here, before the context is consulted.
                string message = "Service name cannot be empty";
                m_log.Error( message );
                throw new ArgumentException( message, "serviceNameArg" );
            }

            // The context is used without a null check, so an unset ApplicationContext gives a
            // NullReferenceException here.
            if ( applicationContext.ContainsObject( serviceNameArg ) )
            {
                m_log.Debug( "Spring is aware of service - delegating" );
                return applicationContext.GetObject( serviceNameArg );
            }
            m_log.DebugFormat( "Spring is not aware of service \"{0}\", attempting to retrieve service explicitly from members", serviceNameArg );

            // initialise members if necessary
            Initialise();

            // Matching is exact and case-sensitive: "RbaDaoFactory", for example, falls through to
            // ServiceNotFoundException.
            switch ( serviceNameArg )
            {
                case "RBADAOFactory":
                    return m_rbaDaoFactory;
                default:
                    throw new ServiceNotFoundException("Service " + serviceNameArg + " was not found.");
            }
        }

        #region IApplicationContextAware Members

        /// <summary/>
        public IApplicationContext ApplicationContext
        {
            get { return applicationContext; }
            set
            {
                applicationContext = value;
            }
        }

        #endregion

        internal DatabaseSessionHolder DatabaseSessionHolder
        {
            get { return databaseSession; }
            set { databaseSession = value; }
        }
    }
}
