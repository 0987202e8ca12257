using Evtenia.Management.Common;
using System.Runtime.InteropServices;

namespace Evtenia.Management.Sddma
{
    /// <summary>
    /// Monitors upate requests.
    /// </summary>
    [Guid("3D1DBB67-75BF-4c50-9F40-34AD8CC9165E")]
    [ComVisible ( true )]
    public interface IUpdateMonitor
    {
        /// <summary>
        /// Starts monitoring the update request by the specified server.
        /// </summary>
        /// <param name="serverIdentityTagArg">The identity tag of the server who is performing the update.</param>
        /// <param name="sendRequestArg">Whether to send a request for the update status.</param>
        void Start ( string serverIdentityTagArg, bool sendRequestArg );

        /// <summary>
        /// Stops monitoring.
        /// </summary>
        void Stop ( );

        /// <summary>
        /// Whether the server is currently updating.
        /// </summary>
        /// <returns>Whether the server is currently updating.</returns>
        bool IsUpdating ( );

        /// <summary>
        /// The result of the last update attempt.
        /// </summary>
        UpdateResult UpdateResult { get; }

        /// <summary>
        /// When <see cref="UpdateResult"/> says that it failed due to some problem related to updating manager policy, <see cref="FailureInfo"/> specifies the detail of the problem.
        /// </summary>
        ITranslatable FailureInfo { get; }
    }
}
