/*
 * Forwards alert operations to a replaceable IEmailAlertSender implementation, holding one private
 * lock around each forwarded call so that initialization, connection checks and sends never run at
 * the same time on this proxy. Implementation must be assigned before any of these calls, since
 * each one asserts that it is set.
 */
using System;
using System.Diagnostics.Contracts;

namespace Evtenia.Management.Services
{
    /// <summary>
    /// Singleton for access to the default <see cref="IEmailAlertSender"/> implementation.
    /// </summary>
    internal sealed class EmailAlertSender : IEmailAlertSenderProxy, IEmailAlertSender
    {
        #region IEmailAlertSenderProxy Members

        public IEmailAlertSender Implementation
        {
            get 
            {
                Contract.Ensures(this.actual != null);
                return this.actual; 
            }
            // Swapping the implementation is not guarded by the lock, so a call already in
            // progress keeps using the previous instance.
            set 
            {
                Contract.Requires(value != null);
                this.actual = value;
            }
        }

        #endregion

        #region IEmailAlertSender Members

        public void Initialize()
        {
            Contract.Assert(this.actual != null);

            lock (this.locker)
            {
                this.actual.Initialize();
            }
        }

        public bool IsServerConnectionAvailable(string serverAddress, int serverPort, string senderAddress)
        {
            Contract.Requires(!String.IsNullOrEmpty(serverAddress));
            Contract.Requires(!String.IsNullOrEmpty(senderAddress));
            Contract.Assert(this.actual != null);

            // The lock is held for the whole check, so a slow server probe delays any concurrent
            // send or initialization.
            lock (this.locker)
            {
                return this.actual.IsServerConnectionAvailable(serverAddress, serverPort, senderAddress);
            }
        }

        public void SendAlert(string subjectTag, Evtenia.Management.Collections.IStringDictionary inserts)
        {
            Contract.Requires(!String.IsNullOrEmpty(subjectTag));
            Contract.Requires(inserts != null);
            Contract.Assert(this.actual != null);

            lock (this.locker)
            {
                this.actual.SendAlert(subjectTag, inserts);
            }
        }

        #endregion

        #region Privates

        private readonly object locker = new object();
        private IEmailAlertSender actual;

        #endregion
    }
}
