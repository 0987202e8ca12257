using System;
using System.Collections.Generic;
using System.Linq;
using Evtenia.Management.Common;
using Evtenia.Management.Dali;
using Evtenia.Management.Common.Dali;
using Evtenia.Management.Session;
using System.Reflection;

namespace Evtenia.Management.Services.Dashboard
{
    /// <summary>
    /// Serves dashboard thresholds and per-event counts. DAOs are created lazily and recreated when
    /// the user session changes.
    /// </summary>
    internal class DashboardService : IDashboardService, IUserSessionAware
    {
        private static readonly log4net.ILog m_log=log4net.LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        #region private variables
        /// <summary>
        /// Dao for fetching and saving event configurations.
        /// </summary>
        private IEventTypeConfigurationDao m_dao;

        /// <summary>
        /// Dao for fetching default event configurations.
        /// </summary>
        private IDashboardDefaultEventThresholdsDao m_defaultDao;

        /// <summary>
        /// Cached event configuration collection.
        /// </summary>
        private DashboardEventConfigurationCollection m_eventConfigurations = new DashboardEventConfigurationCollection();

        /// <summary>
        /// Holds event data objects created from fetched event data.
        /// </summary>
        private List<DashboardEventData> m_eventData=new List<DashboardEventData>();

        /// <summary>
        /// Holds default event configuration data.
        /// </summary>
        private List<DashboardEventDefaultConfiguration> m_defaultEventConfigurations = new List<DashboardEventDefaultConfiguration>();

        /// <summary>
        /// Session instance.
        /// </summary>
        private Evtenia.Management.Session.Session m_session;

        /// <summary>
        /// User session for the current connecting user.
        /// </summary>
        private IUserSession m_userSession;

        private IDaoFactoryHolder<IDaoFactory<IEventTypeConfigurationDao>> m_dashboardDaoFactoryHolder;
        private IDaoFactoryHolder<IDaoFactory<IDashboardDefaultEventThresholdsDao>> m_dashboardDefaultDaoFactoryHolder;

        /// <summary>
        /// Tells if dao factory has been updated with user session.
        /// </summary>
        /// <example> 
        /// When a new user session is given to dao factory, we need to tell the dao to use the new db access configuration.
        /// This is done by setting the dao factory holder's UserSession. This we track with this flag.
        /// </example>
        private bool m_isDaoUserSessionSet;

        /// <summary>
        /// Sets the user session for dao factory if not yet set and new user session is available.
        /// </summary>
        private void SetUserSession()
        {
            // The session is pushed to the holder once per new session. UserSession clears the
            // flag when it changes.
            if (m_userSession!=null && !m_isDaoUserSessionSet)
            {
                m_dashboardDaoFactoryHolder.UserSession = m_userSession;
                m_isDaoUserSessionSet = true;
            }
        }
        
        /// <summary>
        /// Dao instance to use when fetching dashboard event configuration and data.
        /// </summary>
        private IEventTypeConfigurationDao Dao
        {
            get
            {
                // If no user session to give to the dao then we recreate the dao without checking if the user session has been updated.
                if (m_dao==null || m_isDaoUserSessionSet==false)
                {
                    // recreate if configuration has been updated
                    SetUserSession();
                    m_dao = m_dashboardDaoFactoryHolder.DaoFactory.Create();
                }
                return m_dao;
            }
        }
        
        /// <summary>
        /// Dao instance to use when fetching default event threshold values.
        /// <example>
        /// Default thresholds are fetched from database and saved in this class instance and returned for clients when requested.
        /// </example>
        /// </summary>
        private IDashboardDefaultEventThresholdsDao DefaultDao
        {
            get
            {
                // The default DAO is built once and never rebuilt after a later user session
                // change.
                if (m_defaultDao==null)
                {
                    // pass the user session to the dao factory if one was given
                    if (m_userSession!=null)
                    {
                        m_dashboardDefaultDaoFactoryHolder.UserSession = m_userSession;
                    }
                    m_defaultDao = m_dashboardDefaultDaoFactoryHolder.DaoFactory.Create();
                }
                return m_defaultDao;
            }
        }
        #endregion

