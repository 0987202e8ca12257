/*
 * Reads predefined subscriptions as releases keyed by string, and maps a distribution tag to a
 * release id.
 */
using System.Collections.Generic;

namespace Evtenia.Management.Sddma
{
    public interface IPredefinedSubscriptionsProvider
    {
        string RegistryKeyAny { get; }

        IDictionary<string, IProductRelease> ReadPredefinedSubscriptions();

        string RetrieveReleaseIdByTag(string distributionTag);
    }
}
