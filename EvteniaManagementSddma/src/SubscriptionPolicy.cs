using System.Collections.Generic;
using Evtenia.Management.DomainInfrastructure;
namespace Evtenia.Management.Sddma
{
    /// <summary>
    /// User defined subscriptions policy.
    /// Contains information about product deployment group.
    /// </summary>
    /// <ExternalDocumentation>
    /// None.
    /// </ExternalDocumentation>
    public class SubscriptionPolicy : Policy, ISubscriptionPolicy
    {
        /// <summary>
        /// Policy type name kept as a string constant alongside PolicyType.ComputerSubscription,
        /// which the base constructor receives.
        /// </summary>
        public const string PolicyTypeString = "SubscriptionPolicy";

        /// <summary>
        /// A word describing the group. (Memo: 4.5MR3 required this to be unique.)
        /// </summary>
        private string shortTag;

        /// <summary>
        /// The subscribed products and versions.
        /// </summary>
        private List<IProductRelease> releases;

        /// <summary>
        /// Gets the name of the policy this policy was copied from.
        /// </summary>
        public string DuplicatedFrom { get; 
            private set;
        }

        #region Creation
        /// <summary>
        /// Creates a new instance of a SubscriptionPolicy class.
        /// </summary>
        /// <param name="name">Name of policy</param>
        /// <param name="shortTag">A short description that must be unique among all SubscriptionPolicies.</param>
        /// <requires>name != null</requires>
        /// <requires>name != ""</requires>
        /// <requires>shortTag != null</requires>
        /// <requires>shortTag != ""</requires>
        /// <!-- ShortTag policies should not be created when the either this.Releases or releasesArg (if
        /// not null) contain different products. -->
        public SubscriptionPolicy(string name, string shortTag)
            : this(name, shortTag, new List<IProductRelease>())
        {
        }

        /// <summary>
        /// Creates a new instance of a SubscriptionPolicy class.
        /// </summary>
        /// <param name="name">Name of policy</param>
        /// <param name="shortTag">A short description that must be unique amopng all SubscriptionPolicies.</param>
        /// <param name="releases">PrductRelease objects to populate the subscription policy.</param>
        /// <requires>name != null</requires>
        /// <requires>name != ""</requires>
        /// <requires>shortTag != null</requires>
        /// <requires>shortTag != ""</requires>
        /// <requires>releases != null</requires>
        /// <!-- ShortTag policies should not be created when the either this.Releases or releasesArg (if
        /// not null) contain different products. -->
        /// <ensures>this.{Releases, ShortTag} != null</ensures>
        public SubscriptionPolicy(string name, string shortTag, IList<IProductRelease> releases)
            : base(name, PolicyType.ComputerSubscription)
        {
            Contract.Requires(!string.IsNullOrEmpty(name));
            Contract.Requires(!string.IsNullOrEmpty(shortTag));
            Contract.Requires(releases != null);

            this.shortTag = shortTag;
            // New policies default to fixed-version rollover; CreateCopy then overrides it with
            // the source policy's value.
            this.fixedRollover = true;
            // The caller's list is copied element by element, so later changes to that list do not
            // reach the policy.
            this.releases = new List<IProductRelease>();

            foreach (IProductRelease release in releases)
            {
                Contract.Requires(release != null);
                this.AddSubscription(release);
            }
        }

        /// <summary>
        /// Creates a copy of a subscription policy using new name and shortTag for the new policy.
        /// </summary>
        /// <param name="policyToCopy">Policy to copy</param>
        /// <param name="name">Name of new policy</param>
        /// <param name="shortTag">A short description that must be unique among all SubscriptionPolicies.</param>
        /// <returns>A copy of the policy</returns>
        /// <requires>policyToCopy != null</requires>
        public static SubscriptionPolicy CreateCopy(ISubscriptionPolicy policyToCopy, string name, string shortTag)
        {
            Contract.Requires(policyToCopy != null);
            Contract.Requires(!string.IsNullOrEmpty(name));
            Contract.Requires(!string.IsNullOrEmpty(shortTag));

            List<IProductRelease> newReleases = new List<IProductRelease>();
            foreach (IProductRelease release in policyToCopy.Subscriptions)
            {
                // Releases are cloned so that the copy and the original can be edited
                // independently.
                newReleases.Add(release.Clone());
            }

            // The object initializer runs after the constructor, so the copied rollover flag
            // replaces the constructor's default of true.
            var newPolicy = new SubscriptionPolicy(name, shortTag, newReleases) { PerformFixedVersionRollover = policyToCopy.PerformFixedVersionRollover, DuplicatedFrom = policyToCopy.Name };
            return newPolicy;
        }
        #endregion Creation

        #region ISubscriptionPolicy
        #region ShortTag property
        /// <summary>
        /// Gets or sets a value indicating the short tag of the policy.
        ///
        /// Which must be unique among all SubscriptionPolicies.)
        /// </summary>
        public string ShortTag
        {
            get
            {
                Contract.Ensures(!string.IsNullOrEmpty(this.shortTag));
                return this.shortTag;
            }
            set
            {
                Contract.Requires(!string.IsNullOrEmpty(value));
                this.shortTag = value;
            }
        } 
        #endregion ShortTag property