        /// <summary>
        /// Constructor. Creates DashboardService instance.
        /// </summary>
        public DashboardService(IDaoFactoryHolder<IDaoFactory<IEventTypeConfigurationDao>> dashboardDaoFactoryHolder, 
                                IDaoFactoryHolder<IDaoFactory<IDashboardDefaultEventThresholdsDao>> dashboardDefaultDaoFactoryHolder) 
        {
            m_dashboardDaoFactoryHolder = dashboardDaoFactoryHolder;
            m_dashboardDefaultDaoFactoryHolder = dashboardDefaultDaoFactoryHolder;
        }

        #region IDashboardService implementation
        #region public functions and properties
        /// <summary>
        /// Collection of event configurations in this dashboard service.
        /// </summary>
        public IDashboardEventConfigurationCollection EventConfigurations
        {
            get
            {
                try
                {
                    // Every read refetches from the database and rebuilds the same collection
                    // instance, so references held by callers see the contents change.
                    List<IEventTypeConfigurationDto> list = Dao.FetchAll();
                    // An empty table is treated as an error, not as an empty collection.
                    if (list.Count == 0)
                    {
                        throw new InvalidOperationException("No dashboard event configurations found in database.");
                    }

                    
                    m_eventConfigurations.Clear();
                    foreach (IEventTypeConfigurationDto dto in list)
                    {
                        m_eventConfigurations.Add(new DashboardEventConfiguration(dto));
                    }
                    return m_eventConfigurations;
                }
                catch (Exception ex)
                {
                    // Failures are logged as warnings and rethrown unchanged, so callers still
                    // receive the original exception.
                    m_log.Warn("Caught exception at method " + MethodInfo.GetCurrentMethod().Name, ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Returns dashboard event data for each event type in a subestate. Event data contains number of endpoints with specific last event type.
        /// </summary>
        /// <returns>Event data objects containing event type and corresponding number of endpoints with that event type.</returns>
        public IDashboardEventData[] GetAllEventData()
        {
            try
            {
                List<IEventTypeDashboardData> list = Dao.DashboardDataGet();
                
                // The list is rebuilt on each call, and the array returned is a snapshot copy.
                m_eventData.Clear();
                foreach (IEventTypeDashboardData dto in list)
                {
                    m_eventData.Add(new DashboardEventData((EventType)dto.EventType, dto.NumberOfEndpointsOver));
                }
                return m_eventData.ToArray();
            }
            catch (Exception ex)
            {
                m_log.Warn("Caught exception at method " + MethodInfo.GetCurrentMethod().Name, ex);
                throw;
            }
        }

        public ISession Session
        {
            get
            {
                // The session is created once, from whatever persist session the holder has at
                // that time. It is not rebuilt when the user session changes.
                if (m_session == null)
                {
                    if (!m_isDaoUserSessionSet)
                    {
                        m_dao = null;
                    }
                    SetUserSession();
                    m_session = new Evtenia.Management.Session.Session(m_dashboardDaoFactoryHolder.PersistSession);
                }
                return m_session;
            }
        }

        /// <summary>
        /// Default event configurations
        /// </summary>
        /// <returns></returns>
        public IDashboardEventDefaultConfiguration[] GetDefaultEventConfigurations()
        {
            try
            {
                // Defaults are fetched only while the cache is empty, so an empty table is queried
                // again on every call.
                if (m_defaultEventConfigurations.Count == 0)
                {
                    List<IDashboardDefaultEventThresholdsDto> list = DefaultDao.FetchAll();
                    // create default configurations from dto object list.
                    foreach (IDashboardDefaultEventThresholdsDto dto in list)
                    {
                        m_defaultEventConfigurations.Add(new DashboardEventDefaultConfiguration((EventType)dto.EventType, dto.Threshold));
                    }
                }
                return m_defaultEventConfigurations.ToArray();
            }
            catch (Exception ex)
            {
                m_log.Warn("Caught exception at method " + MethodInfo.GetCurrentMethod().Name, ex);
                throw;
            }
        }
        #endregion

        #region IUserSessionAware Members

        public IUserSession UserSession
        {
            get
            {
                return m_userSession;
            }
            set
            {
                // Assigning the same session does nothing. A different one makes the next DAO
                // access rebuild the DAO.
                if (m_userSession != value)
                {
                    m_userSession = value;
                    m_isDaoUserSessionSet = false;
                }
            }
        }
        #endregion
        #endregion
    }
}
