using System.Runtime.InteropServices;
using log4net;
using System.Reflection;
using Evtenia.Management.Nac;
using Evtenia.Management.Services.Com;

namespace Evtenia.Management.Services.Nac
{
    /// <summary>
    /// Exposed nac service used by the RMSDotNet.dll scripting interface.
    /// </summary>
    [ComVisible(true)]
    [Guid("64E50AC0-4EE6-446c-89C3-2BCC73C410EC")]
    public sealed class Service : INacService, INacAgentStatusScript
    {
        /// <summary>
        /// Null until a caller assigns it; both NotInstalled and SetState then only log a warning
        /// and write nothing to the database.
        /// </summary>
        private INacAgentStatusScript nacAgentStatusScript;

        /// <summary>
        /// Internal constructor
        /// </summary>
        internal Service()
        {
        }

        /// <summary>
        /// Gets or sets the NacAgentStatusScript.
        /// </summary>
        /// <value>NacAgentStatusScript.</value>
        public INacAgentStatusScript NacAgentStatusScript
        {
            get { return nacAgentStatusScript; }
            set { nacAgentStatusScript = value; }
        }

        /// <summary>
        /// Sets the state of the nac agent to not installed in the server database
        /// </summary>
        /// <param name="rmsAddressArg">RMS address.</param>
        public void NotInstalled(string rmsAddressArg)
        {
            // A missing script is logged rather than thrown, so a scripting caller never sees an
            // error when no status is recorded.
            if (NacAgentStatusScript != null)
            {
                NacAgentStatusScript.NotInstalled(rmsAddressArg);
            }
            else
            {
                log.Warn("Nac Service has no database script to call, the status will not be set");
            }
        }

        /// <summary>
        /// Sets the state of nac agent in the server database
        /// </summary>
        /// <param name="rmsAddressArg">RMS address.</param>
        /// <param name="statusArg">Status of the nac agent</param>
        /// <param name="versionArg">Version of the nac agent</param>
        public void SetState(string rmsAddressArg, NacStatus statusArg, string versionArg)
        {
            // Same null check as NotInstalled: without a script the state and version are dropped
            // after a warning.
            if (NacAgentStatusScript != null)
            {
                NacAgentStatusScript.SetState(rmsAddressArg, statusArg, versionArg);
            }
            else
            {
                log.Warn("Nac Service has no database script to call, the status will not be set");
            }
        }

        /// <summary>
        /// Declared after the methods but static, so it is initialised before any instance method
        /// can run.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
