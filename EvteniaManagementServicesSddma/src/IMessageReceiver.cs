/*
 * Adds endpoint-addressed calls to the messaging receiver: registering a status callback returns a
 * string that UnregisterStatusObserver takes back, and policies and requests are sent to an
 * endpoint, requests with a reply callback.
 */
using Evtenia.Management.Protocol.Parser;
using Evtenia.Management.Services.Messaging;

namespace Evtenia.Management.Services.Sddma
{
    internal interface IMessageReceiver : Evtenia.Management.Services.Messaging.IMessageReceiver
    {
        string RegisterStatusObserver(Evtenia.Management.Endpoint endpoint, StatusHandler callback);
        void UnregisterStatusObserver(Evtenia.Management.Endpoint endpoint, string ticket);
        void SendPolicy(Evtenia.Management.Endpoint endpoint, Evtenia.Management.PolicyType policyType);
        string SendRequest(Evtenia.Management.Endpoint endpoint, Evtenia.Management.Protocol.Parser.Request message, DoActionReplyHandler callback);
    }
}
