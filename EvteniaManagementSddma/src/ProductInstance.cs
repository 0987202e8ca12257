/*
 * Describes an installed product: its line, version, identity tag, platforms, features and roles,
 * the releases it answers to, and any components and resubscriptions added later. The constructor
 * seeds the release list with the base release, labelled by the identity tag. The internal
 * constructor then appends further releases parsed from "base:version" tags. MatchesRelease and
 * LookupLabelForRelease search that list with ProductRelease.AreEquivalentSubscriptions, and the
 * role checks decide whether the product can be subscribed or unsubscribed. GetObjectHash folds in
 * the fields and all three lists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Evtenia.Management.Collections;
using Evtenia.Management.Sddma;

namespace Evtenia.Management.Sddma
{
    public class ProductInstance : IProductInstance
    {
        public ProductInstance(string line, string version, string identityTag, string emlVersion,
            string defaultHomeFolder, string lifestage, IList<string> platforms, IList<string> features, IList<string> roles)
        {
            Contract.Requires(!string.IsNullOrEmpty(line));
            Contract.Requires(!string.IsNullOrEmpty(version));

            this.line = line;
            this.version = version;
            // Optional strings and lists become empty values rather than null, which the getters'
            // non-null contracts depend on.
            this.identityTag = identityTag ?? string.Empty;
            this.emlVersion = emlVersion ?? string.Empty;
            this.defaultHomeFolder = defaultHomeFolder ?? string.Empty;
            this.lifestage = lifestage ?? string.Empty;
            this.platforms = new StringCollection(platforms ?? new string[0]);
            this.features = new StringCollection(features ?? new string[0]);
            this.roles = new StringCollection(roles ?? new string[0]);

            releases = new List<KeyValuePair<IProductRelease, string>>();
            // The first release is the product's own line and version, labelled with the identity
            // tag, so LookupLabelForRelease returns that tag for it.
            releases.Add(new KeyValuePair<IProductRelease, string>(new ProductRelease(this.line, this.version), this.identityTag));
            resubscriptions = new List<IProductRelease>();
            components = new List<IProductInstance>();
        }

        internal ProductInstance(string line, string version, string identityTag, string emlVersion,
            string defaultHomeFolder, string lifestage, IList<string> platforms, IList<string> features, IList<string> releaseTags, IList<string> roles) : this(line, version, identityTag, emlVersion, defaultHomeFolder, lifestage, platforms, features, roles)
        {
            // Each tag must contain a ':', or the [1] index throws; "5.1:5.1.2" adds a release
            // with base version "5.1" and version "5.1.2", and the whole string "5.1:5.1.2"
            // becomes its label.
            foreach (var labeledTag in releaseTags)
            {
                var tagAndLabel = labeledTag.Split(":".ToCharArray());
                AddReleaseTag(tagAndLabel[0], tagAndLabel[1], labeledTag);
            }
        }

        public void AddReleaseTag(string baseVersionArg, string versionArg, string labelArg)
        {
            Contract.Requires(!string.IsNullOrEmpty(versionArg));
            releases.Add(new KeyValuePair<IProductRelease, string>(new ProductRelease(line, baseVersionArg, versionArg), labelArg));
        }

        public void AddComponent(IProductInstance componentArg)
        {
            Contract.Requires(componentArg != null);
            components.Add(componentArg);
        }

        public void AddResubscription(IProductRelease resubscriptionArg)
        {
            Contract.Requires(resubscriptionArg != null);
            resubscriptions.Add(resubscriptionArg);
        }

        internal void ClearResubscriptions()
        {
            resubscriptions.Clear();
        }

        public static Comparison<IProductInstance> CompareByLineAndVersion
        {
            get
            {
                Comparison<IProductInstance> comparison = delegate(IProductInstance instance1, IProductInstance instance2)
                {
                    // Different lines are ordered with culture-sensitive String.Compare, so
                    // versions are only compared within one line.
                    if (instance1.Line != instance2.Line)
                        return String.Compare(instance1.Line, instance2.Line);
                    char[] splitter = { '.' };
                    var version1 = instance1.Version.Split(splitter);
                    var version2 = instance2.Version.Split(splitter);
                    // Parts compare as integers, so "5.2.10" sorts after "5.2.9"; a non-numeric
                    // part is compared as text, and that result is returned at once without
                    // looking at later parts.
                    for (int i = 0; i < version1.Length && i < version2.Length; ++i)
                    {
                        try
                        {
                            int v1 = int.Parse(version1[i]);
                            int v2 = int.Parse(version2[i]);
                            if (v1 == v2)
                                continue;
                            if (v1 < v2)
                                return -1;
                            if (v1 > v2)
                                return 1;
                        }
                        catch (FormatException)
                        {
                            return String.Compare(version1[i], version2[i]);
                        }
                    }
                    // When all shared parts are equal, the version with more parts is greater, so
                    // "5.2" comes before "5.2.0".
                    if (version1.Length > version2.Length)
                        return 1;
                    if (version1.Length < version2.Length)
                        return -1;
                    return 0;
                };
                return comparison;
            }
        }

        public string Line
        {
            get
            {
                Contract.Ensures(!string.IsNullOrEmpty(line));
                return line;
            }
        }

        public string Version
        {
            get
            {
                Contract.Ensures(!string.IsNullOrEmpty(version));
                return version;
            }
        }

        public string IdentityTag
        {
            get
            {
                Contract.Ensures(identityTag != null);
                return identityTag;
            }
        }

        public string EmlVersion
        {
            get
            {
                Contract.Ensures(emlVersion != null);
                return emlVersion;
            }
        }

        public IStringCollection Sets
        {
            get
            {
                // Each read returns a new collection holding the single set "Evtenia".
                return new StringCollection { "Evtenia" }; // hardcoded string
            }
        }

        public IStringCollection Platforms
        {
            get
            {
                Contract.Ensures(platforms != null);
                return platforms;
            }
        }

        public IStringCollection Features
        {
            get
            {
                Contract.Ensures(features != null);
                return features;
            }
        }

        public string LookupLabelForRelease(IProductRelease releaseArg)
        {
			Contract.Requires(releaseArg != null);
			Contract.Requires(MatchesRelease(releaseArg), "This is not one of my releases.");
            // Returns the label of the first equivalent release in insertion order; the
            // precondition requires that such a release exists.
            return releases.Find(pair => ProductRelease.AreEquivalentSubscriptions(pair.Key, releaseArg)).Value;
        }

        public ICollection<IProductRelease> Releases
        {
            get
            {
                // Builds a new list on each read, with the base release first.
                return releases.ConvertAll<IProductRelease>(pair => pair.Key);
            }
        }

        public bool MatchesRelease(IProductRelease releaseArg)
        {
            return releases.Exists(pair => ProductRelease.AreEquivalentSubscriptions(pair.Key, releaseArg));
        }

        public IStringCollection Roles
        {
            get
            {
                Contract.Ensures(roles != null);
                return roles;
            }
        }

		public const string UpdateManagerProductLine = "A845A8B5-6532-4EF1-B19E-1DB2B3CB73D1";
		public const string LifeStageApproved = "APPROVED";
		public const string LifeStageRetiring = "RETIRING";

        public string LifeStage
        {
            get
            {
                Contract.Ensures(lifestage != null);
                return lifestage;
            }
        }

        public IEnumerable Resubscriptions
        {
            get
            {
                Contract.Assert(resubscriptions != null);
                // Items are yielded lazily from the live list, so calling AddResubscription or
                // ClearResubscriptions during an enumeration makes the list enumerator throw.
                foreach (var resubscription in resubscriptions)
                {
                    Contract.Assert(resubscription != null);
                    yield return resubscription;
                }
            }
        }

        public string DefaultHomeFolder
        {
            get
            {
                Contract.Ensures(defaultHomeFolder != null);
                return defaultHomeFolder;
            }
        }

        private bool IsSupportedEncryptionAvailable()
        {
            Contract.Assert(roles != null);
            // Because the bound is compared with <=, the loop checks ENCRYPTION0, ENCRYPTION1 and
            // ENCRYPTION2.
            for (var num = 0; num <= MaxSupportedEncryptionRoleToken; num++)
            {
                if (roles.Contains(string.Format("{0}{1}", EncryptionRoleName, num)))
                {
                    return true;
                }
            }
            return false;
        }

		public bool IsSubscribable
		{
    		get
    		{
    		    Contract.Assert(roles != null);
                // The product is subscribable with the EPS role or with any encryption role, plain
                // or numbered.
                return roles.Contains(EndpointProtectionSecurityRoleName) || roles.Contains(EncryptionRoleName) || IsSupportedEncryptionAvailable();
    		}
		}

		public bool IsUnsubscribable
		{
    		get
    		{
                Contract.Assert(roles != null);
                // The product is unsubscribable only when an encryption role is its sole role:
                // ["ENCRYPTION1"] qualifies, while ["ENCRYPTION", "EPS"] does not.
                return (roles.Contains(EncryptionRoleName) || IsSupportedEncryptionAvailable()) && roles.Count == 1;
    		}
		}

        public IEnumerable Components
        {
            get
            {
                Contract.Assert(components != null);
                // Components are yielded lazily from the live list, so adding one during an
                // enumeration makes the list enumerator throw.
                foreach (var component in components)
                {
                    Contract.Assert(component != null);
                    yield return component;
                }
            }
        }

        public Hash GetObjectHash()
        {
            // identityTag is not hashed directly; it enters through the base release's label in
            // the loop below.
            Hasher result = Hasher.Create()
                .With(line)
                .With(version)
                .With(emlVersion)
                .With(defaultHomeFolder)
                .With(lifestage)
                .With(platforms)
                .With(features)
                .With(roles);
            Contract.Assert(releases != null);
            // Releases, then components, then resubscriptions are fed in list order after the
            // scalar fields and role lists.
            foreach (var release in releases)
            {
                result.With(release.Key).With(release.Value);
            }
            Contract.Assert(components != null);
            foreach (var c in components)
            {
                result.With(c);
            }
            Contract.Assert(resubscriptions != null);
            foreach (var r in resubscriptions)
            {
                result.With(r);
            }
            return result.Digest();
        }

		private const string EndpointProtectionSecurityRoleName = "EPS";
		private const string EncryptionRoleName = "ENCRYPTION";
		/// <summary>
		/// Highest numeric suffix tried for encryption role names.
		/// </summary>
		private const int MaxSupportedEncryptionRoleToken = 2; 

        private readonly string line;
        private readonly string version;
        private readonly string identityTag;
        private readonly string emlVersion;
        private readonly string defaultHomeFolder;
        private readonly IStringCollection platforms;
        private readonly IStringCollection features;
        private readonly IStringCollection roles;
        private readonly string lifestage;
        /// <summary>
        /// Each pair holds a release and the label that LookupLabelForRelease returns for it;
        /// entries are only appended.
        /// </summary>
        private List<KeyValuePair<IProductRelease, string>> releases;
        private List<IProductRelease> resubscriptions;
        private List<IProductInstance> components;
    }
}
