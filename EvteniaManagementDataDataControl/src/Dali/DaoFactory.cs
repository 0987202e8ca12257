using Evtenia.Management.Dali;
using Evtenia.Management.DataControl.Dali;

namespace Evtenia.Management.Data.DataControl.Dali
{
    /// <summary>
    /// This class uses a persist session to create DAO objects that are used
    /// to obtain and manage DTOs (Data Transfer Objects) within a given persist
    /// session.
    /// </summary>
    public class DaoFactory : IDaoFactory
    {
        private IPersistSession m_persistSession;
        private ISqlConnectionContext m_scc;

        /// <summary>
        /// This constructor is private
        /// </summary>
        private DaoFactory() : base()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="persistSession">An open persist session</param>
        public DaoFactory(IPersistSession persistSession)
        {
            // Both checks run before any DAO is handed out, so every DAO built here gets a
            // non-null connection context.
            Utils.AssertNullParameter(persistSession, "DaoFactory");
            m_persistSession = persistSession;
            // The session must also implement IPersistSessionContext, because the connection
            // context is read from that interface.
            IPersistSessionContext persistSessionContext = persistSession as IPersistSessionContext;
            Utils.AssertThatObjectIsNotNull(persistSessionContext, "cast to IPersistSessionContext");
            m_scc = persistSessionContext.SqlConnectionContext;
        }

        #region IDaoFactory Members

        /// <summary>
        /// <see cref="Evtenia.Management.DataControl.Dali.IDaoFactory.ContentConditionDao"/>
        /// </summary>
        public IContentConditionDao ContentConditionDao
        {
            // Each property read builds a new DAO over the same connection context, so DAOs are
            // not shared or cached between calls.
            get { return new ContentConditionDao(m_scc); }
        }

        /// <summary>
        /// <see cref="Evtenia.Management.DataControl.Dali.IDaoFactory.DataControlPolicyDao"/>
        /// </summary>
        public IDataControlPolicyDao DataControlPolicyDao 
        { 
            get { return new DataControlPolicyDao(m_scc); } 
        }

        /// <summary>
        /// <see cref="Evtenia.Management.DataControl.Dali.IDaoFactory.RuleDao"/>
        /// </summary>
        public IRuleDao RuleDao
        {
            get { return new RuleDao(m_scc); }
        }

        public IRuleCCLDao RuleCCLDao
        {
            get { return new RuleCclDao(m_scc); }
        }

        /// <summary>
        /// <see cref="Evtenia.Management.DataControl.Dali.IDaoFactory.TagDao"/>
        /// </summary>
        public ITagDao TagDao 
        { 
            get { return new TagDao(m_scc); } 
        }

        /// <summary>
        /// <see cref="Evtenia.Management.DataControl.Dali.IDaoFactory.PersistSession"/>
        /// </summary>
        public IPersistSession PersistSession
        {
            get
            {
                return m_persistSession;
            }
        }

        #endregion
    }
}
