/*
 * Routes secrets to one of two stores: AddSecret to a RegistrySecretStore and AddTemporarySecret
 * to a MemorySecretStore. Each returns the ticket that store issued. A per-instance lock
 * serializes both calls within one collector.
 */
using System;
using Evtenia.Management.Security;

namespace Evtenia.Management.Services
{
    internal sealed class SystemSecretCollector : ISecretCollector
    {
        private readonly ISecretStore registrySecretStore;
        private readonly ISecretStore memorySecretStore;
        /// <summary>
        /// Guards this instance only; RegistrySecretStore also serializes its own registry access
        /// with a static lock.
        /// </summary>
        private readonly object locker = new object();

        #region Initialization
        public SystemSecretCollector()
        {
            this.registrySecretStore = new RegistrySecretStore();
            this.memorySecretStore = new MemorySecretStore();
        }
        #endregion

        #region ISecretCollector Members

        public string AddSecret(string secret, bool encode)
        {
            Contract.Requires(secret != null);
            Contract.Assert(this.registrySecretStore != null);
            string ticket = null;
            lock (locker)
            {
                // The encode flag is passed through unchanged to the store.
                ticket = this.registrySecretStore.AddSecret(secret, encode);
            }
            // Callers rely on a non-empty ticket to look the secret up later.
            Contract.Ensures(!String.IsNullOrEmpty(ticket));
            return ticket;
        }

        public string AddTemporarySecret(string secret, bool encode)
        {
            Contract.Requires(secret != null);
            Contract.Assert(this.memorySecretStore != null);
            string ticket = null;
            lock (locker)
            {
                ticket = this.memorySecretStore.AddSecret(secret, encode);
            }
            Contract.Ensures(!String.IsNullOrEmpty(ticket));
            return ticket;
        }
        #endregion
    }
}
