using System.Runtime.InteropServices;
using Evtenia.Management.Nac;

namespace Evtenia.Management.Services.Com
{
    /// <summary>
    /// Exposed nac service used by the RMSDotNet.dll scripting interface.
    /// </summary>
    [ComVisible(true)]
    [Guid("C0FAF56E-720D-421b-B960-28924F19D4F5")]
    public interface INacService
    {
        /// <summary>
        /// Gets or sets the NacAgentStatusScript.
        /// </summary>
        /// <value>NacAgentStatusScript.</value>
        INacAgentStatusScript NacAgentStatusScript
        {
            // COM scripting clients assign the status script through this property; the service
            // does nothing useful until it is set.
            get;
            set;
        }
    }
}
