/*
 * Ties one nesting level of the context's shared transaction to an open-connection scope. The
 * constructor opens or joins the connection, then calls Begin and keeps the returned state. Commit
 * checks that state against the transaction and disposes the scope; disposing without a successful
 * commit rolls back the whole underlying transaction. The connection scope is released last, after
 * the commit or rollback.
 */
using System;

using Evtenia.Management.Dali;
using log4net;

namespace Evtenia.Management.Data
{
    /// <summary>
    /// Encapsulates the scope of a nested transaction
    /// </summary>
    class NestedSqlTransactionScope : ITransactionScope
    {
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        // /////////////////
        // fields
        // /////////////////
        INestedTransaction nestedTransaction;
        IOpenConnectionScope openConnectionScope;
        readonly NestedTransactionState transactionStateWhenConstructed;

        // ///////////////////
        // constructors
        // ///////////////////
        internal NestedSqlTransactionScope(SqlConnectionContext connectionContext)
        {
            // The connection has to be open before Begin asks it for a transaction, so the
            // connection scope comes first.
            openConnectionScope = connectionContext.CreateOpenConnectionScope();
            try
            {
                nestedTransaction = connectionContext.NestedTransaction;
                transactionStateWhenConstructed = nestedTransaction.Begin();
            }
            catch
            {
                // If Begin throws, the object never finishes constructing and nobody could dispose
                // it, so the connection scope is released here before rethrowing.
                openConnectionScope.Dispose();
                openConnectionScope = null;
                throw;
            }
        }

        #region ITransactionScope Members

        public void Commit()
        {
            if (m_isDisposed)
            {
                log.Error("Commit called on disposed scope object");
                throw new InvalidOperationException("Commit called on disposed scope object");
            }
            try
            {
                nestedTransaction.Commit(transactionStateWhenConstructed);
                // Cleared only after a successful commit; if Commit throws, the reference stays
                // and the Dispose below rolls back.
                nestedTransaction = null;
            }
            finally
            {
                Dispose();
            }
        }

        #endregion ITransactionScope Members

        #region IDisposable Members
        private bool m_isDisposed = false;

        public void Dispose()
        {
            Dispose(true);  // dispose managed resources
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!m_isDisposed)
            {
                if (disposing)
                {
                    // dispose managed resources
                    if (nestedTransaction != null)
                    {
                        // Undo the change if the caller did not commit
                        nestedTransaction.Rollback();
                        nestedTransaction = null;
                    }

                    // Released after the rollback, so the connection is still open while the
                    // transaction is undone.
                    if (openConnectionScope != null)
                    {
                        openConnectionScope.Dispose();
                        openConnectionScope = null;
                    }
                }
            }
            m_isDisposed = true;
        }

        ~NestedSqlTransactionScope()
        {
            Dispose(false);    // dispose unmanaged resources
        }

        #endregion IDisposable Members
    }
}
