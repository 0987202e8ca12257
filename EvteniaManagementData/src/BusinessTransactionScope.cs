using System;
using System.Reflection;
using Evtenia.Management.Dali;
using log4net;

namespace Evtenia.Management.Data
{
    /// <summary>
    /// Implements a BusinessTransactionScope. Provides a scoped mechanism
    /// to ensure that all BusinessTransactions are rolled back unless
    /// they are held in a scoped object and are committed before the
    /// scope expires.
    /// </summary>
    ///
    public class BusinessTransactionScope : ITransactionScope
    {
        private ITransaction m_businessTransaction;
        private bool         m_isDisposed;
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="businessTransaction"></param>
        ///
        internal BusinessTransactionScope(ITransaction businessTransaction)
        {
            Utils.AssertNullParameter(businessTransaction, "BusinessTransactionScope");

            // The transaction is begun here, so passing in one that has already begun throws from
            // the constructor.
            businessTransaction.Begin();     // always start the transaction

            m_businessTransaction = businessTransaction;
        }

        /// <summary>
        /// Signals that the business transaction has completed successfully
        /// so that the state of the database can now be updated.
        /// This method must be called or changes made will be lost when the
        /// when the scope is disposed.
        /// </summary>
        ///
        public void Commit()
        {
            if (m_isDisposed)
            {
                log.ErrorFormat("Commit called on disposed scope object");
                throw new InvalidOperationException("Commit called on disposed scope object");
            }

            if (m_businessTransaction == null)
            {
                log.ErrorFormat("Commit has already been called on this scope");
                // A second Commit is rejected, even when the first one threw.
                throw new InvalidOperationException("Commit has already been called on this scope");
            }

            try
            {
                // If this throws, the reference is still cleared, so Dispose will not call
                // Rollback on it.
                m_businessTransaction.Commit();
            }
            finally
            {
                // So that we can prevent any subsequent calls increase
                // robustness and identify errors we clear the
                // businessTransaction instance variable.
                //
                m_businessTransaction = null;
            }
        }

        /// <summary>
        /// IDisposable support: see code analysis rule CA1063
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// This method disposes of the resources used by this object unless
        /// Commit has already been called. If it has already been called
        /// everything is cleaned up, any subsequent calls do nothing.
        /// </summary>
        ///
        protected virtual void Dispose(bool disposing)
        {
            // Calling Dispose a second time does nothing.
            if (!m_isDisposed)
            {
                if (disposing)
                {
                    // Rollback the transaction - does nothing if it is already committed
                    if (m_businessTransaction != null)
                    {
                        // Rollback only drops uncommitted changes in memory; the database was
                        // never touched.
                        m_businessTransaction.Rollback();
                    }
                    //need to clear the state of the object to mark it as disposed.
                    m_isDisposed = true;
                }
            }
        }

        /// <summary>
        /// Finaliser
        /// </summary>
        ~BusinessTransactionScope()
        {
            // The finaliser passes false, so it never touches the transaction object, which may
            // already be finalised.
            Dispose(false);
        }
    }
}
