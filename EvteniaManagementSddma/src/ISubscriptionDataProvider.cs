/*
 * Supplies the subscription data object and, for one subscription policy, the servers using it and
 * the locations holding it.
 */
using System.Collections;
using System.Runtime.InteropServices;

namespace Evtenia.Management.Sddma
{
    [Guid("25463E78-2A82-4735-A6B9-7C310D2AD065")]
    [ComVisible(true)]
    public interface ISubscriptionDataProvider
    {
        ISubscriptionData GetSubscriptionData();
        IEnumerable GetServersUsingSubscriptionPolicy(ISubscriptionPolicy subscriptionPolicyArg);
        IEnumerable GetLocationsForSubscriptionPolicy(ISubscriptionPolicy subscriptionPolicyArg);
    }
}
