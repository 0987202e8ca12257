/*
 * COM-visible value object for a distribution, identified by DistributionId. It carries a tag set
 * managed by add, remove and clear calls, plus a subscription policy and a target site.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace Evtenia.Management.Sddma
{
    [ComVisible(true), Guid("B9535D3B-6E8C-4764-9D75-9EB54A38F515")]
    public interface IDistribution : IValueObject, IHashableObject, IValidatable
    {
        string DistributionId { get; }

        // distribution tag collection management

        IEnumerable EnumerateTags();

        void AddTag(string tagArg);

        void RemoveTag(string tagArg);

        void RemoveAllTags();

        ISubscriptionPolicy SubscriptionPolicy { get; set; }

        ILocationSpecification TargetSite { get; set; }

        /// <summary>
        /// Read-only, so callers cannot change the system-defined flag through this interface.
        /// </summary>
        bool IsSystemDefined { get; }
    }
}
