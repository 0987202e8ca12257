/*
 * Exports and imports the secret store to and from a named file by passing the file name straight
 * to a RegistrySecretStore created at construction. Only a non-null name is required here; all
 * file handling is left to that store.
 */
using log4net;
using Evtenia.Management.Data.Common.Dali;
using Evtenia.Management.Security;

namespace Evtenia.Management.Services
{
    /// <summary>
    /// Implements the ISecretStoreExporter interface.
    /// </summary>
    internal sealed class SystemSecretExporter : ISecretStoreExporter
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public SystemSecretExporter()
        {
            registrySecretStore = new RegistrySecretStore();
        }

        /// <summary>
        /// See ISecretStoreExporter.
        /// </summary>
        public void Export(string fileName)
        {
            Contract.Requires(fileName != null);
            registrySecretStore.Export(fileName);
        }

        /// <summary>
        /// See ISecretStoreExporter.
        /// </summary>
        public void Import(string fileName)
        {
            Contract.Requires(fileName != null);
            registrySecretStore.Import(fileName);
        }

        /// <summary>
        /// One store instance serves both directions for the lifetime of the exporter.
        /// </summary>
        private readonly ISecretStore registrySecretStore;

        // Lock.
        private readonly object locker = new object();
    }
}
