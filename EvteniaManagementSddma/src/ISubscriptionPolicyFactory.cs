/*
 * Creates subscription policies, either new from a name or copied from an existing policy under a
 * new name, and builds a subscription from line, versions and release type.
 */
using System.Runtime.InteropServices;

namespace Evtenia.Management.Sddma
{
    [Guid ( "A84A1B8D-87FA-43dc-BB59-320751196FE8" )]
    [ComVisible ( true )]
    public interface ISubscriptionPolicyFactory
    {
        ISubscriptionPolicy CreateSubscriptionPolicy ( string nameArg );

        ISubscriptionPolicy CreateDuplicateSubscriptionPolicy ( ISubscriptionPolicy existingPolicyArg, string nameArg );

        IProductRelease CreateSubscription ( string lineArg, string baseVersionArg, string versionArg, ProductReleaseType typeArg );
    }
}
