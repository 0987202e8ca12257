/*
 * COM-visible contract that tests a connection to an endpoint using a location specification and a
 * timeout in seconds; failure details and cancellation are separate members.
 */
using System;
using System.Runtime.InteropServices;

using Evtenia.Management.Common;

namespace Evtenia.Management.Sddma
{
    [ComVisible(true), Guid("F1F1966A-4F3B-4249-B90B-CB0B294F2688")]
    public interface INetworkConnectionVerifier
    {
        NetworkConnectionVerificationResult VerifyNetworkConnection(string endpointAddressArg, ILocationSpecification locationSpecArg, int timeoutSecondsArg);

        ITranslatable FailureInfo { get; }

        void Cancel();
    }
}
