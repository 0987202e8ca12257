using Evtenia.Management.Common;
using System.Collections;
using System.Runtime.InteropServices;

namespace Evtenia.Management.Sddma
{
    /// <summary>
    /// Associates a update manager subscription with a set of subscriptions that should be updated by the update manager.
    /// </summary>
    [Guid ( "C7C53E20-F03A-4e6e-9C1F-23B84CF687AA" )]
    [ComVisible ( true )]
    public interface ISubscriptionPolicy : IPolicy
    {
        /// <summary>
        /// The policy's unique ID.
        /// </summary>
        new int Id { get; }

        /// <summary>
        /// The policy's unique name.
        /// </summary>
        new string Name { get; set; }

        /// <summary>
        /// The policy's identity tag.
        /// </summary>
        new string IdentityTag { get; }

        /// <summary>
        /// The policy's short tag.
        /// </summary>
        string ShortTag { get; }

        /// <summary>
        /// Whether to roll over to new versions of fixed subscriptions. False means the suffix-text of the line names must match. Defaults to false.
        /// </summary>
        bool PerformFixedVersionRollover { get; set; }

        /// <summary>
        /// The subscriptions which make up the policy.
        /// </summary>
        IEnumerable Subscriptions { get; }

        /// <summary>
        /// Subscriptions has no setter, so the set changes only through these three methods. It is
        /// exposed as a non-generic IEnumerable for COM, and items are added as IProductRelease.
        /// </summary>
        void AddSubscription ( IProductRelease releaseArg );
        void RemoveSubscription ( IProductRelease releaseArg );
        void RemoveAllSubscriptions ( );
    }
}
