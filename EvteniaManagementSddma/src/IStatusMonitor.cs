using System.Runtime.InteropServices;

namespace Evtenia.Management.Sddma
{
    /// <summary>
    /// Provides updates on servers' statuses.
    /// </summary>
    [Guid ( "06450CEF-9F0E-48c6-B364-821E0E544D92" )]
    [ComVisible ( true )]
    public interface IStatusMonitor
    {
        /// <summary>
        /// Starts monitoring the specified server.
        /// </summary>
        /// <param name="serverIdentityTagArg">The identity tag of the server to be monitored.</param>
        void Start ( string serverIdentityTagArg );

        /// <summary>
        /// Stops monitoring.
        /// </summary>
        void Stop ( );

        /// <summary>
        /// The latest status of the server.
        /// </summary>
        IServerStatus LatestStatus { get; }
    }
}
