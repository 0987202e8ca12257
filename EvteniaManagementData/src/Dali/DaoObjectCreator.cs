/*
 * Serves as the base for DAO factories: it keeps the persistence session as an
 * IPersistSessionContext and exposes its SQL connection context to subclasses. Its Create rejects
 * every type with a logged ArgumentException, so subclasses match the types they know and fall
 * back to it.
 */
using System;
using System.Reflection;
using log4net;
using Evtenia.Management.Dali;

namespace Evtenia.Management.Data.Dali
{
    /// <summary>
    /// DaoObjectCreator
    /// </summary>
    public class DaoObjectCreator
    {
        #region Constructor(s)

        /// <summary>
        /// The session must be non-null and must also implement IPersistSessionContext. Otherwise
        /// the `as` cast yields null and the second assertion stops construction.
        /// </summary>
        protected DaoObjectCreator(IPersistSession persistSession)
        {
            Utils.AssertNullParameter(persistSession, "TDaoFactory");
            m_persistSessionContext = persistSession as IPersistSessionContext;
            Utils.AssertThatObjectIsNotNull(m_persistSessionContext, "m_persistSessionContext");
        }

        #endregion

        #region Public and protected Methods

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
        protected object Create(Type type)
        {
            string message = "Unknown type passed to DaoObjectCreator:  " + type.ToString();
            m_log.Error(message);
            throw new ArgumentException(message);
        }

        #endregion

        #region Public and protected Members

        /// <summary>
        /// Read from the session on every access rather than stored, so each DAO gets the context
        /// the session holds when it is created.
        /// </summary>
        protected ISqlConnectionContext SqlConnectionContext
        {
            get { return m_persistSessionContext.SqlConnectionContext; }
        }

        #endregion

        #region Private Members

        private static readonly ILog m_log =
            LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private IPersistSessionContext m_persistSessionContext;

        #endregion
    }
}
