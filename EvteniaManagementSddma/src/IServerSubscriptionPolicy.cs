using Evtenia.Management.Common;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Evtenia.Management.Sddma
{
    /// <summary>
    /// Maintains an association between a managed server and a subscription policy.
    /// </summary>
    [Guid ( "A26E51AF-1F25-4b51-90BF-5AC74F18ABC2" )]
    [ComVisible ( true )]
    public interface IServerSubscriptionPolicy : IServerPolicy
    {
        /// <summary>
        /// The policy's unique ID.
        /// </summary>
        int Id { get; }

        /// <summary>
        /// The policy's name.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// The policy's identity tag.
        /// </summary>
        string IdentityTag { get; }

        /// <summary>
        /// The associated server.
        /// </summary>
        IServer Server { get; }

        /// <summary>
        /// The distributions of subscription policies to local sites that all point to the associated server.
        /// </summary>
        IEnumerable Distributions { get; }
        /// <summary>
        /// Returns a non-generic IEnumerable, as Distributions does, so it stays usable from COM.
        /// Items enter Distributions through AddDistribution, which takes IDistribution.
        /// </summary>
        IEnumerable GetDistributionsBySubscriptionPolicy ( ISubscriptionPolicy subscriptionPolicyArg );

        void AddDistribution ( IDistribution distributionArg );
        void RemoveDistribution ( IDistribution distributionArg );
        void RemoveAllDistributions ( );

        /// <summary>
        /// Guards UpdateManagerSubscription, so check it before reading that property.
        /// </summary>
        bool IsUpdateManagerSubscriptionAvailable { get; }
        IProductRelease UpdateManagerSubscription { get; set; }

        /// <summary>
        /// Generic collections cannot cross COM interop, so this and PredefinedSubscriptions are
        /// hidden from COM clients.
        /// </summary>
        [ComVisible ( false )]
        ICollection<IProductRelease> DownstreamUpdateManagerSubscriptions { get; set; }

        IProductRelease DefaultUpdateManagerSubscription { get; }

        [ComVisible ( false )]
        ICollection<IProductRelease> PredefinedSubscriptions { get; set; }

        /// <summary>
        /// Performs a system wide validation of the server subscription policy.
        /// </summary>
        /// <returns>Zero or more system wide validation errors.</returns>
        new IEnumerable Validate ( );

        /// <summary>
        /// Guards ManagementApplicationSubscription, so check it before reading that property.
        /// </summary>
        bool IsManagementApplicationSubscriptionAvailable { get; }
        IProductRelease ManagementApplicationSubscription { get; set; }
    }
}
