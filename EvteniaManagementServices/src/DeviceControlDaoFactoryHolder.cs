using System;
using Evtenia.Management.Common;
using Evtenia.Management.Dali;
using Evtenia.Management.Data.DeviceControl.Dali;
using Evtenia.Management.DeviceControl.Dali;

namespace Evtenia.Management.Services
{
    /// <summary>
    /// Pairs a DatabaseSessionHolder with a device-control DaoFactory built on that holder's
    /// persist session and exposes both; the constructor is private.
    /// </summary>
    sealed internal class DeviceControlDaoFactoryHolder : IDaoFactoryHolder<IDaoFactory>
    {
        private DatabaseSessionHolder m_databaseSessionHolder;
        private IDaoFactory m_daoFactory;

        private DeviceControlDaoFactoryHolder(DatabaseSessionHolder dbSessionHolder)
        {
            m_databaseSessionHolder = dbSessionHolder;
            // The factory is built once from the session present at construction, while
            // PersistSession is read from the holder on every call.
            m_daoFactory = new Evtenia.Management.Data.DeviceControl.Dali.DaoFactory(dbSessionHolder.PersistSession);
        }
	
        #region IDaoFactoryHolder<IDaoFactory> Members

        public IDaoFactory DaoFactory
        {
            get { return m_daoFactory; }
        }

        public IPersistSession PersistSession
        {
            get { return m_databaseSessionHolder.PersistSession; }
        }

        #endregion
        #region IManagementDaoFactoryHolder Members

        public IUserSession UserSession
        {
            // Setting a user session is rejected with NotSupportedException.
            set { throw new NotSupportedException("The method is not supported."); }
        }

        #endregion
    }
}
