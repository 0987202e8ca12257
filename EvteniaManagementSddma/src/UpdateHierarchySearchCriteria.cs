/*
 * Builds Predicate<ITreeNode> delegates that classify nodes of an update hierarchy tree, where
 * each node's Value is an UpdateHierarchyNode whose Type marks it as a location or a server.
 * NodeIsLocation and NodeIsServer are the base tests. The other predicates call one of them before
 * casting Value to UpdateHierarchyLocationNode or UpdateHierarchyServerNode, and check HasParent
 * or HasChildren before touching Parent or Children. Parameterized factories check their arguments
 * once, when the predicate is built, and capture them. Not, Or, And and the parent, child and
 * ancestor wrappers compose these tests into larger searches.
 */
using System;
using System.Linq;
using Evtenia.Management.Collections;

namespace Evtenia.Management.Sddma
{
    /// <summary>
    /// This abstract factory class encapsulates the specific predicats we will be using to search for nodes.
    /// </summary>
    public static class UpdateHierarchySearchCriteria
    {
        #region Predicate Types
        /// <summary>
        /// Predicate: match is UpdateHierarchyNodeType.Location
        /// </summary>
        public static Predicate<ITreeNode> NodeIsLocation
        {
            // Casts Value to UpdateHierarchyNode and compares Type. Each read of the property
            // returns a new delegate, so a caller evaluating many nodes can hold one instance.
            get { return delegate(ITreeNode match) { return (match.Value as UpdateHierarchyNode).Type == UpdateHierarchyNodeType.Location; }; }
        }

        /// <summary>
        /// Predicate: match is UpdateHierarchyNodeType.Location &amp;&amp; match.HasParent &amp;&amp;
        /// !isRootOfHierarchy &amp;&amp; !isRootForOrphanServers
        /// </summary>
        public static Predicate<ITreeNode> NodeIsUnmanagedLocation
        {
            get
            {
                return delegate(ITreeNode match)
                {
                    // Checked first so that a root node never reaches the match.Parent access at
                    // the end.
                    if (!match.HasParent)
                        return false;

                    if (!NodeIsLocation(match))
                        return false;

                    // The cast runs only after NodeIsLocation has passed. The two flags below
                    // exclude the special roots, so only ordinary locations qualify.
                    UpdateHierarchyLocationNode location = match.Value as UpdateHierarchyLocationNode;
                    if (location.IsRootForOrphanServers || location.IsRootOfHierarchy)
                        return false;

                    // Only a location parent counts. A location whose parent is a server, as in
                    // NodeIsDefaultTargetLocation, is not unmanaged.
                    return NodeIsLocation(match.Parent);
                };
            }
        }

        /// <summary>
        /// Predicate: match is UpdateHierarchyNodeType.Location &amp;&amp; isRootOfHierarchy
        /// </summary>
        public static Predicate<ITreeNode> NodeIsDefaultSourceLocation
        {
            get 
            { 
                return delegate(ITreeNode match) 
                { 
                    // Only a parentless node can be the hierarchy's default source, so any node
                    // with a parent is rejected before its type is examined.
                    if (match.HasParent)
                        return false;

                    if (!NodeIsLocation(match))
                        return false;
                    
                    UpdateHierarchyLocationNode location = match.Value as UpdateHierarchyLocationNode;
                    // The IsRootOfHierarchy flag decides among parentless locations. A parentless
                    // location without the flag is rejected.
                    return location.IsRootOfHierarchy;
                };
            }
        }

        /// <summary>
        /// Predicate: match is UpdateHierarchyNodeType.Location &amp;&amp; match.HasParent &amp;&amp;
        /// match.Parent is UpdateHierarchyNodeType.Server &amp;&amp; 
        /// match.Location.Address is the default target address of match.Parent.Name
        /// </summary>
        public static Predicate<ITreeNode> NodeIsDefaultTargetLocation
        {
            get
            {
                return delegate(ITreeNode match)
                {
                    // Short-circuit order matters: HasParent must be true before NodeIsServer
                    // reads match.Parent.
                    if (!NodeIsLocation(match) ||
                        !match.HasParent ||
                        !NodeIsServer(match.Parent))
                    {
                        return false;
                    }

                    string host = (match.Parent.Value as UpdateHierarchyServerNode).Name;
                    UpdateHierarchyLocationNode location = match.Value as UpdateHierarchyLocationNode;
                    // An empty address is rejected before the host comparison runs, so a location
                    // with Address "" never counts as a default target.
                    return (location.Address.Length > 0 && Location.IsDefaultTargetAddressOfHost(location.Address, host));
                };
            }
        }

