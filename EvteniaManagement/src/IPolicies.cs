/*
 * Declares a COM-visible operation that sends out the named policies of one type, using the given
 * send mode.
 */
using System.Runtime.InteropServices;
using Evtenia.Management.Collections;

namespace Evtenia.Management
{
    [ComVisible (true)]
    [Guid("838F66FC-93FD-451a-A2E1-4F265FA489DF")]
    public interface IPolicies
    {
        void SendOutPolicies(PolicyType typeArg, IStringCollection policyNamesArg, SendMode sendModeArg);
    }
}
