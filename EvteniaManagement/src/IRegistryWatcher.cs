using System;
using System.ComponentModel;
using System.IO;
using System.Security.Permissions;


namespace Evtenia.Management
{
    # region IRegistryWatcher interface
    /// <summary>  Component that notifies if something changed in the registry</summary>
    /// <remarks>  June 3, 2004 </remarks>
	public interface IRegistryWatcher
    {
        /// <summary>  Occurs when the watcher is unable to monitor the last key</summary>
        /// <remarks>  June 3, 2004 </remarks>
        event ErrorEventHandler Error;

        /// <summary>  Occurs when something was successfully changed in the registry </summary>
        /// <remarks>  June 3, 2004 </remarks>
        event EventHandler RegChanged;

        /// <summary>  Set to true if the component is monitoring the registry </summary>
        /// <remarks>  June 3, 2004 </remarks>
        bool IsMonitoring { get; }


        /// <summary>  Releases the unmanaged resources used by the component</summary>
        /// <remarks>  June 3, 2004 </remarks>
        void Dispose();

        /// <summary>  Starts the tracking mechanism  </summary>
        /// <remarks>  June 3, 2004 </remarks>
        void Start();

        /// <summary>  Stops the component from watching the registry </summary>
        /// <remarks>  June 3, 2004 </remarks>
        void Stop();

    }
    # endregion
}
