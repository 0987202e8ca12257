using System;
using Evtenia.Management.Common;
using Evtenia.Management.Data.DataControl.Dali;
using Evtenia.Management.Dali;
using Evtenia.Management.DataControl.Dali;

namespace Evtenia.Management.Services
{
    /// <summary>
    /// Supplies one DAO factory for data control access, built once over a fixed persist session
    /// taken either directly or from a DatabaseSessionHolder at construction.
    /// </summary>
    internal class DataControlDaoFactoryHolder : IDaoFactoryHolder<IDaoFactory>
    {
        private IPersistSession m_persistSession;
        private DaoFactory m_daoFactory;

        /// <summary>
        /// Leaves both fields null, so PersistSession and DaoFactory return null unless a subclass
        /// overrides the virtual properties.
        /// </summary>
        public DataControlDaoFactoryHolder()
        {
        }

        public DataControlDaoFactoryHolder(IPersistSession persistSession)
        {
            m_persistSession = persistSession;
            m_daoFactory = new DaoFactory(m_persistSession);
        }

        public DataControlDaoFactoryHolder(DatabaseSessionHolder dbSessionHolder)
        {
            // The holder's session is read once here, so if the holder later replaces its persist
            // session, this factory keeps the old one.
            m_persistSession = dbSessionHolder.PersistSession;
            m_daoFactory = new DaoFactory(m_persistSession);
        }

        public virtual IPersistSession PersistSession
        {
            get { return m_persistSession; }
        }

        public virtual IDaoFactory DaoFactory
        {
            get { return m_daoFactory; }
        }

        public IUserSession UserSession
        {
            // User sessions cannot be applied here; any assignment throws, unlike
            // DaoFactoryHolder, which rebuilds its session.
            set { throw new NotSupportedException("The method is not supported."); }
        }
    }
}