        /// <summary>
        /// Predicate: match is UpdateHierarchyNodeType.Location &amp;&amp; 
        /// match.Location.Address matches locationAddress
        /// </summary>        
        public static Predicate<ITreeNode> NodeMatchesLocation(string locationAddress)
        {
            // The null check runs once, when the predicate is built, not each time a node is
            // tested.
            Contract.Requires(locationAddress != null, "locationAddress cannot be null.");
            return delegate(ITreeNode match)
            {
                if (!NodeIsLocation(match))
                    return false;

                UpdateHierarchyLocationNode location = match.Value as UpdateHierarchyLocationNode;
                // An empty address stands for the orphan-server root. NodeMatchesLocation("")
                // matches the location flagged IsRootForOrphanServers instead of comparing
                // addresses.
                if (locationAddress.Length == 0)
                {
                    return location.IsRootForOrphanServers;
                }
                
                return Location.AreSameAddress(location.Address, locationAddress);
            };
        }

        /// <summary>
        /// Predicate: match is UpdateHierarchyNodeType.Server &amp;&amp; 
        /// match.Server.IdentityTag == serverTag
        /// </summary>        
        public static Predicate<ITreeNode> NodeMatchesServer(string serverIdentityTag)
        {
            Contract.Requires(!String.IsNullOrEmpty(serverIdentityTag), "serverIdentityTag cannot be null or empty.");
            return delegate(ITreeNode match)
            {
                if (!NodeIsServer(match))
                    return false;

                UpdateHierarchyServerNode server = match.Value as UpdateHierarchyServerNode;
                // This is string ==, so the comparison is ordinal and case-sensitive: "Srv1" does
                // not match "srv1".
                return server.IdentityTag == serverIdentityTag;

            };
        }

        /// <summary>
        /// Predicate: match.HasChildren
        /// </summary>
        public static Predicate<ITreeNode> NodeHasAChild
        {
            // Children of any type are counted, so a server with one location child passes.
            get { return delegate(ITreeNode match) { return match.ChildCount > 0; }; }
        }

        /// <summary>
        /// Predicate: match is UpdateHierarchyNodeType.Server
        /// </summary>
        public static Predicate<ITreeNode> NodeIsServer
        {
            get { return delegate(ITreeNode match) { return (match.Value as UpdateHierarchyNode).Type == UpdateHierarchyNodeType.Server; }; }
        }

        /// <summary>
        /// Predicate: match is UpdateHierarchyNodeType.Server &amp;&amp; match.HasParent &amp;&amp; 
        /// match.Parent isRoot &amp;&amp; match.Parent isRootForOrphanServers
        /// </summary>
        public static Predicate<ITreeNode> NodeIsOrphanServer
        {
            get
            {
                return delegate(ITreeNode match)
                {
                    if (!match.HasParent)
                        return false;

                    if (!NodeIsServer(match))
                        return false;

                    // A server qualifies only when its direct parent is the orphan root. A server
                    // nested deeper under that root does not.
                    return NodeIsRootLocationForOrphanServers(match.Parent);
                };
            }
        }
        
        /// <summary>
        /// Predicate: match is isRootForOrphanServers
        /// </summary>
        public static Predicate<ITreeNode> NodeIsRootLocationForOrphanServers
        {
            get
            {
               return delegate(ITreeNode match)
               {
                   if (!NodeIsLocation(match))
                       return false;

                   UpdateHierarchyLocationNode location = match.Value as UpdateHierarchyLocationNode;
                   // Only the IsRootForOrphanServers flag decides. The node's parent and position
                   // are not checked.
                   return location.IsRootForOrphanServers;                   
               };
            }
        }

        /// <summary>
        /// Predicate: match.HasChildren &amp;&amp; match.Children.Any(child => child is UpdateHierarchyNodeType.Server &amp;&amp; 
        /// match.child.Server.IdentityTag == serverIdentityTag)
        /// </summary>        
        public static Predicate<ITreeNode> NodeHasAChildThatMatchesServer(string serverIdentityTag)
        {
            Contract.Requires(!String.IsNullOrEmpty(serverIdentityTag), "serverIdentityTag cannot be null or empty.");
            return delegate(ITreeNode match)
            {
                if (!match.HasChildren)
                    return false;

                // A NodeMatchesServer predicate is built for each child visited. Any stops at the
                // first server child whose IdentityTag matches.
                return match.Children.Any(child => NodeMatchesServer(serverIdentityTag)(child));
            };
        }

