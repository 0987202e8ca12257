/*
 * COM-visible contract that returns proxy server, port, an authenticate flag, user name and
 * password through five out parameters in one call, with CA1021 suppressed for that.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

namespace Evtenia.Management.Sddma
{
    [ComVisible(true), Guid("24E5AEB2-C283-4152-BFAE-7BA328B9547B")]
    public interface IProxyDetailsProvider
    {
        [SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters")]
        void GetProxyDetails(out string proxyServerArg, out int proxyServerPortArg, 
                             out bool authenticateOnProxyArg, out string proxyServerUserNameArg, out string proxyServerPasswordArg);
    }
}
