/*
 * Checks whether giving a server a proposed upstream policy and downstream policy would break the
 * update hierarchy, and returns the problems found. GetUpdateHierarchy builds a hierarchy tree
 * from a string read through a unit of work and caches it; it rebuilds the tree when nothing is
 * cached or the ClockWatcher reports a change on the clocks that AfterPropertiesSet started
 * watching, so AfterPropertiesSet must run before the first lookup.
 * GetPotentialUpdateHierarchyProblems runs the unknown-protocol check first and runs the four tree
 * checks only if that check added nothing; every check appends to one shared problems list. The
 * checks load servers and locations through short-lived units of work that are discarded after
 * reading, and a static lock guards both the cache and the checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evtenia.Management;
using Evtenia.Management.Collections;
using Evtenia.Management.Data.Sddma;
using Evtenia.Management.DomainInfrastructure;
using Evtenia.Management.Sddma;
using Evtenia.Management.Sddma.Dali;
using Spring.Objects.Factory;

namespace Evtenia.Management.Services.Sddma
{
    /// <summary>
    /// Represents an update hierarchy monitor implementation whose goal is to assist
    /// with the validation of an update hierarchy.
    /// </summary>
    class UpdateHierarchyMonitor : IUpdateHierarchyMonitor, IInitializingObject
    {
        /// <summary>
        /// Static, so one lock is shared by every instance of the monitor, although each instance
        /// keeps its own cached hierarchy.
        /// </summary>
        private static readonly object locker = new object();
        /// <summary>
        /// Null until the first GetUpdateHierarchy call; after that it is replaced only when the
        /// ClockWatcher reports a change.
        /// </summary>
        private IUpdateHierarchy cachedUpdateHierarchy;
        /// <summary>
        /// Must be assigned through the property before AfterPropertiesSet runs, because both that
        /// method and GetUpdateHierarchy dereference it without a null check.
        /// </summary>
        private ClockWatcher clockWatcher;
        /// <summary>
        /// Gets or sets the <see cref="ClockWatcher"/> instance that is to be used to determine if the date in the persistence store has been changed.
        /// </summary>
        internal ClockWatcher ClockWatcher
        {
            get { return clockWatcher; }
            set { clockWatcher = value; }
        }
        
        /// <summary>
        /// Source of the units of work and repositories used by LoadServer, LoadLocation and
        /// FetchUpdateHierarchyData; none of them checks it for null.
        /// </summary>
        private ISddmaService service;
        
        /// <summary>
        /// Gets or sets the <see cref="ISddmaService"/> instance to be used by this monitor.
        /// </summary>
        internal ISddmaService Service
        {
            get { return service; }
            set { service = value; }
        }


        /// <summary>
        /// Examines the supplied update hierarchy and adds items to the 'problems' 
        /// collection if any problems are found.
        /// </summary>
        /// <param name="hierarchy"></param>
        /// <param name="server"></param>
        /// <param name="upstreamPolicy"></param>
        /// <param name="downstreamPolicy"></param>
        /// <param name="problems"></param>
        private void CheckForLocationsWithUnknownProtocol(IUpdateHierarchy hierarchy, IServer server, IUpstreamPolicy upstreamPolicy, IDownstreamPolicy downstreamPolicy, IList<IUpdateHierarchyProblem> problems)
        {
            Contract.Requires(hierarchy != null);
            Contract.Requires(server != null);
            Contract.Requires(upstreamPolicy != null);
            Contract.Requires(downstreamPolicy != null);
            Contract.Requires(problems != null);

            // One variable is reused across both loops, but each Add receives a newly built
            // problem instance.
            UpdateHierarchyProblem problem;

            // There is no early exit, so every source with an Unknown protocol adds its own
            // problem; two such sources produce two problems, each tied to the server being
            // validated.
            foreach(ILocationSpecification sourceSpecification in upstreamPolicy.Sources)
            {
                Contract.Assert(sourceSpecification != null);
                Contract.Assert(sourceSpecification.Location != null);

                if (sourceSpecification.Location.Protocol == LocationProtocol.Unknown)
                {
                    problem = new UpdateHierarchyProblem(sourceSpecification.Location, server, UpdateHierarchyProblemIndicators.CannotDeduceProtocolOfSourceLocation);
                    problems.Add(problem);
                }
            }

            // Targets get the same test, but with the target-specific indicator so the caller can
            // tell which side of the policy is at fault.
            foreach(ILocationSpecification targetSpecification in downstreamPolicy.Targets)
            {
                Contract.Assert(targetSpecification != null);
                Contract.Assert(targetSpecification.Location != null);
                
                if (targetSpecification.Location.Protocol == LocationProtocol.Unknown)
                {
                    problem = new UpdateHierarchyProblem(targetSpecification.Location, server, UpdateHierarchyProblemIndicators.CannotDeduceProtocolOfTargetLocation);
                    problems.Add(problem);
                }
            }
        }
        
        
        /// <summary>
        /// Examines the supplied update hierarchy and adds items to the 'problems' 
        /// collection if any problems are found.
        /// </summary>
        /// <param name="hierarchy"></param>
        /// <param name="server"></param>
        /// <param name="downstreamPolicy"></param>
        /// <param name="problems"></param>
        private void CheckForTargetLocationsThatAreAlreadyOwned(IUpdateHierarchy hierarchy, IServer server, IDownstreamPolicy downstreamPolicy, IList<IUpdateHierarchyProblem> problems)
        {
            Contract.Requires(hierarchy != null);
            Contract.Requires(server != null);
            Contract.Requires(downstreamPolicy != null);
            Contract.Requires(problems != null);
            Contract.Assert(downstreamPolicy.Targets != null);

            // Shared by every target: these predicates skip default-source nodes, the root for
            // orphan servers and unmanaged locations, and keep only nodes whose parent is some
            // server other than this one, so a match means another server already owns the
            // address.
            Predicate<ITreeNode>[] criteria = 
                new Predicate<ITreeNode>[]
                {
                    UpdateHierarchySearchCriteria.Not(UpdateHierarchySearchCriteria.NodeIsDefaultSourceLocation),
                    UpdateHierarchySearchCriteria.Not(UpdateHierarchySearchCriteria.NodeIsRootLocationForOrphanServers),
                    UpdateHierarchySearchCriteria.Not(UpdateHierarchySearchCriteria.NodeIsUnmanagedLocation),
                    UpdateHierarchySearchCriteria.NodeHasParentThatIsNotTheServer(server.IdentityTag),
                };

            foreach(ILocationSpecification targetSpecification in downstreamPolicy.Targets)
            {
                Contract.Assert(targetSpecification != null);
                Contract.Assert(targetSpecification.Location != null);

                // A fresh list is built for each target so that the address predicate comes first
                // and the shared criteria are appended after it, then all of them are combined
                // with And.
                List<Predicate<ITreeNode>> predicateList = new List<Predicate<ITreeNode>>();
                predicateList.Add(UpdateHierarchySearchCriteria.NodeMatchesLocation(targetSpecification.Location.Address));
                predicateList.AddRange(criteria);
                
                ITreeNode existingNodeInUpdateHierarchy = null;
                
                if (hierarchy.Tree.FindNode(UpdateHierarchySearchCriteria.And(predicateList.ToArray()),
                                            out existingNodeInUpdateHierarchy))
                {
                    Contract.Assert(existingNodeInUpdateHierarchy != null);
                    Contract.Assert(existingNodeInUpdateHierarchy.HasParent);
                    
                    // The parent of a matching node is expected to be a server node, and its
                    // identity tag names the server that already owns the target.
                    UpdateHierarchyServerNode parentNode = existingNodeInUpdateHierarchy.Parent.Value as UpdateHierarchyServerNode;
                    
                    Contract.Assert(parentNode != null);

                    string serverIdentityTag = parentNode.IdentityTag;
                    
                    Contract.Assert(!string.IsNullOrEmpty(serverIdentityTag));
                    
                    // The problem carries the owning server, loaded from the store, rather than
                    // the server being validated; for example, if server A lists target X while X
                    // already sits under server B, the problem pairs X with B.
                    UpdateHierarchyProblem problem = new UpdateHierarchyProblem(targetSpecification.Location, LoadServer(serverIdentityTag), UpdateHierarchyProblemIndicators.TargetLocationIsAlreadyOwned);
                    
                    problems.Add(problem);
                }
            }
        }
        
        
        /// <summary>
        /// Examines the supplied update hierarchy and adds items to the 'problems' 
        /// collection if any problems are found.
        /// </summary>
        /// <param name="hierarchy"></param>
        /// <param name="server"></param>
        /// <param name="upstreamPolicy"></param>
        /// <param name="problems"></param>
        private void CheckForUnmanagedSourceLocations(IUpdateHierarchy hierarchy, IServer server, IUpstreamPolicy upstreamPolicy, IList<IUpdateHierarchyProblem> problems)
        {
            Contract.Requires(hierarchy != null);
            Contract.Requires(server != null);
            Contract.Requires(upstreamPolicy != null);
            Contract.Requires(problems != null);
            Contract.Assert(upstreamPolicy.Sources != null);
            
            // Only the first source is examined: MoveNext is called once, so an empty source list
            // adds nothing and any sources after the first are not looked at here.
            System.Collections.IEnumerator enumerator = upstreamPolicy.Sources.GetEnumerator();

            Contract.Assert(enumerator != null);

            if (enumerator.MoveNext())
            {
                ILocationSpecification sourceSpecification = (ILocationSpecification)enumerator.Current;

                Contract.Assert(sourceSpecification != null);
                Contract.Assert(sourceSpecification.Location != null);
                
                ITreeNode existingNodeInUpdateHierarchy = null;

                // A problem is reported when the source address is absent from the tree and the
                // location is not the default source; the else branch covers a source that was
                // found in the tree or is the default source.
                if (!hierarchy.Tree.FindNode(UpdateHierarchySearchCriteria.NodeMatchesLocation(sourceSpecification.Location.Address), out existingNodeInUpdateHierarchy) &&
                    !sourceSpecification.Location.IsDefaultSource)
                {
                    Contract.Assert(existingNodeInUpdateHierarchy == null);
                    Contract.Assert(!sourceSpecification.Location.IsDefaultTarget, "We don't expect the location passed in to be default target of some server and not be known (i.e., in the update hierarchy). Just a sanity-check.");
                    
                    UpdateHierarchyProblem problem = new UpdateHierarchyProblem(sourceSpecification.Location, server, UpdateHierarchyProblemIndicators.SourceLocationIsUnmanaged);
                    
                    problems.Add(problem);
                }
                else
                {
                    Contract.Assert(existingNodeInUpdateHierarchy != null);
                    
                    // A source that is in the tree but is itself an unmanaged location is also
                    // reported, with the location reloaded from the store by the node's address.
                    if (UpdateHierarchySearchCriteria.NodeIsUnmanagedLocation(existingNodeInUpdateHierarchy))
                    {
                        Contract.Assert(existingNodeInUpdateHierarchy != null);
                        Contract.Assert(existingNodeInUpdateHierarchy.Value != null);

                        UpdateHierarchyLocationNode locationNode = existingNodeInUpdateHierarchy.Value as UpdateHierarchyLocationNode;

                        string location = locationNode.Address;

                        UpdateHierarchyProblem problem = new UpdateHierarchyProblem(LoadLocation(location), server, UpdateHierarchyProblemIndicators.SourceLocationIsUnmanaged);

                        problems.Add(problem);
                    }
                }
            }
        }


        /// <summary>
        /// Examines the supplied update hierarchy and adds items to the 'problems' 
        /// collection if any problems are found.
        /// </summary>
        /// <param name="hierarchy"></param>
        /// <param name="problems"></param>
        /// <param name="server"></param>
        /// <param name="upstreamPolicy"></param>
        private void CheckUpdatingChainForUnmanagedSourceLocations(IUpdateHierarchy hierarchy, IServer server, IUpstreamPolicy upstreamPolicy, IList<IUpdateHierarchyProblem> problems)
        {
            Contract.Requires(hierarchy != null);
            Contract.Requires(server != null);
            Contract.Requires(upstreamPolicy != null);
            Contract.Requires(problems != null);
            Contract.Assert(upstreamPolicy.Sources != null);
            
            // As in CheckForUnmanagedSourceLocations, only the first source is inspected, and an
            // empty source list adds nothing.
            System.Collections.IEnumerator enumerator = upstreamPolicy.Sources.GetEnumerator();

            Contract.Assert(enumerator != null);

            if (enumerator.MoveNext())
            {
                ILocationSpecification sourceSpecification = (ILocationSpecification)enumerator.Current;

                Contract.Assert(sourceSpecification != null);
                Contract.Assert(sourceSpecification.Location != null);

                // Matches the first source's node when that node is neither the default source nor
                // unmanaged itself, yet has an unmanaged location somewhere among its ancestors; a
                // source that is itself unmanaged is left to CheckForUnmanagedSourceLocations.
                Predicate<ITreeNode> criteria = UpdateHierarchySearchCriteria.And(
                    UpdateHierarchySearchCriteria.NodeMatchesLocation(sourceSpecification.Location.Address),
                    UpdateHierarchySearchCriteria.Not(UpdateHierarchySearchCriteria.NodeIsDefaultSourceLocation),
                    UpdateHierarchySearchCriteria.Not(UpdateHierarchySearchCriteria.NodeIsUnmanagedLocation),
                    UpdateHierarchySearchCriteria.NodeHasAncestorThatMatchesCriteria(UpdateHierarchySearchCriteria.NodeIsUnmanagedLocation)
                );
                
                ITreeNode hierarchyNode = null;
                
                if (hierarchy.Tree.FindNode(criteria, out hierarchyNode))
                {
                    Contract.Assert(hierarchyNode != null);
                    Contract.Assert(hierarchyNode.Value != null);

                    UpdateHierarchyLocationNode locationNode = hierarchyNode.Value as UpdateHierarchyLocationNode;
                    
                    Contract.Assert(locationNode != null, "hierarchyNode is of the unexpected type.");
                    
                    ITreeNode matchingAncestor = null;
                    
                    // matchingAncestor is assigned by the FindAncestor call made inside this
                    // assertion, and the lines after it read that value.
                    Contract.Assert(hierarchyNode.FindAncestor(UpdateHierarchySearchCriteria.NodeIsUnmanagedLocation, out matchingAncestor) > 0);
                    Contract.Assert(matchingAncestor != null);
                    Contract.Assert(matchingAncestor.Value != null);
                    
                    string unmanagedLocationAddress = (matchingAncestor.Value as UpdateHierarchyLocationNode).Address;

                    // The reported location is the unmanaged ancestor, not the source itself,
                    // because that ancestor is the link in the chain that needs attention.
                    UpdateHierarchyProblem problemReport = new UpdateHierarchyProblem(LoadLocation(unmanagedLocationAddress), server, UpdateHierarchyProblemIndicators.UpdatingChainContainsAnUnmanagedLocation);
                    
                    problems.Add(problemReport);
                }
            }
        }


        /// <summary>
        /// Examines the supplied update hierarchy and adds items to the 'problems' 
        /// collection if any problems are found.
        /// </summary>
        /// <param name="hierarchy"></param>
        /// <param name="server"></param>
        /// <param name="upstreamPolicy"></param>
        /// <param name="downstreamPolicy"></param>
        /// <param name="problems"></param>
        private void CheckForLoopInUpdatingChain(IUpdateHierarchy hierarchy, IServer server, IUpstreamPolicy upstreamPolicy, IDownstreamPolicy downstreamPolicy, IList<IUpdateHierarchyProblem> problems)
        {
            Contract.Requires(hierarchy != null);
            Contract.Requires(server != null);
            Contract.Requires(upstreamPolicy != null);
            Contract.Requires(problems != null);

            // The target locations are collected once so the predicate below can compare each tree
            // node against all of them without enumerating the policy again.
            List<ILocation> downstreamLocations = downstreamPolicy.Targets.Cast<ILocationSpecification>().ToList().ConvertAll(target => target.Location);

            // True only for location nodes whose address matches the address of some downstream
            // target, compared with Location.AreSameAddress rather than plain string equality.
            Predicate<ITreeNode> matchesDownstreamLocation = delegate(ITreeNode match)
            {
                if (!UpdateHierarchySearchCriteria.NodeIsLocation(match))
                    return false;

                return downstreamLocations.Exists(delegate(ILocation location) { return Location.AreSameAddress((match.Value as UpdateHierarchyLocationNode).Address, location.Address); });
            };

            Contract.Assert(upstreamPolicy.Sources != null);

            foreach(ILocationSpecification sourceSpecification in upstreamPolicy.Sources)
            {
                Contract.Assert(sourceSpecification != null);
                Contract.Assert(sourceSpecification.Location != null);

                // A loop is reported when a non-default source is itself one of this server's
                // targets, or sits under one of them; for example, if server S lists target T and
                // source A, and A's node has T as an ancestor, A is reported.
                Predicate<ITreeNode> criteria = UpdateHierarchySearchCriteria.And(
                    UpdateHierarchySearchCriteria.NodeMatchesLocation(sourceSpecification.Location.Address),
                    UpdateHierarchySearchCriteria.Not(UpdateHierarchySearchCriteria.NodeIsDefaultSourceLocation),
                    UpdateHierarchySearchCriteria.Or(
                        matchesDownstreamLocation,
                        UpdateHierarchySearchCriteria.NodeHasAncestorThatMatchesCriteria(matchesDownstreamLocation)
                    )
                );

                ITreeNode hierarchyNode = null;

                if (hierarchy.Tree.FindNode(criteria, out hierarchyNode))
                {
                    Contract.Assert(hierarchyNode != null);
                    
                    UpdateHierarchyProblem problemReport = new UpdateHierarchyProblem(sourceSpecification.Location, server, UpdateHierarchyProblemIndicators.SourceLocationWillCauseUpdatingLoop);
                    problems.Add(problemReport);
                }
            }
        }
        
        
        /// <summary>
        /// Reads the server through its own unit of work and discards that unit afterwards, so
        /// nothing is committed; the Ensures states that the server is expected to exist.
        /// </summary>
        private IServer LoadServer(string identityTag)
        {
            Contract.Requires(!string.IsNullOrEmpty(identityTag), "identityTag cannot be null or empty.");
            
            IUnitOfWork unitOfWork = Service.CreateUnitOfWork();
            
            IServerRepository repository = Service.CreateServerRepository(unitOfWork);

            IServer server = repository.GetByIdentityTag(identityTag);
            
            unitOfWork.Discard();
            
            Contract.Ensures(server != null);
            
            return server;
        }
        
        /// <summary>
        /// Same pattern as LoadServer, but looks up a location by address; the problem reports use
        /// it to turn a tree node's address back into a full location object.
        /// </summary>
        private ILocation LoadLocation(string address)
        {
            Contract.Requires(!string.IsNullOrEmpty(address), "address cannot be null or empty.");
            
            IUnitOfWork unitOfWork = Service.CreateUnitOfWork();
            
            ILocationRepository repository = Service.CreateLocationRepository(unitOfWork);

            ILocation location = repository.GetByAddress(address);
            
            unitOfWork.Discard();
            
            Contract.Ensures(location != null);
            
            return location;
        }
        
        /// <summary>
        /// Fetches the update hierarchy data from the persistence store.
        /// </summary>
        /// <returns>The update hierarchy data from the persistence store.</returns>
        internal virtual string FetchUpdateHierarchyData()
        {
            // Goes below the repositories: a DaoFactory built on the unit of work's persist
            // session reads the raw hierarchy data, which the UpdateHierarchy constructor then
            // parses. The method is virtual, so a subclass can supply the data instead.
            IUnitOfWork unitOfWork = Service.CreateUnitOfWork();
            IDaoFactory daoFactory = new DaoFactory(unitOfWork.DatabaseSessionHolder.PersistSession);

            IServerDao serverDao = daoFactory.ServerDao;

            Contract.Assert(serverDao != null);

            string updateHierarchyData = serverDao.GetUpdateHierarchyData();

            unitOfWork.Discard();
            
            // An empty string is not an accepted result; the cache code passes the value straight
            // to the UpdateHierarchy constructor.
            Contract.Ensures(!string.IsNullOrEmpty(updateHierarchyData));
            
            return updateHierarchyData;
        }
        
        /// <summary>
        /// Gets a collection of <see cref="IUpdateHierarchyProblem"/> instances that is descriptive of any 
        /// of the hierarchy validation problems that would occur if the supplied server is managed by the 
        /// supplied upstream-policy and supplied downstream-policy.
        /// </summary>
        /// <param name="server">A server.</param>
        /// <param name="upstreamPolicy">The upstream-policy of the supplied server.</param>
        /// <param name="downstreamPolicy">The downstream-policy of the supplied server.</param>
        /// <returns>A collection of <see cref="IUpdateHierarchyProblem"/> instances that is descriptive of any 
        /// of the hierarchy validation problems that would occur if the supplied server is managed by the 
        /// supplied upstream-policy and supplied downstream-policy.</returns>
        public System.Collections.IEnumerable GetPotentialUpdateHierarchyProblems(IServer server, IUpstreamPolicy upstreamPolicy, IDownstreamPolicy downstreamPolicy)
        {
            // Both policies must belong to this exact server instance: each policy's Name must
            // equal the server's identity tag and its Server must be the same object reference.
            Contract.Requires(server != null);
            Contract.Requires(upstreamPolicy != null);
            Contract.Requires(server.IdentityTag.Equals(upstreamPolicy.Name));
            Contract.Requires(object.ReferenceEquals(server, upstreamPolicy.Server));
            Contract.Requires(downstreamPolicy != null);
            Contract.Requires(server.IdentityTag.Equals(downstreamPolicy.Name));
            Contract.Requires(object.ReferenceEquals(server, downstreamPolicy.Server));

            // The hierarchy is fetched, and possibly rebuilt, under the same lock, which
            // GetUpdateHierarchy takes for itself before the checks take it again.
            IUpdateHierarchy updateHierarchy = GetUpdateHierarchy();
            
            Contract.Assert(updateHierarchy != null);

            List<IUpdateHierarchyProblem> problems = new System.Collections.Generic.List<IUpdateHierarchyProblem>();
            
            // The checks run under the static lock, so check runs from different instances never
            // overlap.
            lock(locker)
            {
                // This is the most stray of issues, test for it first. 
                CheckForLocationsWithUnknownProtocol(updateHierarchy, server, upstreamPolicy, downstreamPolicy, problems);
                
                // Any unknown-protocol problem ends validation here; for example, one target with
                // an Unknown protocol returns exactly one problem and none of the tree checks run.
                if (problems.Count == 0)
                {
                    // This issue may mask the other issues, so test for it first.
                    CheckForTargetLocationsThatAreAlreadyOwned(updateHierarchy, server, downstreamPolicy, problems);
                    
                    // This issue may mask the following issues, so test for it first.
                    CheckForUnmanagedSourceLocations(updateHierarchy, server, upstreamPolicy, problems);

                    // Looks past the first source's own node to its ancestors, which the preceding
                    // check does not examine.
                    CheckUpdatingChainForUnmanagedSourceLocations(updateHierarchy, server, upstreamPolicy, problems);
                    
                    // This is the less forgiving of the hierarchy validation issues. Test for it last.
                    CheckForLoopInUpdatingChain(updateHierarchy, server, upstreamPolicy, downstreamPolicy, problems);
                }
            }
            
            Contract.Assert(problems != null);
            
            // The list is copied to an array, so callers get a fixed snapshot, and an empty array
            // when nothing was found.
            return problems.ToArray();
        }
        
        
        /// <summary>
        /// Gets the <see cref="IUpdateHierarchy"/> instance that is descriptive of the update-hierarchy.
        /// </summary>
        /// <returns></returns>
        public IUpdateHierarchy GetUpdateHierarchy()
        {
            // Holding the lock keeps the null test, the rebuild and the clock refresh together as
            // one step.
            lock(locker)
            {
                // The tree is rebuilt on the first call, or when any watched clock has changed;
                // otherwise the cached instance is reused as it is.
                if (cachedUpdateHierarchy == null || ClockWatcher.HaveClocksChanged())
                {
                    cachedUpdateHierarchy = new UpdateHierarchy(FetchUpdateHierarchyData());
                }
                
                Contract.Ensures(cachedUpdateHierarchy != null);
                Contract.Assert(cachedUpdateHierarchy.Tree != null);

                // RefreshClocks runs on every call, whether or not the tree was rebuilt, and
                // always after HaveClocksChanged has been checked.
                ClockWatcher.RefreshClocks();

                return cachedUpdateHierarchy;
            }
        }
        
        
        /// <summary>
        /// Spring.NET calls this through IInitializingObject once the properties have been
        /// injected, which is why ClockWatcher is expected to be set by now.
        /// </summary>
        public void AfterPropertiesSet()
        {
            Contract.Assert(ClockWatcher != null, "ClockWatcher is unexpectedly null."); 
            
            // A change to the servers' upstream or downstream policies, or to the servers, invalidates the
            // cached hierarchy.
            ClockWatcher.StartWatching(ClockName.UpdateManagerUpstreamPolicyChange, ClockName.UpdateManagerDownstreamPolicyChange, ClockName.UpdateManager);
        }
    }
}
