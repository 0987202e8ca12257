/*
 * Hands out DAO factories bound to the persist session of a shared DatabaseSessionHolder. Setting
 * UserSession forwards to that holder, which rebuilds its persist session for the user's sub
 * estate and session id, so a factory read afterwards targets the new session.
 */
using System.Diagnostics.Contracts;
using Evtenia.Management.Common;
using Evtenia.Management.Dali;
using Evtenia.Management.Data.Common.Dali;

namespace Evtenia.Management.Services
{
    internal class DaoFactoryHolder<TDaoFactory, TDao> : IDaoFactoryHolder<TDaoFactory>
        where TDaoFactory : class
    {
        private DatabaseSessionHolder m_databaseSessionHolder;

        public DaoFactoryHolder(DatabaseSessionHolder databaseSessionHolder) 
        {       
            m_databaseSessionHolder=databaseSessionHolder; 
        }

        public IUserSession UserSession 
        {
            set { m_databaseSessionHolder.UserSession = value; }
        }

        public TDaoFactory DaoFactory 
        {
            get 
            {
                // A new factory is built on every read over whatever persist session the holder
                // has at that moment; the as cast gives null if TDaoFactory is not a type that
                // factory implements.
                TDaoFactory result=new Evtenia.Management.Data.Common.Dali.TDaoFactory<TDao>(m_databaseSessionHolder.PersistSession) as TDaoFactory;
                return result;
            }
        }

        public IPersistSession PersistSession 
        { 
            get { return m_databaseSessionHolder.PersistSession; }
        }
    }
}
