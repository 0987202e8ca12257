using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Evtenia.Management.Sddma
{
  public class Distribution : ValueObject, IDistribution
  {
    #region public field
    /// <summary>
    /// The Update Manager's own tag.
    /// </summary>
    public const string UpdateManagerDistributionTag = "EvteniaSUM";
    public const string DownstreamUpdateManagerDistributionTag = "EvteniaDownstreamSUM";
    #endregion

    #region private fields
    private string distributionId;
    private ISubscriptionPolicy policy;
    private ILocationSpecification targetSite;
    private List<string> tags;
    #endregion

    public Distribution(ISubscriptionPolicy policy, ILocationSpecification targetSite)
    {
      Contract.Requires(policy != null);
      Contract.Requires(targetSite != null);

      this.policy = policy;
      this.targetSite = targetSite;
      this.tags = new List<string>();
      // The policy's short tag is the permanent tag and is always the first entry of the list.
      this.tags.Add(policy.ShortTag);
      this.distributionId = Guid.NewGuid().ToString();
    }

    /// <summary>
    /// Checks if the given tag is one of the hidden tags.
    /// </summary>
    public static bool IsHiddenTag(string tag)
    {
      return tag == UpdateManagerDistributionTag ||
             tag == DownstreamUpdateManagerDistributionTag;
    }

    /// <summary>
    /// Checks if the given tag is valid (not reserved).
    /// </summary>
    public static bool IsValidTag(string tag)
    {
      // Tags are 1 to 8 characters of letters, digits, dash, dot or underscore; null input makes
      // IsMatch throw.
      Regex validTagNamePattern = new Regex("^[-._0-9a-zA-Z]{1,8}$");
      // Hidden tags are rejected even when they would match, though both are longer than 8
      // characters anyway.
      return (!IsHiddenTag(tag) && validTagNamePattern.IsMatch(tag));
    }

    /// <summary>
    /// Distribution identity.
    /// </summary>
    public string DistributionId
    {
      get
      {
        Contract.Ensures(!String.IsNullOrEmpty(this.distributionId));
        return this.distributionId;
      }
      set
      {
        Contract.Requires(!String.IsNullOrEmpty(value));
        this.distributionId = value;
      }
    }

    /// <summary>
    /// Enumerates the tags in an unspecified manner. (The first enumerated tag is the permanent one.)
    /// </summary>
    public IEnumerable EnumerateTags()
    {
      foreach (string tag in this.tags)
      {
        Contract.Ensures(!String.IsNullOrEmpty(tag));
        Contract.Ensures(IsValidTag(tag));
        yield return tag;
      }
    }

    /// <summary>
    /// Adds the given tag to the distribution as a non-permanent tag. If the tag is already added this
    /// operation has no effect.
    /// </summary>
    public void AddTag(string tagArg)
    {
      Contract.Requires(!String.IsNullOrEmpty(tagArg));
      if (!IsValidTag(tagArg))
      {
        throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "The tag {0} is invalid or reserved.", tagArg), "tagArg");
      }
      if (!this.tags.Contains(tagArg))
      {
        this.tags.Add(tagArg);
      }
    }

    /// <summary>
    /// Removes the specified non-permanent tag from the distribution. If the tag is not added to the
    /// distribution this operation has no effect. If the tag is the permanent tag this operation is
    /// not allowed and an exception is thrown.
    /// </summary>
    public void RemoveTag(string tagArg)
    {
      Contract.Requires(!String.IsNullOrEmpty(tagArg));
      if (!IsValidTag(tagArg))
      {
        throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "The tag {0} is invalid.", tagArg), "tagArg");
      }
      // The permanent tag is found by comparing with the current policy's short tag.
      if (tagArg == this.policy.ShortTag)
      {
        throw new InvalidOperationException(String.Format(CultureInfo.InvariantCulture, "Cannot remove the permanent tag {0}.", tagArg));
      }
      if (this.tags.Contains(tagArg))
      {
        this.tags.Remove(tagArg);
      }
    }

    /// <summary>
    /// Removes all non-permanent tags from the distribution.
    /// </summary>
    public void RemoveAllTags()
    {
      this.tags.RemoveAll(delegate(string match)
      {
        // Keeps only entries equal to the current policy's short tag.
        return match != this.policy.ShortTag;
      });
    }

    /// <summary>
    /// Gets or sets the subscription policy that defines which software is to be distributed.
    /// </summary>
    public ISubscriptionPolicy SubscriptionPolicy
    {
      get
      {
        Contract.Ensures(this.policy != null);
        return this.policy;
      }
      set
      {
        Contract.Requires(value != null);
        this.policy = value;
        this.tags.RemoveAt(0);
        this.tags.Remove(value.ShortTag);
        this.tags.Insert(0, value.ShortTag);
      }
    }

    /// <summary>
    /// Gets or sets the site to which the distribution is to be delivered.
    /// </summary>
    public ILocationSpecification TargetSite
    {
      get
      {
        Contract.Ensures(this.targetSite != null);
        return this.targetSite;
      }
      set
      {
        Contract.Requires(value != null);
        this.targetSite = value;
      }
    }

    /// <summary>
    /// Gets a flag indicating if the Distribution was defined by the system and is immutable.
    /// </summary>
    public bool IsSystemDefined
    {
      // Derived from the target site on every read, so changing TargetSite can change this flag.
      get { return this.TargetSite.Location.IsDefaultTarget; }
    }

    /// <summary>
    /// Computes the hash for this distribution.
    /// </summary>
    public override Hash GetObjectHash()
    {
      // Tags are hashed in list order, so the same tags added in a different order give a
      // different hash.
      return Hasher.Create().With(this.distributionId).With(this.policy).With(this.targetSite).
        With(new Evtenia.Management.Collections.StringCollection(this.tags)).Digest();
    }
  }
}
