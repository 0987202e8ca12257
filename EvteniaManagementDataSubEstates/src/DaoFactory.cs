using Evtenia.Management.Dali;
using Evtenia.Management.Data.SubEstates.Dali;
using Evtenia.Management.SubEstates.Dali;

namespace Evtenia.Management.Data.SubEstates
{
    /// <summary>
    /// This class uses a persist session to create the sub-estate, group and user DAO objects,
    /// all on the connection context of that session.
    /// </summary>
    public class DaoFactory : IDaoFactory
    {
        private ISqlConnectionContext m_scc;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="persistSession">An open persist session</param>
        public DaoFactory(IPersistSession persistSession)
        {
            Utils.AssertNullParameter(persistSession, "DaoFactory");
            // The connection context is read from IPersistSessionContext, which the session must
            // also implement.
            IPersistSessionContext persistSessionContext = persistSession as IPersistSessionContext;
            Utils.AssertThatObjectIsNotNull(persistSessionContext, "cast to IPersistSessionContext");
            m_scc = persistSessionContext.SqlConnectionContext;
        }

        #region IDaoFactory Members

        public ISubEstateDao CreateSubEstateDao()
        {
            return new SubEstateDao(m_scc);
        }

        public IGroupDao CreateGroupDao()
        {
            return new GroupDao(m_scc);
        }

        public IUserDao CreateUserDao()
        {
            return new UserDao(m_scc);
        }

        #endregion
    }
}
