using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Evtenia.Management.Collections;
using Evtenia.Management.Common;
using Evtenia.Management.Protocol;
using Evtenia.Management.Protocol.Parser;

namespace Evtenia.Management.Sddma
{
    public class ProductReleasesData: DomainObject, IProductReleasesData
    {
        /// <summary>
        /// This specifier means that the latest release in whatever context the
        /// specifier is used in is wanted.  For example, if this specifier is used
        /// in the context to find the subscription that should be updated to.
        /// </summary>
        public const string LatestReleaseVersionSpecifier = "LATEST";

        /// <summary>
        /// This specifier means that the recommended release in whatever context
        /// the specifier is used in is wanted.  For example, if this specifier is
        /// used in the context to find the subscription that should be updated to.
        /// </summary>
        public const string RecommendedReleaseVersionSpecifier = "RECOMMENDED";

        /// <summary>
        /// This specifier means that the oldest release in whatever context
        /// the specifier is used in is wanted.  For example, if this specifier is
        /// used in the context to find the subscription that should updated to.
        /// This should map to the recommended release.
        /// </summary>
        public const string OldestReleaseVersionSpecifier = "OLDEST";

        /// <summary>
        /// This specifier means that the previous release than the one we have
        /// subscribed in whatever context
        /// the specifier is used in is wanted.
        /// </summary>
        public const string PreviousReleaseVersionSpecifier = "PREVIOUS";

        public const string DataSourceNamePrefix = "ProductReleaseData/";
        public const string CurrentProductReleaseDataName = "Current";
        public const string PreviousProductReleaseDataName = "Previous";

        /// <summary>
        /// This parses an enum value with a given type from the given string.  It
        /// takes the fallback path of returning the default (first) enum value if
        /// parsing fails.
        /// </summary>
        private static T ParseEnum<T>(string s)
        {
            try
            {
                // Parse is case sensitive here, and an unknown name falls back to the first
                // declared enum value rather than failing the static constructor. A null string
                // raises ArgumentNullException, which is an ArgumentException, so it takes the
                // same fallback.
                return (T)Enum.Parse(typeof(T), s);
            }
            catch (ArgumentException)
            {
                // we just return the default value in the instance that this fails
                return (T)Enum.GetValues(typeof(T)).GetValue(0);
            }
        }

