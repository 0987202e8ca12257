using System;

using log4net;

using Evtenia.Management.Protocol.Parser;
using Evtenia.Management.Sddma;

namespace Evtenia.Management.Services.Sddma {
    // Defines the types of object that we can watch
    // The flags have been defined so that we can combine them to specify that a user is interested in any particular combination

    [Flags]
    public enum RegChangeNotifyFilter {
        /// <summary>
        /// Each value is a distinct bit so filters combine with bitwise OR, for example Key | Value
        /// gives 5.
        /// </summary>
        Key = 1,                // Watch for changes in the key itself (add/delete) events etc
        Attribute = 2,          // Watch for changes in the attributes of a key (security permissions)
        Value = 4,              // Watch for changes in value data (actual value contents themselves)
        Security = 8,           // Watch for changes in security descriptor only
    }

    internal interface IReceiveNewMetadataAvailableEvents {
        void Handle( NewMetadataAvailable indicator, Endpoint endpoint );
    }

    /// <summary>
    /// Receives the reply for a request sent through SendRequest, matched by the ticket returned
    /// when the request was sent.
    /// </summary>
    public delegate bool DoActionReplyHandler( string ticket, Reply message );

    public interface IMetadataSynchroniser {
        // Send full request to a server (getIdentity)
        void SendRequest( Endpoint endpoint );

        // Send partial request to a server (getIdentity signatureNew="X")
        void SendRequest( Endpoint endpoint, string newSignature );

        // Last time data was received from the SDDMA endpoint.
        DateTime LastReceivedTime { get; }

        MetadataType MetadataType { get; }

        void ClearMetadata();

        void ClearSignature();
    }

    /// <summary>
    /// Called with the ticket returned by RegisterStatusObserver, so a handler registered for
    /// several servers can tell its registrations apart.
    /// </summary>
    public delegate void StatusHandler( string ticket, IServer server, status status );
}
