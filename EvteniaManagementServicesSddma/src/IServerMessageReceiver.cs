using Evtenia.Management.Protocol.Parser;
using Evtenia.Management.Services.Messaging;
using Endpoint=Evtenia.Management.Endpoint;
using PolicyType=Evtenia.Management.PolicyType;

namespace Evtenia.Management.Services.Sddma{
    /// <summary>
    /// Interface to receive messages from SDDMA servers.
    /// </summary>
    /// <seealso cref="Evtenia.Management.Services.Sddma.ServerMessageReceiver"/>
    internal interface IServerMessageReceiver : IMessageReceiver {
        /// <summary>
        /// Register a callback for status messages about a server.
        /// This includes servers that have reported their progress.
        /// </summary>
        /// <returns>A ticket identifying the registration.</returns>
        string RegisterStatusObserver( string identityTag, StatusHandler callback );

        /// <summary>
        /// Takes the same identity tag and ticket that were used and returned at registration, so
        /// only that one callback is removed.
        /// </summary>
        void UnregisterStatusObserver( string identityTag, string ticket );

        void SendPolicy( Endpoint endpoint, PolicyType policyType);

        /// <summary>
        /// Returns a ticket that is later passed to the callback along with the reply.
        /// </summary>
        string SendRequest(Endpoint endpoint, Request message, DoActionReplyHandler callback);
    }
}