        [SuppressMessage("Microsoft.Performance",
                         "CA1810:InitializeReferenceTypeStaticFieldsInline")]
        static ProductReleasesData()
        {
            // initialise ancilliary product data to an empty structure
            ancillaryProductData = new Dictionary<string, ProductLineData>();

            // attempt to parse contents of the ancillary 
            // product data from an embedded XML document
            Assembly thisAssembly = Assembly.GetExecutingAssembly();
            // The manifest resource name is built from the assembly simple name, the part before
            // the first comma of the full name.
            string shortAssemblyName = thisAssembly.FullName.Split(',')[0];
            string manifestName = shortAssemblyName +
                ".AncillaryProductData.xml";

            using (Stream stream = thisAssembly.GetManifestResourceStream(manifestName))
            {
                // A missing embedded resource stops the type from initialising at all, and every
                // later use of the class fails.
                Contract.Assert(stream != null);

                SddmaScribe<AncillaryProductData> scribe =
                    new SddmaScribe<AncillaryProductData>(Encoding.UTF8);

                AncillaryProductData data = scribe.FromXml(stream);

                // populate product lines
                ancillaryProductData = data.productLines.ToDictionary(
                    product => NormaliseProductLine(product.id),
                    product => new ProductLineData(
                        ParseEnum<VisualGroup>(product.visualGroup),
                        ParseEnum<SubscriptionGroup>(product.subscriptionGroup)));

                // populate display order
                featureOrder = data.features.order.Split(
                    " ".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

                // populate screen order
                visualGroupOrder = data.visualGroups.order.Split(
                    " ".ToCharArray(), StringSplitOptions.RemoveEmptyEntries).
                    Select(s => ParseEnum<VisualGroup>(s)).ToArray();

                // populate platform token map
                platformTokenMap =
                    data.platforms.ToDictionary(
                        line => line.token,
                        line => line.osCode);

                // populate priority product lines
                productLinePriority = data.productLines
                    .Where(mapping => 
                        mapping.subscriptionGroup != null && 
                        mapping.subscriptionPrioritySpecified)
                    .GroupBy(
                        mapping => ParseEnum<SubscriptionGroup>(mapping.subscriptionGroup),
                        mapping => new KeyValuePair<int, string>(mapping.subscriptionPriority,
                                                                 NormaliseProductLine(mapping.id)))
                    .ToDictionary(
                        grouping => grouping.Key,
                        grouping => grouping.OrderBy(assoc => assoc.Key)
                                        .Select(assoc => assoc.Value)
                                        .ToArray());
            }
        }

        public ProductReleasesData(string name, IEnumerable<ProductInstance> products)
        {
            // Only the two fixed names are accepted, and IsCurrent relies on this to tell the
            // current data from the previous data.
            Contract.Requires(name == CurrentProductReleaseDataName ||
                              name == PreviousProductReleaseDataName);
            Contract.Requires(products != null);
            Contract.Requires(!string.IsNullOrEmpty(name));

            this.products = new List<IProductInstance>();
            SetProductInstances(products);
            queryMode = QueryMode.ShowOnlySubscribable;
            this.name = name;
        }

        public ProductReleasesData(string name) : this(name, new List<ProductInstance>()) { }

        public void SetProductInstances(IEnumerable<ProductInstance> newInstances)
        {
            Contract.Requires(newInstances != null);

            // This replaces the list rather than appending to it, and it holds the same
            // ProductInstance references it is given.
            products.Clear();
            foreach (ProductInstance instance in newInstances)
            {
                Contract.Assert(instance != null);
                products.Add(instance);
            }
        }

        static private string GetKeyToCompareProductReleasesByVersion(IProductRelease productRelease)
        {

            Contract.Requires(productRelease != null);

            // maximum size of an integer in string form
            int numPlaces = int.MaxValue.ToString(
                CultureInfo.InvariantCulture).Length;

            // version string has maximum ~20 digit place, fixed length
            // number of places
            int keyLength = 20 * numPlaces;

            // check for empty/null version
            string version = String.Empty;
            if (productRelease.Type == ProductReleaseType.Generic)
            {
                if (string.IsNullOrEmpty(productRelease.BaseVersion))
                {
                    // A generic release without a base version gets an all-nines key, the largest
                    // possible, so it sorts as newest.
                    return String.Empty.PadLeft(keyLength, '9');
                }
                version = productRelease.BaseVersion;
            }
            else
            {
                Contract.Assert(productRelease.Type == ProductReleaseType.Absolute);
                version = productRelease.Version;
            }
            Contract.Assert(!string.IsNullOrEmpty(version));

            // parse version string; describe parts that could not be parsed!
            string[] versionParts = version.Split('.');

            // Versions with more than 20 dot-separated parts break the fixed key length.
            Contract.Requires(versionParts.Length <= 20,
                                "Version supplied is too long!");

            StringBuilder key = new StringBuilder();
            for (int i = 0; i < 20; i++)
            {
                try
                {
                    if (i < versionParts.Length)
                    {
                        // Each part is re-emitted as an invariant integer and left padded to the
                        // width of int.MaxValue (10 digits), so an ordinal string compare gives
                        // numeric order: "9" becomes 0000000009 and sorts below "10" as
                        // 0000000010. A leading-zero part like "007" is rewritten as 7.
                        key.Append(int.Parse(versionParts[i],
                            CultureInfo.InvariantCulture).ToString(
                            CultureInfo.InvariantCulture).PadLeft(numPlaces, '0'));
                    }
                    else
                    {
                        if (productRelease.Type == ProductReleaseType.Absolute)
                        {
                            key.Append(String.Empty.PadLeft(numPlaces, '0'));
                        }
                        else
                        {
                            Contract.Assert(productRelease.Type == ProductReleaseType.Generic);
                            // Missing parts of a generic release pad with nines and those of an
                            // absolute release with zeros, so generic 10.0 (10, 0, 999...) sorts
                            // above every absolute 10.0.x. For example, with a 10-digit field,
                            // absolute "10.0" becomes 0000000010 0000000000 followed by 18 zero
                            // fields.
                            key.Append(String.Empty.PadLeft(numPlaces, '9'));
                        }
                    }
                }
                catch (FormatException)
                {
                    throw new InvalidOperationException(String.Format(
                        CultureInfo.InvariantCulture,
                        "Found invalid version {0}.",
                        version));
                }
                catch (OverflowException)
                {
                    throw new InvalidOperationException(String.Format(
                        CultureInfo.InvariantCulture,
                        "Found invalid version {0}.",
                        version));
                }
            }

            string result = key.ToString();
            Contract.Assert(result.Length == keyLength);
            Contract.Ensures(!string.IsNullOrEmpty(result));
            return result;
        }

        public bool IsCurrent
        {
            get { return Name == CurrentProductReleaseDataName; }
        }

        /// <summary>
        /// The entry point for product instance queries.
        /// </summary>
        private void ForMatchingProductDo(
            Predicate<IProductInstance> predicate, Action<IProductInstance> action)
        {
            Contract.Assert(ProductInstances != null);

            foreach (IProductInstance instance in ProductInstances)
            {
                Contract.Assert(instance != null);

                // optimisation: skip non-subscribable unless
                // in "show all" mode
                if (queryMode == QueryMode.ShowOnlySubscribable &&
                    !instance.IsSubscribable)
                {
                    continue;
                }

                if (predicate(instance))
                {
                    action(instance);
                }
            }
        }

        private delegate IEnumerable SequencePicker(IProductInstance x);

        private IStringCollection ForMatchingProductAccumulate(
            Predicate<IProductInstance> predicate, SequencePicker action)
        {
            List<string> result = new List<string>();

            ForMatchingProductDo(predicate, instance => {
                Contract.Assert(instance != null);

                foreach (string token in action(instance))
                {
                    Contract.Assert(token != null);

                    // Tokens are kept in first-seen order with duplicates dropped. Contains makes
                    // this quadratic in the number of distinct tokens.
                    if (!result.Contains(token)) result.Add(token);
                }
            });

            return new StringCollection(result);
        }

        private static bool Matches(
            IProductInstance instance, string solution, string productLine)
        {
            return instance.Sets.Contains(solution) &&
                   instance.Line == productLine;
        }

        static private bool IsPreferredRelease(IProductRelease release)
        {
            Contract.Assert(release != null);
            Contract.Assert(!string.IsNullOrEmpty(release.Line));

            // determine if the release is the "preferred" release.  look
            // up the product line for this release and check that the
            // subscription group is ES.  note that the product line line
            // in the protocol is upercase delimited whereas the ancillary product
            // data is lowercase undelimited; careful of this when doing lookups
            //
            // the preferred release should get placed at the top of the list (in reverse
            // sorted order that would put it at the bottom so this logic is sensitive
            // to the orientation of the sorted output.)
            // the best way to tell if a release is the preferred release (subscription
            // group = ES and version = 10.0)

            String preferredLine = NormaliseProductLine(release.Line);
            // Product lines are compared only after NormaliseProductLine, because protocol lines
            // are uppercase and delimited while the embedded data is lowercase and undelimited. A
            // line missing from the embedded data is never preferred.
            return release.BaseVersion == "10.0" &&
                   release.Version == RecommendedReleaseVersionSpecifier &&
                   ancillaryProductData.ContainsKey(preferredLine) &&
                   ancillaryProductData[preferredLine].SubscriptionGroup == SubscriptionGroup.Falcon;
        }

        static private Comparison<IProductRelease> GetCompareProductReleases(
            bool preferredToTop)
        {
            return delegate(IProductRelease release1, IProductRelease release2)
            {
                // if the product lines are different, sort in order of ascending
                // product line string
                if (release1.Line != release2.Line)
                    return string.Compare(release1.Line, release2.Line);

                if (preferredToTop)
                {
                    // if preferred to top is true it means that the sort was intended
                    // for a non-upgrade widget where the preferred version should
                    // be floated to the top.  We consider a preferred version to be one
                    // for product line = ES, version = RECOMMENDED and base version = 10.0.
                    if (IsPreferredRelease(release1))
                    {
                        // Returning 1 makes the preferred release compare greater; after the
                        // descending reversal in GetProductReleases it lands at the top. If both
                        // releases are preferred, the first one always wins, so the comparison is
                        // not symmetric for that pair.
                        return 1;
                    }
                    if (IsPreferredRelease(release2))
                    {
                        return -1;
                    }
                }

                // sorting by key, we make sure the lengths are the same always,
                // and the version can be represented easily
                string key1 = GetKeyToCompareProductReleasesByVersion(release1);
                string key2 = GetKeyToCompareProductReleasesByVersion(release2);

                // if the key1 differs from key2 just compare the keys or one of the
                // releases is absolute and the other generic so compare at once
                if (release1.Type == ProductReleaseType.Generic ||
                    release2.Type == ProductReleaseType.Generic ||
                    key1 != key2)
                {
                    return string.Compare(key1, key2);
                }

                // check for all special tokens -- it probably only makes sense to
                // put recommended/latest, but at least we can figure out what's best
                List<string> specialVersionSpecifiers = new List<string>
                {
                    OldestReleaseVersionSpecifier,        // standard oldest/recommended
                    (string)null,                         // latest
                    PreviousReleaseVersionSpecifier,      // previous to current release we have subscribed to
                    RecommendedReleaseVersionSpecifier    // recommended
                };

                // work out the indicies of the special tokens
                int specialIndex = specialVersionSpecifiers.IndexOf(null);
                int firstIndex = specialVersionSpecifiers.IndexOf(release1.Version);
                int secondIndex = specialVersionSpecifiers.IndexOf(release2.Version);

                // Neither version is a listed token, so ordinary string ordering of the versions
                // decides.
                if (firstIndex == -1 && secondIndex == -1)
                {
                    return string.Compare(release1.Version, release2.Version);
                }
                else if (firstIndex != -1 && secondIndex != -1)
                {
                    return firstIndex.CompareTo(secondIndex);
                }
                else if (firstIndex == -1)
                {
                    // null is latest
                    return specialIndex.CompareTo(secondIndex);
                }
                else if (secondIndex == -1)
                {
                    // empty version is latest
                    return firstIndex.CompareTo(specialIndex);
                }
                else
                {
                    Contract.Assert(false, "Unexpected code execution.");
                    return 0;
                }
            };
        }

        public QueryMode QueryMode
        {
            get { return queryMode; }
            set { queryMode = value; }
        }

        public string Name
        {
            get
            {
                Contract.Ensures(!string.IsNullOrEmpty(name));
                return name;
            }
        }

        public ReadOnlyCollection<IProductInstance> ProductInstances
        {
            get { return products.AsReadOnly(); }
        }

        public IStringCollection GetSolutions()
        {
            return ForMatchingProductAccumulate(
                instance => true,
                instance => instance.Sets);
        }

        public IStringCollection GetPlatforms(string solutionArg)
        {
            Contract.Requires(!string.IsNullOrEmpty(solutionArg));
            return ForMatchingProductAccumulate(
                instance => instance.Sets.Contains(solutionArg),
                instance => instance.Platforms);
        }

        public IStringCollection GetProductLines(string solutionArg)
        {
            Contract.Requires(!string.IsNullOrEmpty(solutionArg));
            return ForMatchingProductAccumulate(
                instance => instance.Sets.Contains(solutionArg),
                instance => new string[] { instance.Line });
        }

        public VisualGroup LookupVisualGroup(string productLineArg)
        {
            string alg = NormaliseProductLine(productLineArg);
            return ancillaryProductData.ContainsKey(alg) ?
                ancillaryProductData[alg].VisualGroup :
                VisualGroup.Other;
        }

        public SubscriptionGroup LookupSubscriptionGroup(string productLineArg)
        {
            string alg = NormaliseProductLine(productLineArg);
            return ancillaryProductData.ContainsKey(alg) ?
                ancillaryProductData[alg].SubscriptionGroup :
                SubscriptionGroup.Other;
        }

        public int LookupOperatingSystem(string platformToken)
        {
            // An unknown platform token maps to 0.
            return 
                platformTokenMap.ContainsKey(platformToken) ?
                platformTokenMap[platformToken] :
                0;
        }

        public string FindHighestPriorityProductInSection(string solution, SubscriptionGroup group)
        {
            // special case: we return the empty string if we ask for the product
            // lines of an unknown subscription group
            if (!productLinePriority.ContainsKey(group)) return string.Empty;

            // we know we actually have some stuff to look up: look up the priorities
            // of all of the products and sort them accordingly; we assume there
            // are no duplicate priorities in the product data, else
            // this will fail hideously
            IGrouping<int, string> grouped = ProductInstances
                .Where(instance => (QueryMode == QueryMode.ShowAll || instance.IsSubscribable) &&
                                   instance.Sets.Contains(solution))
                .ToLookup(
                    instance => Array.IndexOf(productLinePriority[group],
                                              NormaliseProductLine(instance.Line)),
                    instance => instance.Line)
                .Where(pair => pair.Key != -1)
                .OrderBy(pair => pair.Key)
                .FirstOrDefault();

            // take first of the ordering that we find, if it exists
            return grouped != null ?
                (grouped.FirstOrDefault() ?? string.Empty) :
                string.Empty;
        }

        public string[] FeatureOrder
        {
            get
            {
                // Clones are returned so that callers cannot reorder the shared static arrays.
                return (string[])featureOrder.Clone();
            }
        }

        public VisualGroup[] VisualGroupOrder
        {
            get
            {
                return (VisualGroup[])visualGroupOrder.Clone();
            }
        }

        public IEnumerable GetProductReleases(string solutionArg, string productLineArg)
        {
            return GetProductReleases(solutionArg, productLineArg, false);
        }

        private IEnumerable GetProductReleases(
            string solutionArg, string productLineArg, bool preferredToTop)
        {
            List<IProductRelease> releases = new List<IProductRelease>();
            Contract.Requires(!string.IsNullOrEmpty(solutionArg));
            Contract.Requires(!string.IsNullOrEmpty(productLineArg));
            ForMatchingProductDo(
                instance => Matches(instance, solutionArg, productLineArg),
                instance => {
                    Contract.Assert(instance != null);
                    foreach (IProductRelease release in instance.Releases)
                    {
                        Contract.Assert(release != null);
                        releases.Add(release);
                    }
                });
            Contract.Assert(releases != null);
            releases.Sort(GetCompareProductReleases(preferredToTop));
            // Sort is ascending and Reverse flips it, so callers get releases newest first; a
            // preferred release that compares greater ascending therefore ends up first. Removing
            // the Reverse would push it to the bottom.
            releases.Reverse();
            foreach(IProductRelease release in releases)
            {
                Contract.Ensures(release != null);
                yield return release;
            }
        }

        public IEnumerable GetRecommendedSubscriptions(
            string solutionArg, string productLineArg)
        {
            Contract.Requires(!String.IsNullOrEmpty(solutionArg));
            Contract.Requires(!String.IsNullOrEmpty(productLineArg));

            foreach (IProductRelease release in GetProductReleases(
                solutionArg, productLineArg, true))
            {
                Contract.Assert(release != null);
                // Version matching is case-insensitive here, although the preferred-release check
                // elsewhere matches RECOMMENDED exactly.
                if (release.Type == ProductReleaseType.Generic &&
                    0 == string.Compare(release.Version, RecommendedReleaseVersionSpecifier, true))
                {
                    yield return release;
                }
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods")]
        public ITranslatable LookupPresentableVersion(IProductRelease releaseArg)
        {
            Contract.Requires(releaseArg != null);
            IProductInstance instance = GetProductInstance(releaseArg);
            if (instance == null) return null;

            return new TranslatableEntity(
                instance.LookupLabelForRelease(releaseArg),
                releaseArg.Type == ProductReleaseType.Generic ? "Name" : "ReleaseTags");
        }

        public IProductInstance GetProductInstance(IProductRelease releaseArg)
        {
            Contract.Requires(releaseArg != null);
            IProductInstance result = null;
            ForMatchingProductDo(
                instance => instance.MatchesRelease(releaseArg),
                (IProductInstance instance) => {
                    // This expects at most one visible instance to match a release; when none
                    // match, the result is null.
                    Contract.Assert(result == null);
                    result = instance;
                });
            return result;
        }

        public void Clear()
        {
            products.Clear();
        }

        public override Hash GetObjectHash()
        {
            Hasher hasher = Hasher.Create();
            Contract.Assert(products != null);
            foreach (IProductInstance product in products)
            {
                Contract.Assert(product != null);
                hasher.With(product);
            }
            return hasher.Digest();
        }

        private List<IProductInstance> products;
        private QueryMode queryMode;
        private string name;

        // list of product line mappings.  contains only mappings for
        // subscription groups
        private static readonly
            Dictionary<SubscriptionGroup, string[]> productLinePriority;

        // reflected ancillary product data
        private static readonly
            Dictionary<string, ProductLineData> ancillaryProductData;

        // maps platform tokens onto platform identifiers (operating systems)
        private static readonly Dictionary<string, int> platformTokenMap;
        
        // maps features onto an order for display intended for the preferences
        // page
        private static readonly string[] featureOrder;

        // maps visual groups onto an order for rendering on the upgrade page
        private static readonly VisualGroup[] visualGroupOrder;

        // helper function - for any given product line
        // this normalises it to always be lowercase and always
        // have no "{}"s or "-"s in it, so that it can be uniquely
        // and reliably looked up
        private static string NormaliseProductLine(string productLine)
        {
            // Lookups must go through this normaliser on both sides: for example, "{AB-C}" and
            // "abc" map to the same key. A null line throws NullReferenceException.
            return productLine.Replace("{",        string.Empty)
                              .Replace("}",        string.Empty)
                              .Replace("-",        string.Empty)
                              .ToLower(CultureInfo.InvariantCulture);
        }
    }
}
