/*
 * Holds one server's downstream target sites: a default target, a self-update target and a list of
 * further targets. While a site belongs to the policy, its location's PublisherIdentityTag carries
 * the policy's Name; the setters and AddTarget write the tag, and RemoveTarget, RemoveAllTargets
 * and the setters clear it. Targets yields the sites default first, and GetObjectHash hashes them
 * in a matching order. Reset drops the listed targets, rebuilds both designated targets and
 * generates a new revision ID.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Evtenia.Management.Protocol;

namespace Evtenia.Management.Sddma
{
    public class DownstreamPolicy : ServerPolicy, IDownstreamPolicy
    {
        public DownstreamPolicy(IServer server) : base(server, PolicyType.UpdateManagerDownstream)
        {
            Contract.Requires(server != null);
            
            // The list must exist before InitializeMembers runs, and it is never replaced
            // afterwards; only its contents change.
            targets = new List<ILocationSpecification>();
            InitializeMembers();
        }

        public static DownstreamPolicy CreateDefault(IServer server)
        {
            Contract.Requires(server != null);
            
            return new DownstreamPolicy(server);
        }

        private void InitializeMembers()
        {
            // Initialize the named members.
            defaultTarget = TargetSite.CreateDefault(Server);
            // On a local server a separate self-update site is built. Otherwise the field refers
            // to the default site itself, which Targets then skips because that location is the
            // default target.
            selfUpdateTarget = Server.IsLocal ? TargetSite.CreateSelfUpdateTarget(Server) : defaultTarget;
        }

        public ILocationSpecification DefaultTarget
        {
            get
            {
                Contract.Ensures(defaultTarget != null);
                Contract.Assert(defaultTarget.Location.IsDefaultTarget);
                return defaultTarget;
            }

            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods")]
            set 
            {
                Contract.Requires(value != null);
                Contract.Requires(value.Location != null);
                Contract.Requires(value.Location.IsDefaultTarget, "Cannot set a target site with a non-default location as the default.");
                
                // Tags are compared, not references: reassigning the same object leaves the tags
                // equal, so nothing is cleared and Name is simply written again.
                if(value.Location.PublisherIdentityTag != defaultTarget.Location.PublisherIdentityTag)
                {
                    // Reset the old default target.
                    defaultTarget.Location.PublisherIdentityTag = "";
                }
                
                defaultTarget = value;
                defaultTarget.Location.PublisherIdentityTag = Name;
            }
        }

        public ILocationSpecification SelfUpdateTarget
        {
            get 
            {
                Contract.Ensures(selfUpdateTarget != null);
                return selfUpdateTarget;
            }

            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods")]
            set 
            {
                Contract.Requires(value != null);
                Contract.Requires(value.Location != null);
                // Only a site with this fixed site ID can become the self-update target; AddTarget
                // refuses the same literal, and the object updater routes it here.
                Contract.Requires(value.SiteId == "{EED3C370-5863-426d-BBE9-A392D1821FA0}");
                
                if(value.Location.PublisherIdentityTag != selfUpdateTarget.Location.PublisherIdentityTag)
                {
                    // Reset the old self-update target.
                    selfUpdateTarget.Location.PublisherIdentityTag = "";
                }
                
                selfUpdateTarget = value;
                selfUpdateTarget.Location.PublisherIdentityTag = Name;
            }
        }

        /// <summary>
        /// Lazy iterator, rebuilt from the current fields on every enumeration. Example: on a
        /// non-local server with A then B added, it yields the default, then A, then B, because the
        /// self-update field refers to the default site.
        /// </summary>
        public IEnumerable Targets
        {
            get 
            {
                Contract.Ensures(defaultTarget != null);
                yield return defaultTarget;
                
                if(!selfUpdateTarget.Location.IsDefaultTarget)
                {
                    Contract.Ensures(selfUpdateTarget != null);
                    yield return selfUpdateTarget;
                }

                Contract.Assert(targets != null);
                foreach(ILocationSpecification target in targets)
                {
                    Contract.Ensures(target != null);
                    yield return target;
                }
            }
        }

        public void RemoveAllTargets()
        {
            Contract.Assert(targets != null);
            // Tags are cleared before the list is emptied, so detached sites stop naming this
            // policy; the default and self-update targets are untouched.
            foreach(ILocationSpecification targetSite in targets)
            {
                Contract.Assert(targetSite != null);
                Contract.Assert(targetSite.Location != null);
                
                targetSite.Location.PublisherIdentityTag = "";
            }
            
            targets.Clear();
            Contract.Ensures(targets.Count == 0);
        }

        public void AddTarget(ILocationSpecification targetArg)
        {
            Contract.Requires(targetArg != null);
            // The default and self-update sites live in their own fields, so both are refused here
            // to keep them out of the list.
            Contract.Requires(!targetArg.Location.IsDefaultTarget, "Cannot add default targets to the downstream policy.");
            Contract.Requires(targetArg.SiteId != "DEFAULT", "Cannot add default targets to the downstream policy.");
            Contract.Requires(targetArg.SiteId != "{EED3C370-5863-426d-BBE9-A392D1821FA0}", "Cannot add self update targets to the downstream policy.");
            
            // First make sure that the target site is valid.
            var ruleViolations = new List<IBusinessRule>();
            
            // IsValid fills ruleViolations; an invalid site throws before any tag or list change.
            if(!targetArg.IsValid(ruleViolations))
            {
                Contract.Assert(ruleViolations.Count > 0);
                throw new GeneralException("Attempting to add an invalid target.");
            }
            
            // Site IDs are unique within the list, and this is checked only after validation.
            Contract.Requires(!targets.Exists(match => match.SiteId == targetArg.SiteId), "Cannot add two targets with the same site ID to the downstream policy.");

            // Register this downstream policy as the targets publisher
            targetArg.Location.PublisherIdentityTag = Name;

            // Guards against holding the same object twice.
            if(!targets.Contains(targetArg))
            {
                targets.Add(targetArg);
            }
        }

        public void RemoveTarget(ILocationSpecification targetArg)
        {
            Contract.Requires(targets.Contains(targetArg));
            Contract.Requires(!ReferenceEquals(targetArg, defaultTarget), "Cannot remove the default target.");
            Contract.Requires(!ReferenceEquals(targetArg, selfUpdateTarget), "Cannot remove the self update target.");
            Contract.Assert(!targetArg.Location.IsDefaultTarget, "There shouldn't be any default target in the targets collection.");
            
            targetArg.Location.PublisherIdentityTag = "";
            
            targets.Remove(targetArg);
        }

        /// <summary>
        /// RemoveAllTargets must run while the old list still holds the sites so their tags are
        /// cleared; InitializeMembers then replaces both designated targets.
        /// </summary>
        public override void Reset()
        {
            RemoveAllTargets();
            InitializeMembers();

            RegenerateRevisionId();
        }
        
        /// <summary>
        /// Hashes the default, then the self-update target, then the listed targets in list order,
        /// so reordering the list changes the hash. The self-update site is hashed even when it is
        /// the default object. The result is combined with the base hash.
        /// </summary>
        public override Hash GetObjectHash()
        {
            Hasher hasher = Hasher.Create();
            
            // First hash the designated members.
            hasher.With(defaultTarget).With(selfUpdateTarget);
            
            // ... then hash all the targets.
            Contract.Assert(targets != null);
            foreach(var target in targets)
            {
                Contract.Assert(target != null);
                hasher.With(target);
            }

            return Hasher.Combine(hasher.Digest(), base.GetObjectHash());
        }
        
        /// <summary>
        /// Further targets in insertion order; it holds neither the default nor the self-update
        /// site.
        /// </summary>
        private List<ILocationSpecification> targets;
        private ILocationSpecification defaultTarget;
        private ILocationSpecification selfUpdateTarget;
    }
}
