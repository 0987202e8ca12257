/*
 * Holds a monitor lock on the connection opener for the whole life of the scope, so another thread
 * using the same opener waits until this scope is disposed. The constructor takes the lock and
 * then asks the opener to open the connection; SqlConnectionContext returns itself as the closer
 * when it opened the connection and null when it was already open. With a null closer the lock is
 * released at once and Dispose does nothing; otherwise Dispose closes the connection and then
 * releases the lock.
 */
using System;
using System.Data.SqlClient;

using log4net;

namespace Evtenia.Management.Data
{
    /// <summary>
    /// Encapsulates the scope of an open database connection, preventing its premature
    /// closure (say, by another thread)
    /// </summary>
    class OpenConnectionScope : IOpenConnectionScope
    {
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private readonly IConnectionCloser closer;
        /// <summary>
        /// The object locked on; it is null when the lock is not held, which makes Unlock do
        /// nothing.
        /// </summary>
        private Object locker;

        internal OpenConnectionScope(IConnectionOpener opener)
        {
            Utils.AssertNullParameter(opener, "Null IConnectionOpener object reference passed to OpenConnectionScope constructor");
            Lock(opener);
            try
            {
                closer = opener.OpenConnection();

            }
            finally
            {
                // this is to make sure we unlock only if we have successfully locked
                if (closer == null)
                {
                    // A null closer means either OpenConnection threw or there is nothing to
                    // close; in both cases the lock is released here, and an exception still
                    // propagates.
                    Unlock();
                }
            }
        }

        private void Lock(Object argLocker)
        {
            log.Debug("About to lock connection context");
            locker = argLocker;
            // Monitor.Enter is reentrant, so a nested scope on the same thread does not block on
            // its outer scope.
            System.Threading.Monitor.Enter(locker);
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void Unlock()
        {
            if (locker != null)
            {
                try
                {
                    // Exit throws if the calling thread does not own the lock; that is logged and
                    // swallowed so disposal can finish.
                    System.Threading.Monitor.Exit(locker);
                }
                catch (Exception e)
                {
                    log.Error("Monitor.Exit has failed.", e);
                }
                finally
                {
                    locker = null;
                }
                log.Debug("Unlocked connection context");
            }
        }

        #region IDisposable Members
        private bool m_isDisposed;

        public void Dispose()
        {
            Dispose(true);  // dispose managed resources
            GC.SuppressFinalize(this);
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        protected virtual void Dispose(bool disposing)
        {
            if (!m_isDisposed)
            {
                // The finalizer passes false, so it never closes the connection or releases the
                // lock.
                if (disposing && closer != null)
                {
                    try
                    {
                        closer.CloseConnection();
                    }
                    finally
                    {
                        Unlock();
                    }
                }
            }
            m_isDisposed = true;
        }

        ~OpenConnectionScope()
        {
            Dispose(false);    // dispose unmanaged resources
        }

        #endregion IDisposable Members
    }
}
