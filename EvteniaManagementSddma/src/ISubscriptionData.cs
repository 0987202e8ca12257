using System.Runtime.InteropServices;

namespace Evtenia.Management.Sddma
{
    /// <summary>
    /// Contains all the subscription-related data required for subscription-related data-binding.
    /// </summary>
    [Guid ( "CCEF76A2-F4E6-4a03-8A60-98DECF401DB3" )]
    [ComVisible ( true )]
    public interface ISubscriptionData
    {
        /// <summary>
        /// Gets the identity tags for servers using the specified subscription.
        /// </summary>
        /// <param name="subscriptionIdentityTagArg">The identity tag of the subscription in which we are interested.</param>
        /// <returns>The identity tags of the servers using the specified subscription.</returns>
        string[] GetServersUsingSubscription ( string subscriptionIdentityTagArg );

        /// <summary>
        /// Gets the identity tags for subscriptions available in the specified location.
        /// </summary>
        /// <param name="addressArg">The address of the repository Location in which we are interested.</param>
        /// <returns>The identity tags of the subscriptions found in the specified location.</returns>
        string[] GetSubscriptionsByLocation ( string addressArg );

        /// <summary>
        /// Gets a list of the locations where the subscription can be found.
        /// </summary>
        /// <param name="subscriptionIdentityTagArg">The identity tag of the subscription in which we are interested.</param>
        /// <returns>The addresses of the locations containing the specified subscription.</returns>
        string[] GetLocationsForSubscription ( string subscriptionIdentityTagArg );
    }
}