        #region PerformFixedVersionRollover property
        private bool fixedRollover;
        /// <summary>
        /// Gets or sets a value indicating whether the
        /// Server should use explicit versions or the simple *-TAG versioning.
        /// </summary> 
        public bool PerformFixedVersionRollover
        {
            get { return this.fixedRollover; }
            set { this.fixedRollover = value; }
        } 
        #endregion PerformFixedVersionRollover property

        /// <summary>
        /// Gets the list of product releases.
        /// </summary>
        public System.Collections.IEnumerable Subscriptions
        {
            // Iterator getter: the releases are enumerated lazily, and changing the policy while a
            // caller is iterating throws.
            get
            {
                Contract.Assert(this.releases != null);
                foreach (IProductRelease release in this.releases)
                {
                    Contract.Ensures(release != null);
                    yield return release;
                }
            }
        }

        /// <summary>
        /// Adds a product release at the end of the Release property.
        /// </summary>
        /// <param name="releaseArg">Product release</param>
        /// <requires>releaseArg != null</requires>
        public void AddSubscription(IProductRelease releaseArg)
        {
            Contract.Requires(releaseArg != null);

            this.releases.Add(releaseArg);
        }
        #endregion

        /// <summary>
        /// Removes a product release from the Release property.
        /// </summary>
        /// <param name="releaseArg">Product release</param>
        /// <requires>Releases.Contains(releaseArg)</requires>
        public void RemoveSubscription(IProductRelease releaseArg)
        {
            Contract.Requires(releaseArg != null);

            // List.Remove compares with Equals and removes only the first match; a release that is
            // not present is ignored.
            this.releases.Remove(releaseArg);
        }

        /// <summary>
        /// Removes all existing product releases.
        /// </summary>        
        public void RemoveAllSubscriptions()
        {
            Contract.Requires(this.releases != null);
           
            this.releases.Clear();
        }

        #region IDomainObject

        /// <summary>
        /// Resets (clears) subscriptions and regenerates the identity (revision id.).
        /// </summary>
        public override void Reset()
        {
            this.RemoveAllSubscriptions();
            // Clearing changes the content, so a new revision id is generated together with it.
            this.RegenerateRevisionId();            
        }        

        /// <summary>
        /// Calculates a Hash from the object properties and its contents.
        /// Two SubscriptionPolicies are considered equal if they they have the same
        /// short tag, release line/versions and that the Policy component is equal.
        /// </summary>
        /// <returns>A new Hash instance representing the content of the object.</returns>
        /// <ensures>result != null</ensures>
        public override Hash GetObjectHash()
        {
            // The release order feeds into the hash, so the same releases in a different order
            // produce a different hash.
            Hasher hasher = Hasher.Create()
                .With(this.shortTag)
                .With(this.fixedRollover);

            Contract.Assert(this.releases != null);
            foreach (IProductRelease release in this.releases)
            {
                Contract.Assert(release != null);
                hasher.With(release);
            }
            
            return Hasher.Combine(hasher.Digest(), base.GetObjectHash());
        }
        #endregion
    }

    public class SubscriptionPolicyFactory : ISubscriptionPolicyFactory
    {
        private readonly ISddmaService service;

        public SubscriptionPolicyFactory(ISddmaService service)
        {
            this.service = service;   
        }

        #region ISubscriptionPolicyFactory Members

        public ISubscriptionPolicy CreateSubscriptionPolicy(string nameArg)
        {
            Contract.Requires(!string.IsNullOrEmpty(nameArg));

            // A null source policy makes CreateDuplicateSubscriptionPolicy copy the repository's
            // default policy.
            return this.CreateDuplicateSubscriptionPolicy(null, nameArg);
        }

        public ISubscriptionPolicy CreateDuplicateSubscriptionPolicy(ISubscriptionPolicy existingPolicyArg, string nameArg)
        {
            Contract.Requires(!string.IsNullOrEmpty(nameArg));

            IUnitOfWork unitOfWork = this.service.CreateUnitOfWork();
            ISubscriptionPolicyRepository policyRepository = this.service.CreateSubscriptionPolicyRepository(unitOfWork);

            ISubscriptionPolicy defaultSubscriptionPolicy = policyRepository.GetDefault();
            // The unit of work is only for reading the default policy and the next short tag and
            // is discarded straight away. Nothing is persisted here, and the returned policy is
            // unsaved.
            string newShortTag = policyRepository.GetNextAvailableShortTag();
            unitOfWork.Discard();

            SubscriptionPolicy newSubscriptionPolicy = SubscriptionPolicy.CreateCopy(existingPolicyArg ?? defaultSubscriptionPolicy, nameArg, newShortTag);
           
            return newSubscriptionPolicy;
        }

        public IProductRelease CreateSubscription(string lineArg, string baseVersionArg, string versionArg, ProductReleaseType typeArg)
        {
            Contract.Requires(!string.IsNullOrEmpty(lineArg));
            Contract.Requires(!string.IsNullOrEmpty(versionArg));            

            return new ProductRelease(lineArg, baseVersionArg, versionArg, typeArg);
        }
        #endregion
    }
}
