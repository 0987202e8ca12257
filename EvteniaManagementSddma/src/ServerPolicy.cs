using System;
using System.Diagnostics.CodeAnalysis;

namespace Evtenia.Management.Sddma
{
  /// <summary>
  /// Abstract superclass for server-specific policies.
  /// </summary>
  public abstract class ServerPolicy : Policy, IServerPolicy
  {
    private readonly IServer server;

    /// <summary>
    /// Constructs a new and complete policy setting with new unique identity in the domain.
    /// </summary>
    protected ServerPolicy(IServer server, PolicyType policyType)
      : this(server, policyType, Guid.NewGuid().ToString(), Guid.NewGuid().ToString())
    {
    }

    /// <summary>
    /// Constructs a policy setting. Only the server and policy type is required, the rest are copied
    /// from the given server. The policy is complete, i.e. it defines all settings and thus does not
    /// require another policy to override defaults.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods")]
    protected ServerPolicy(IServer server, PolicyType policyType, string identityTag, string revisionId)
      : base(server.IdentityTag, policyType, identityTag, revisionId)
    {
      Contract.Requires(server != null);
      Contract.Requires(!String.IsNullOrEmpty(server.IdentityTag));
      this.server = server;
    }

    /// <summary>
    /// Returns the server the policy setting applies to.
    /// </summary>
    public IServer Server
    {
      get
      {
        Contract.Ensures(this.server != null);
        return this.server;
      }
    }

    /// <summary>
    /// Computes the hash for this policy.
    /// </summary>
    public override Hash GetObjectHash()
    {
      // The server's hash is combined with the base policy hash so identical settings for
      // different servers hash differently.
      return Hasher.Combine(Hasher.Create().With(this.server).Digest(), base.GetObjectHash());
    }
  }
}
