/*
 * Builds a distribution tying a subscription policy to a target site specification.
 */
using System.Runtime.InteropServices;

namespace Evtenia.Management.Sddma
{
    [Guid("A82A0B47-21BB-460e-9436-48DFA32012A9")]
    [ComVisible(true)]
    public interface IServerSubscriptionPolicyFactory
    {
        IDistribution CreateDistribution(ISubscriptionPolicy policyArg, ILocationSpecification targetSiteArg);
    }
}
