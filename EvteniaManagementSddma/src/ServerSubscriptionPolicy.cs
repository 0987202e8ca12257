/*
 * Keeps one server's update-manager subscription settings: a list of distributions, each pairing a
 * subscription policy with a target site, plus the update-manager, management-application,
 * downstream and predefined product releases. AddDistribution replaces any distribution with the
 * same policy tag and site address. When a user distribution goes in, it makes sure a
 * system-defined companion exists for that policy. RemoveDistribution drops the companion once no
 * user distribution for the policy remains. Distributions lists system-defined entries first.
 * GetObjectHash folds every collection into a hash combined with the base policy's, and Reset
 * clears everything back to defaults.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Evtenia.Management.Sddma
{
  public class ServerSubscriptionPolicy: ServerPolicy, IServerSubscriptionPolicy
  {
    public const string ManagementApplicationSubscriptionId = "{67EDD28A-F79F-4556-9801-D47B9C7A1817}";
    public const string UpdateManagerSubscriptionId = "{0DCF84C8-1E52-4fc9-8568-9D3D17E5C176}";
    public const string UpdateManagerSubscriptionBaseVersion = "1";

    /// <summary>
    /// Holds system-defined and user distributions together in insertion order; only the
    /// Distributions property groups them.
    /// </summary>
    private List<IDistribution> distributions;
    private IProductRelease updateManagerSubscription;
    private List<IProductRelease> downstreamUpdateManagerSubscriptions;
    
    [SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
    static ServerSubscriptionPolicy()
    {
      // The static field initializer runs before this body, so the shared default object already
      // exists when its id is set here.
      DefaultUpdateManagerSubscriptionObject.ProductReleaseId = UpdateManagerSubscriptionId;
    }

    public ServerSubscriptionPolicy(IServer server)
      : base(server, PolicyType.UpdateManagerSubscription)
    {
      Contract.Requires(server != null);

      distributions = new List<IDistribution>();
      downstreamUpdateManagerSubscriptions = new List<IProductRelease>();
      
      // Must run after the lists are created, because it clears the downstream list.
      InitializeMembers();
    }
    
    public static ServerSubscriptionPolicy CreateDefault(IServer server)
    {
      Contract.Requires(server != null);

      return new ServerSubscriptionPolicy(server);
    }
    
    private void InitializeMembers()
    {
      // Every instance starts with a reference to the same shared default object, not a copy of
      // it.
      updateManagerSubscription = DefaultUpdateManagerSubscriptionObject;
      downstreamUpdateManagerSubscriptions.Clear();
      PredefinedSubscriptions = new List<IProductRelease>();
    }

    /// <summary>
    /// Matching compares the policy's identity tag and the target address, not object identity. Two
    /// distributions for tag X at the same address match even if they are different objects.
    /// </summary>
    private static Predicate<IDistribution> DistributionsMatching(IDistribution other)
    {
      Contract.Requires(other != null);

      return delegate(IDistribution distribution)
      {
        Contract.Requires(distribution != null);

        return ((other.SubscriptionPolicy.IdentityTag == distribution.SubscriptionPolicy.IdentityTag) &&
          other.TargetSite.Location.HasSameAddress(distribution.TargetSite.Location));
      };
    }

    private static Predicate<IDistribution> SystemDefinedDistributionsOf(ISubscriptionPolicy subscriptionPolicy)
    {
      Contract.Requires(subscriptionPolicy != null);

      return delegate(IDistribution distribution)
      {
        Contract.Requires(distribution != null);

        return ((subscriptionPolicy.IdentityTag == distribution.SubscriptionPolicy.IdentityTag) && distribution.IsSystemDefined);
      };
    }

    public IEnumerable Distributions
    {
      get
      {
        // Each group is filtered with FindAll when the loop reaches it, so system-defined entries
        // always come before user ones, whatever order they were added in.
        foreach (IDistribution distribution in distributions.FindAll(delegate(IDistribution match) { return match.IsSystemDefined; }))
        {
          Contract.Ensures(distribution != null);

          yield return distribution;
        }
        
        foreach (IDistribution distribution in distributions.FindAll(delegate(IDistribution match) { return !match.IsSystemDefined; }))
        {
          Contract.Ensures(distribution != null);

          yield return distribution;
        }
      }
    }

    public IEnumerable GetDistributionsBySubscriptionPolicy(ISubscriptionPolicy subscriptionPolicyArg)
    {
      Contract.Requires(subscriptionPolicyArg != null);

      // Goes through Distributions rather than the raw list, so results keep the
      // system-defined-first order.
      foreach (IDistribution distribution in Distributions)
      {
        Contract.Assert(distribution != null);

        if (distribution.SubscriptionPolicy.IdentityTag == subscriptionPolicyArg.IdentityTag)
        {
          Contract.Ensures(distribution != null);

          yield return distribution;
        }
      }
    }

    public void AddDistribution(IDistribution distributionArg)
    {
      Contract.Requires(distributionArg != null);

      List<IBusinessRule> brokenRules = new List<IBusinessRule>();
      // IsValid fills brokenRules. On failure the list is left untouched and the exception is
      // thrown.
      if (!distributionArg.IsValid(brokenRules))
      {
        Contract.Assert(brokenRules.Count > 0);
        throw new GeneralException("Attemping to add an invalid distribution.");
      }
      
      // Removing before adding replaces an existing match, and the new entry ends up at the end of
      // the list.
      distributions.RemoveAll(DistributionsMatching(distributionArg));
      distributions.Add(distributionArg);
      
      if (!distributionArg.IsSystemDefined)
      {
        if (!distributions.Exists(SystemDefinedDistributionsOf(distributionArg.SubscriptionPolicy)))
        {
          // The companion uses the server's default target site, and it is created only once per
          // policy.
          distributions.Add(new Distribution(distributionArg.SubscriptionPolicy, TargetSite.CreateDefault(Server)));
        }
      }

      return;
    }

    public void RemoveDistribution(IDistribution distributionArg)
    {
      Contract.Requires(distributionArg != null);

      // Removal matches by tag and address, so any distribution equal in those terms removes the
      // stored one.
      distributions.RemoveAll(DistributionsMatching(distributionArg));
      // Removing a user distribution also drops the system-defined companion for its policy once
      // no other user distributions for that policy remain.
      if (!distributionArg.IsSystemDefined && !distributions.Exists(delegate(IDistribution remaining)
        {
          return ((remaining.SubscriptionPolicy.IdentityTag == distributionArg.SubscriptionPolicy.IdentityTag) && !remaining.IsSystemDefined);
        }))
      {
        distributions.RemoveAll(SystemDefinedDistributionsOf(distributionArg.SubscriptionPolicy));
      }
      return;
    }

    public void RemoveAllDistributions()
    {
      // Drops the system-defined companions too; Reset pairs this with restoring the default
      // members.
      distributions.Clear();
    }

    public bool IsUpdateManagerSubscriptionAvailable
    {
      get
      {
        // False only after the setter has been given null.
        return (updateManagerSubscription != null);
      }
    }

    public IProductRelease UpdateManagerSubscription
    {
      get
      {
        return updateManagerSubscription;
      }
      set
      {
        // Null is accepted and clears the subscription. A non-null value must be on the same line
        // as the default release.
        if (value != null)
        {
          Contract.Requires(value.Line == "A845A8B5-6532-4EF1-B19E-1DB2B3CB73D1");
        }
        updateManagerSubscription = value;
      }
    }

    public bool IsManagementApplicationSubscriptionAvailable
    {
      get
      {
        return (ManagementApplicationSubscription != null);
      }
    }

    public IProductRelease ManagementApplicationSubscription { get; set; }

    public ICollection<IProductRelease> DownstreamUpdateManagerSubscriptions
    {
      get
      {
        Contract.Ensures(downstreamUpdateManagerSubscriptions != null);

        return downstreamUpdateManagerSubscriptions;
      }
      set
      {
        Contract.Requires(value != null);
        // Each release must carry the same line as the default release.
        Contract.Requires(new List<IProductRelease>(value).TrueForAll(delegate(IProductRelease release)
          { 
            return release.Line == "A845A8B5-6532-4EF1-B19E-1DB2B3CB73D1"; 
          }));

        // The contents are copied into the existing list, so callers holding the getter's
        // collection keep seeing the current set.
        downstreamUpdateManagerSubscriptions.Clear();
        downstreamUpdateManagerSubscriptions.AddRange(value);
      }
    }

    public IProductRelease DefaultUpdateManagerSubscription
    {
      get 
      { 
        return DefaultUpdateManagerSubscriptionObject; 
      }
    }

    ///<summary>
    /// Gets or Sets Predefined Subscriptions
    ///</summary>
    public ICollection<IProductRelease> PredefinedSubscriptions
    {
      // The setter stores the caller's collection as given, without copying it.
      get { return predefinedSubscriptions; }
      set { predefinedSubscriptions = value; }
    }

    public override void Reset()
    {
      // Order matters: distributions are cleared first, then defaults are restored, then a new
      // revision id marks the change.
      RemoveAllDistributions();
      InitializeMembers();
      RegenerateRevisionId();
    }

    public override Hash GetObjectHash()
    {
      // Values are hashed in a fixed order: the update-manager subscription, then predefined,
      // distributions in stored order, and downstream releases. Reordering the steps or the lists
      // changes the hash. ManagementApplicationSubscription is not fed in.
      Hasher hasher = Hasher.Create().With(updateManagerSubscription);

      foreach (IProductRelease productSubscription in PredefinedSubscriptions)
      {
        hasher.With(productSubscription);
      }

      Contract.Assert(distributions != null);
      foreach (IDistribution distribution in distributions)
      {
        hasher.With(distribution);
      }
      
      foreach(IProductRelease productRelease in downstreamUpdateManagerSubscriptions)
      {
        hasher.With(productRelease);
      }

      return Hasher.Combine(hasher.Digest(), base.GetObjectHash());
    }

    ICollection<IProductRelease> predefinedSubscriptions;
    /// <summary>
    /// Shared default release with base version "1"; its ProductReleaseId is filled in by the
    /// static constructor.
    /// </summary>
    private static readonly ProductRelease DefaultUpdateManagerSubscriptionObject = new ProductRelease("A845A8B5-6532-4EF1-B19E-1DB2B3CB73D1", UpdateManagerSubscriptionBaseVersion, "RECOMMENDED");
  }

  /// <summary>
  /// Stateless factory that builds Distribution objects for callers holding only the interface.
  /// </summary>
  public class ServerSubscriptionPolicyFactory : IServerSubscriptionPolicyFactory
  {
    public ServerSubscriptionPolicyFactory()
    { }

    public IDistribution CreateDistribution(ISubscriptionPolicy policyArg, ILocationSpecification targetSiteArg)
    {
      Contract.Requires(policyArg != null);
      Contract.Requires(targetSiteArg != null);

      return new Distribution(policyArg, targetSiteArg);
    }
  }
}
