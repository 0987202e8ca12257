using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;

using Evtenia.Management.Collections;
using Evtenia.Management.Common;

namespace Evtenia.Management.Sddma
{
    /// <summary>
    /// COM-visible domain object holding a named release catalogue. Solutions lead to platforms and
    /// product lines, and a solution plus a line gives releases and recommended subscriptions. It
    /// also maps lines to visual and subscription groups, platform tokens to operating-system
    /// numbers, and releases to instances and presentable versions.
    /// </summary>
    [ComVisible(true), Guid("6e7256ca-bbd2-47e2-8f09-fcaa861c3f65")]
    public interface IProductReleasesData : IDomainObject
    {
        /// <summary>
        /// Settable, so the query mode can be changed on an existing catalogue.
        /// </summary>
        QueryMode QueryMode { get; set; }

        string Name { get; }

        /// <summary>
        /// Excluded from COM because ReadOnlyCollection of a type argument is generic.
        /// </summary>
        [ComVisibleAttribute(false)]
        ReadOnlyCollection<IProductInstance> ProductInstances { get; }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
        IStringCollection GetSolutions();

        IStringCollection GetPlatforms(string solutionArg);

        IStringCollection GetProductLines(string solutionArg);

        VisualGroup LookupVisualGroup(string productLineArg);

        SubscriptionGroup LookupSubscriptionGroup(string productLineArg);

        int LookupOperatingSystem(string platformTokenArg);

        string FindHighestPriorityProductInSection(string solutionArg, SubscriptionGroup groupArg);

        string[] FeatureOrder { get; }

        VisualGroup[] VisualGroupOrder { get; }

        IEnumerable GetProductReleases(string solutionArg, string productLineArg);

        IEnumerable GetRecommendedSubscriptions(string solutionArg, string productLineArg);

        ITranslatable LookupPresentableVersion(IProductRelease releaseArg);

        IProductInstance GetProductInstance(IProductRelease releaseArg);

        void Clear();
    }
}
