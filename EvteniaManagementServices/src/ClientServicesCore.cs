using System;
using System.Diagnostics.Contracts;
using System.Runtime.InteropServices;
using System.Security.Policy;
using log4net;
using Evtenia.Management.Data.Rbac;
using Spring.Context;

namespace Evtenia.Management.Services
{
    /// <summary>
    /// Service core for client connections.
    /// </summary>
    [Guid("CC7EDF2A-E8DB-41f0-A620-CE32F98D5BD5")]
    [ComVisible(true)]
    public sealed class ClientServicesCore : IServicesCore, IApplicationContextAware, IUserSessionAware
    {
        /// <summary/>
        private static readonly ILog m_log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Holder of the database session that receives the user session; it is set through the
        /// internal DatabaseSessionHolder property and must be set before UserSession is assigned,
        /// or that setter fails.
        /// </summary>
        private DatabaseSessionHolder databaseSession;

        /// <summary/>
        private DaoFactory m_rbaDaoFactory;

        /// <summary>
        /// First use flag
        /// </summary>
        private bool m_initialised = false;

        /// <summary/>
        private IApplicationContext applicationContext = null;

        /// <summary>
        /// The user session passed on to user session aware services
        /// </summary>
        private IUserSession userSession=null;

        /// <summary>
        /// Initialise any objects that require it
        /// </summary>
        private void Initialise()
        {
            // Runs once per reset: the UserSession setter clears the flag so the factory is
            // rebuilt for the new user.
            if (!m_initialised)
            {
                m_log.Info( @"First use of this service core - initializing" );

                // The factory captures the persist session at this moment, so it has to be
                // recreated whenever the user session changes.
                m_rbaDaoFactory = new DaoFactory( DatabaseSessionHolder.PersistSession );

                m_initialised = true;
            }
        }

        /// <summary/>
        public object GetService( string serviceNameArg )
        {
            // The name is logged before validation, so null or empty names still show up in the
            // debug log.
            m_log.Debug( string.Format("GetService {0}",serviceNameArg) );
            // check param
            if ( String.IsNullOrEmpty( serviceNameArg ) )
            {
                string message = "Service name cannot be empty";
                m_log.Error( message );
                throw new ArgumentException( message, "serviceNameArg" );
            }
            // Names known to the Spring context take precedence; the member switch below is
            // reached only for names the context does not contain.
            if ( applicationContext.ContainsObject( serviceNameArg ) )
            {
                m_log.DebugFormat( "Service \"{0}\": Spring is aware of this service", serviceNameArg );
                object o = applicationContext.GetObject( serviceNameArg );
                // if this service is user session aware, check user with ClientServices
                IUserSessionAware sessionAware = o as IUserSessionAware;
                if ( sessionAware != null )
                {
                    m_log.DebugFormat( "Service \"{0}\" is user session aware", serviceNameArg );
                    // this service is user session aware

                    if ( userSession != null )
                    {
                        // This reads the public property, which returns the same field that the
                        // null check above just tested.
                        m_log.DebugFormat( "Service \"{0}\": setting user session with sub-estate id {1}", serviceNameArg, UserSession.ActiveSubEstate );
                        //OK to set this service with the user session obtained from ClientServices
                        sessionAware.UserSession = userSession;
                    }
                    else
                    {
                        // The service is still returned without a session, so callers get an
                        // object that may not know the user.
                        m_log.DebugFormat( "Service \"{0}\": unable to set user session - client services user session is null", serviceNameArg );
                    }

                }

                return o;
            }

            m_log.DebugFormat( "Spring is not aware of service \"{0}\", attempting to retrieve service explicitly from members", serviceNameArg );
            // initialise members if necessary
            Initialise();

            // Only "RBADAOFactory" is served from members, and the match is exact and
            // case-sensitive.
            switch ( serviceNameArg )
            {
                case "RBADAOFactory":
                    return m_rbaDaoFactory;
                default:
                    throw new ServiceNotFoundException( "Service " + serviceNameArg + " was not found." );
            }
        }

        #region IUserSessionAware Members

        /// <summary>
        /// The current client user session
        /// </summary>
        public IUserSession UserSession
        {
            get { return userSession; }
            set
            {
                // value must not be NULL
                Contract.Requires( ! ( value == null ) );
                // The contract above makes null a violation, so value is dereferenced here without
                // a further check.
                m_log.DebugFormat( "Client services: setting user session with sub-estate id {0}", value.ActiveSubEstate );
                userSession = value;
                // This throws if the database session holder has not been injected before the
                // first user session is assigned.
                databaseSession.UserSession = value;

                // ensure services are reset to be pointing to the correct user
                m_initialised = false;
                // The factory is rebuilt right away, not lazily, so the next GetService call
                // already sees the new user.
                Initialise();
            }
        }
        #endregion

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

        /// <summary>
        /// Injected rather than created here, and the Initialise method reads it, so it must be set
        /// before the first member lookup.
        /// </summary>
        internal DatabaseSessionHolder DatabaseSessionHolder
        {
            get { return databaseSession; }
            set { databaseSession = value; }
        }
    }
}
