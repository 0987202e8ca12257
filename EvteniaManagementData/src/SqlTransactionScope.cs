/*
 * Opens or joins the connection through an open-connection scope, then begins one nesting level on
 * the context's shared transaction and keeps the returned state. Commit checks and commits that
 * level and then disposes the scope. Disposing without a successful commit rolls back the whole
 * underlying transaction before the connection scope is released.
 * SqlConnectionContext.CreateNestedTransactionScope creates these.
 */
using System;

using Evtenia.Management.Dali;
using log4net;

namespace Evtenia.Management.Data
{
    /// <summary>
    /// Encapsulates the scope of a nested transaction
    /// </summary>
    class SqlTransactionScope : ITransactionScope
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
        internal SqlTransactionScope(SqlConnectionContext connectionContext)
        {
            // Opened before Begin because BeginTransaction needs an open connection.
            openConnectionScope = connectionContext.CreateOpenConnectionScope();
            nestedTransaction = connectionContext.NestedTransaction;
            transactionStateWhenConstructed = nestedTransaction.Begin();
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
                // With a saved state of (1, 1), if an inner scope was disposed uncommitted the
                // level is now 0, so this throws and the finally still disposes.
                nestedTransaction.Commit(transactionStateWhenConstructed);
                // Cleared only on success, so a failed commit leaves Dispose to roll back.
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

                    // Released after the rollback, so the transaction is undone while the
                    // connection is still open.
                    if (openConnectionScope != null)
                    {
                        openConnectionScope.Dispose();
                        openConnectionScope = null;
                    }
                }
            }
            // Set even on the finalizer path, so a later Commit throws instead of acting.
            m_isDisposed = true;
        }

        ~SqlTransactionScope()
        {
            Dispose(false);    // dispose unmanaged resources
        }

        #endregion IDisposable Members
    }
}
