using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using Evtenia.Management;
using Evtenia.Management.Security;
using Evtenia.Management.Utils;
using Spring;
using log4net;

namespace Evtenia.Management.Services
{
    /// <summary>
    /// A 'secret' renderer that applies all of the system secret transforms in the right order.
    /// </summary>
    [SuppressMessage("Microsoft.Usage", "CA1816:CallGCSuppressFinalizeCorrectly", Justification="Optimization not needed.")]
    [ComVisible(true)]
    [Guid("3F969758-FEFC-4f77-A8CC-7E0078DBA224")]
    public sealed class SystemSecretRenderer : ISecretRenderer
    {

        private static readonly ILog log = LogManager.GetLogger(typeof(SystemSecretRenderer));
        private Evtenia.Management.Security.ISecretRenderer registrySecretStore;
        private Evtenia.Management.Security.ISecretRenderer memorySecretStore;
        private readonly object locker = new object();

        /// <summary>
        /// A default constructor for Evtenia Management Services
        /// </summary>
        /// <remarks>
        /// We use RegistrySecretStore to transform protected secrets and MemorySecretStore to
        /// transform session secrets.
        /// </remarks>
        public SystemSecretRenderer()
        {
            // Each renderer instance owns its own pair of stores; they are never replaced after
            // construction.
            registrySecretStore = new RegistrySecretStore();
            memorySecretStore = new MemorySecretStore();
        }

        /// <summary>
        /// Transform the protected secrets in the XML.
        /// </summary>
        /// <remarks>
        /// This is done in a two-pass process:
        /// 1. RegistrySecretStore - transform the protected secrets
        /// 2. MemorySecretStore - transform the session secrets
        /// </remarks>
        /// <param name="xmlArg">The XML containing the secrets to be expanded.</param>
        /// <returns>The xml will all secrets expanded</returns>
        public string TransformXml(string xmlArg)
        {
            Contract.Requires(xmlArg != null);

            string renderedText;

            // The lock makes both passes one step, so concurrent callers never interleave their
            // use of the two shared stores.
            lock (locker)
            {
                // Protected secrets are expanded first and session secrets second, so any session
                // secret reference that appears only after the protected pass is still expanded;
                // swapping the two calls changes the output.
                renderedText = registrySecretStore.TransformXml(xmlArg);
                renderedText = memorySecretStore.TransformXml(renderedText);
            }

            Contract.Ensures(renderedText != null);

            return renderedText;
        }

        /// <summary>
        /// Expand all of the secrets present in the supplied text.  Text with no secrets is considered
        /// 'valid' and will be returned as-is.
        /// </summary>
        /// <param name="textArg">The text to be expanded.</param>
        /// <returns>the text with the secrets expanded or the original text if there were no secrets to expand</returns>
        public string Transform(string textArg)
        {
            Contract.Requires(textArg != null);

            string renderedText;
            
            // Held across both passes so the two stores are used by one caller at a time.
            lock (locker)
            {
                // Same order as TransformXml: protected secrets first, then session secrets over
                // that result.
                renderedText = registrySecretStore.Transform(textArg);
                renderedText = memorySecretStore.Transform(renderedText);
            }

            Contract.Ensures(renderedText != null);

            return renderedText;
        }
    }
}
