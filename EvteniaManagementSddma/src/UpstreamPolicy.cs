using System;
using System.Collections.Generic;
using System.IO;

namespace Evtenia.Management.Sddma
{
    /// <summary>
    /// This class encapsulates how a Server will retrieve Updates from its parent in the SDDMA protocol.
    /// A Server may only have one or no UpstreamPolicies: either it retrieves Updates from its Parent,
    /// or it cannot retrieve them at all (a root node for Orphan Servers).
    /// This policy also contains a list of sources with different priorities to be used for upstream retrieval.
    /// </summary>
    public class UpstreamPolicy : ServerPolicy, IUpstreamPolicy
    {
        #region Members

        private List<ILocationSpecification> sources;
        
        #endregion

        #region Construction

        /// <summary>
        /// The sources list is ordered; a source's index is its priority, with 0 first.
        /// </summary>
        public UpstreamPolicy(IServer server) :
            base(server, PolicyType.UpdateManagerUpstream)
        {            
            Contract.Requires(server != null);
            sources = new List<ILocationSpecification>();
        }

        /// <summary>
        /// Constructs an UpstreamPolicy.
        /// No default sources are populated.
        /// </summary>
        /// <returns></returns>
        public static UpstreamPolicy CreateDefault(IServer server)
        {
            Contract.Requires(server != null);
            return new UpstreamPolicy(server);
        }
        #endregion

        #region IUpstreamPolicy Members

        public System.Collections.IEnumerable Sources
        {
            get
            {
                Contract.Assert(sources != null);
                foreach (ILocationSpecification source in sources)
                {
                    Contract.Assert(source != null);
                    yield return source;
                }
            }            
        }

        public void RemoveAllSources()
        {
            sources.Clear();
        }

        public void AddSource(ILocationSpecification sourceArg, int priorityArg)
        {
            Contract.Requires(sourceArg != null);
            
            List<IBusinessRule> brokenRules = new List<IBusinessRule>();
            if (!sourceArg.IsValid(brokenRules))
            {
                Contract.Assert(brokenRules.Count > 0);
                throw new GeneralException("Attempting to add an invalid source.");
            }

            //If not already in the list, it is added in SOME order; 
            //then ChangeSourcePriority moves it properly into the list (using the proper priority).
            //Cannot add 2 sources with the same site ID.
            Contract.Assert(!sources.Exists(delegate(ILocationSpecification match)
            {
                return match.SiteId == sourceArg.SiteId;
            }), "Cannot add two sources with the same site ID to the upstream policy.");
            if (!sources.Contains(sourceArg))
                sources.Add(sourceArg);
            // Placement into position happens here; ChangeSourcePriority removes the source and
            // reinserts it at the clamped priority.
            ChangeSourcePriority(sourceArg, priorityArg);            
        }

        public void RemoveSource(ILocationSpecification sourceArg)
        {
            Contract.Requires(sourceArg != null);
            Contract.Requires(sources.Contains(sourceArg));
            sources.Remove(sourceArg);
        }

        public void ChangeSourcePriority(ILocationSpecification sourceArg, int priorityArg)
        {
            Contract.Requires(sourceArg != null);
            Contract.Requires(sources.Contains(sourceArg));
            // The source is removed before clamping, so clamping sees the shortened list; e.g.
            // with 3 sources, priority 9 becomes index 2, i.e. last.
            RemoveSource(sourceArg);
            if (priorityArg < 0)
                priorityArg = 0;
            else if (priorityArg > sources.Count)
                priorityArg = sources.Count;
            sources.Insert(priorityArg, sourceArg);
        }

        public override void Reset()
        {
            RemoveAllSources();
            // Reset both clears the sources and changes the revision identity.
            base.RegenerateRevisionId();
        }

        /// <summary>
        /// Override of the IValueObject protocol
        /// </summary>
        /// <returns></returns>
        public override Hash GetObjectHash()
        {
            Hasher hasher = Hasher.Create();
            for (int i = 0; i < sources.Count; i++)
            {
                // The index is hashed with each source, so reordering priorities changes the hash.
                hasher.With(i);
                hasher.With(sources[i]);
            }
            return Hasher.Combine(hasher.Digest(), base.GetObjectHash());
        }

        #endregion
    }
}