        /// <summary>
        /// Predicate: match.HasParent &amp;&amp; 
        /// match.Parent is UpdateHierarchyNodeType.Server &amp;&amp; 
        /// match.Parent.Server.IdentityTag == serverIdentityTag
        /// </summary>        
        public static Predicate<ITreeNode> NodeHasParentThatMatchesServer(string serverIdentityTag)
        {
            Contract.Requires(!String.IsNullOrEmpty(serverIdentityTag), "serverIdentityTag cannot be null or empty.");
            return delegate(ITreeNode match)
            {
                if (!match.HasParent)
                    return false;

                // Delegates to NodeMatchesServer, so a location parent yields false in the same
                // way as a server with another tag.
                return NodeMatchesServer(serverIdentityTag)(match.Parent);
            };
        }

        /// <summary>
        /// Predicate: match.HasParent &amp;&amp; 
        /// match.Parent is UpdateHierarchyNodeType.Server &amp;&amp; 
        /// match.Parent.Server.IdentityTag != serverIdentityTag
        /// </summary>        
        public static Predicate<ITreeNode> NodeHasParentThatIsNotTheServer(string serverIdentityTag)
        {
            Contract.Requires(!String.IsNullOrEmpty(serverIdentityTag), "serverIdentityTag cannot be null or empty.");
            return delegate(ITreeNode match)
            {
                if (!match.HasParent)
                    return false;

                // Without this check, a location parent would also pass the negation below. Here
                // it yields false, so only a parent that is a different server returns true.
                if (!NodeIsServer(match.Parent))
                    return false;

                return !NodeMatchesServer(serverIdentityTag)(match.Parent);
            };
        }

        /// <summary>
        /// Predicate: match has an ancestor (excluding match) that matches criteria.
        /// </summary>
        public static Predicate<ITreeNode> NodeHasAncestorThatMatchesCriteria(Predicate<ITreeNode> criteria)
        {
            return delegate(ITreeNode match)
            {
                ITreeNode matchNode;
                // FindAncestor returns -1 when no ancestor satisfies criteria. The found node is
                // discarded because only its existence matters.
                return match.FindAncestor(criteria, out matchNode) != -1;
            };            
        }

        /// <summary>
        /// Predicate: match.HasChildren &amp;&amp; match.Children(child).Any(c => criteria(c)))
        /// </summary>        
        public static Predicate<ITreeNode> NodeHasAChildThatMatchesCriteria(Predicate<ITreeNode> criteria)
        {
            return delegate(ITreeNode match)
            {
                if (!match.HasChildren)
                    return false;

                // Only direct children are tested, not deeper descendants.
                return match.Children.Any(child => criteria(child));
            };
        }

        /// <summary>
        /// Predicate: match.HasParent &amp;&amp; 
        /// criteria.Invoke(match.Parent)
        /// </summary>        
        public static Predicate<ITreeNode> NodeHasParentThatMatchesCriteria(Predicate<ITreeNode> criteria)
        {
            return delegate(ITreeNode match)
            {
                if (!match.HasParent)
                    return false;

                // Only the immediate parent is tested. NodeHasAncestorThatMatchesCriteria covers
                // every level above the node.
                return criteria(match.Parent);
            };
        }

        /// <summary>
        /// Predicate: Allows arbitrary predicates to be negated.
        /// </summary>        
        public static Predicate<ITreeNode> Not(Predicate<ITreeNode> predicate)
        {
            return delegate(ITreeNode match)
            {
                // Negates whatever the wrapped predicate returns, including the false that guards
                // such as HasParent produce.
                return !predicate(match);
            };
        }

        /// <summary>
        /// Predicate: Allows combining predicates using logical OR.
        /// </summary>        
        public static Predicate<ITreeNode> Or(params Predicate<ITreeNode>[] predicates)
        {
            Contract.Requires(predicates != null);
            // Fewer than two predicates violate this requirement, and so does a null array.
            Contract.Requires(predicates.Length >= 2, "Need at least two predicates for the or operation.");
            return delegate(ITreeNode match)
            {
                // Any evaluates the predicates in argument order and stops at the first true, so
                // predicates placed first can spare the later ones.
                return predicates.Any(predicate => predicate(match));
            };            
        }
        
        /// <summary>
        /// Predicate: Allows combining predicates using logical AND.
        /// </summary>        
        public static Predicate<ITreeNode> And(params Predicate<ITreeNode>[] predicates)
        {
            Contract.Requires(predicates != null);
            Contract.Requires(predicates.Length >= 2, "Need at least two predicates for the and operation.");
            return delegate(ITreeNode match)
            {
                // All stops at the first false. For example, And(NodeIsServer, NodeHasAChild)
                // never reads the child count of a location node.
                return predicates.All(predicate => predicate(match));
            };
        }

        #endregion
    }
}
