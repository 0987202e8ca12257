/*
 * Parses update-hierarchy XML into a tree of alternating location and server nodes and answers
 * queries about it. The constructor decodes the XML with SddmaScribe and folds the root, orphan,
 * link, leaf and location entries into DataMaps lookup tables. It then places the EVTENIA root,
 * the empty-address orphan location and the top-level locations, and lets
 * RecursivelyAddServerAndChildren grow the tree one server-and-location layer per call. After
 * construction the tree is only read: each public query runs UpdateHierarchySearchCriteria
 * predicates through Tree.FindNode, FindDescendants, FindAncestor or a parent walk, and maps the
 * matched nodes to names, identity tags or addresses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Evtenia.Management.Collections;
using Evtenia.Management.Protocol.Parser;
using Evtenia.Management.Protocol;

namespace Evtenia.Management.Sddma
{
    /// <summary>
    /// Abstracts away details of the structure of the XML we see, and lets SDDMA
    /// layers ask simple questions.
    /// </summary>
    public class UpdateHierarchy : IUpdateHierarchy
    {
        /// <summary>
        /// Upper bound on RecursivelyAddServerAndChildren levels. Each level adds one server layer
        /// and one location layer, and no visited set is kept, so a cyclic chain of links would
        /// otherwise recurse until the stack overflowed.
        /// </summary>
        private const int MaxRecursionDepth = 100;

        /// <summary>
        /// Built once in the constructor and only read afterwards by the query methods.
        /// </summary>
        private readonly Tree tree;

        public UpdateHierarchy(string updateHierarchyDataXml)
        {
            // Both null and empty input are rejected before any decoding is tried.
            Contract.Requires(!string.IsNullOrEmpty(updateHierarchyDataXml), "updateHierarchyDataXml cannot be null or empty.");
            var decoder = new SddmaScribe<UpdateHierarchyData>(Encoding.UTF8);
            var data = decoder.FromXml(updateHierarchyDataXml);

            // Turn the server list into maps
            // Each consumer has a property providing its name
            // Each publisher can have multiple consumers
            // Each consumer is at a specific location
            // We ignore all sources here

            DataMaps maps = new DataMaps();

            // A missing section decodes to null, so each loop falls back to an empty array and
            // simply runs zero times.
            foreach (var server in data.root ?? new UpdateHierarchyRoot[0])
            {
                // Each root is a link from unmanaged host to update source
                maps.ServerNames[server.consumer] = server.consumerName;
                // LocationChildren maps a location address to the identity tags of the servers
                // updating from it. Two roots with the same address share one set, and a repeated
                // consumer is stored only once.
                if (!maps.LocationChildren.ContainsKey(server.address))
                {
                    maps.LocationChildren.Add(server.address, new HashSet<string>());
                }
                maps.LocationChildren[server.address].Add(server.consumer);
                // Only non-default-source roots become their own top-level location nodes.
                // Consumers under a default-source address are attached only if some node in
                // allLocations has that same address string.
                if (!Location.IsDefaultSourceAddress(server.address))
                {
                    maps.UnmanagedRootLocations.Add(server.address);
                }
            }

            // Ensure the no-management-server pseudo-location exists
            // Any orphan nodes will be children of this node
            maps.LocationChildren.Add(string.Empty, new HashSet<string>());

            // Orphans hang under the empty-address location, so a root entry must not use the
            // empty address: Dictionary.Add throws on a duplicate key.
            foreach (var orphan in data.orphan ?? new UpdateHierarchyOrphan[0])
            {
                // Each orphan is a server with no known upstream, so it appears by itself
                maps.ServerNames[orphan.consumer] = orphan.consumerName;
                maps.LocationChildren[string.Empty].Add(orphan.consumer);
            }

            // A link feeds both maps: the consumer sits under the location, and that location sits
            // under the publisher. Names are assigned with the indexer, so when a server appears
            // in several entries the last name read wins.
            foreach (var link in data.link ?? new UpdateHierarchyLink[0])
            {
                maps.ServerNames[link.consumer] = link.consumerName;
                maps.ServerNames[link.publisher] = link.publisherName;

                if (!maps.LocationChildren.ContainsKey(link.address))
                {
                    maps.LocationChildren.Add(link.address, new HashSet<string>());
                }
                maps.LocationChildren[link.address].Add(link.consumer);

                if (!maps.ServerChildren.ContainsKey(link.publisher))
                {
                    maps.ServerChildren.Add(link.publisher, new HashSet<string>());
                }
                maps.ServerChildren[link.publisher].Add(link.address);
            }

            // A leaf adds only the publisher-to-location edge. If no root or link places a
            // consumer at that address, the location node stays childless, which
            // GetNamesOrIdentityTagsOfLeafServers relies on.
            foreach (var leaf in data.leaf ?? new UpdateHierarchyLeaf[0])
            {
                maps.ServerNames[leaf.publisher] = leaf.publisherName;

                if (!maps.ServerChildren.ContainsKey(leaf.publisher))
                {
                    maps.ServerChildren.Add(leaf.publisher, new HashSet<string>());
                }
                maps.ServerChildren[leaf.publisher].Add(leaf.address);
            }

            // Location entries are gathered only so that they can be shown as top-level locations
            // even when nothing updates from them.
            foreach (var location in data.location ?? new UpdateHierarchyLocation[0])
            {
                maps.UnusedLocations.Add(location.address);
            }

            // Convert the maps into a tree structure, where each node is either a location or a server.
            tree = new Tree();

            // Ensure that a 'EVTENIA' location exists as the default source. All others are children of this node
            ITreeNode evteniaSourceLocation = new TreeNode(new UpdateHierarchyLocationNode("EVTENIA"));
            // The root's address is the literal "EVTENIA", and the recursion also looks up
            // LocationChildren under that string.
            tree.SetRoot(evteniaSourceLocation);

            // The empty-address node holds orphan servers. Several queries exclude it through
            // NodeIsRootLocationForOrphanServers.
            ITreeNode noMgmtServerLocation = new TreeNode(new UpdateHierarchyLocationNode(string.Empty));
            evteniaSourceLocation.AddChild(noMgmtServerLocation);

            // All locations with servers directly updating from them that aren't found in the Link or Leaf entries are children of EVTENIA
            List<ITreeNode> allLocations = new List<ITreeNode>();
            // allLocations seeds the first recursion level, so only the nodes added to it get
            // their consumer servers attached.
            allLocations.Add(evteniaSourceLocation);
            allLocations.Add(noMgmtServerLocation);
            foreach (var unusedLocationAddress in maps.UnusedLocations.ToArray())
            {
                // These unused-location nodes are attached to the root but not added to
                // allLocations, so the recursion never looks up children for them.
                if (!Location.IsDefaultSourceAddress(unusedLocationAddress))
                {
                    ITreeNode unusedLocation = new TreeNode(new UpdateHierarchyLocationNode(unusedLocationAddress));
                    evteniaSourceLocation.AddChild(unusedLocation);
                }
            }

            // All unmanaged root locations are also children of EVTENIA
            foreach (var unmanagedRootAddress in maps.UnmanagedRootLocations.ToArray())
            {
                // Every unmanaged root address was added to a HashSet, so each one yields exactly
                // one top-level node.
                ITreeNode unmanagedRoot = new TreeNode(new UpdateHierarchyLocationNode(unmanagedRootAddress));
                evteniaSourceLocation.AddChild(unmanagedRoot);
                allLocations.Add(unmanagedRoot);
            }

            // Level 0 covers the root, the orphan location and the unmanaged roots. Deeper levels
            // come from ServerChildren.
            RecursivelyAddServerAndChildren(allLocations, maps, 0);

            // Just to make sure nothing else consumes this
            allLocations = null;
            evteniaSourceLocation = null;
            noMgmtServerLocation = null;
            maps = null;
            data = null;
            decoder = null;
        }

        /// <summary>
        /// Read by every query method; it is assigned once in the constructor.
        /// </summary>
        public ITree Tree
        {
            get
            {
                Contract.Ensures(tree != null);
                return tree;
            }
        }

        public string[] GetNamesOfLeafServers()
        {
            // Returns display names; the sibling method below returns identity tags using the same
            // criteria.
            return GetNamesOrIdentityTagsOfLeafServers(true);
        }

        public string[] GetIdentityTagsOfLeafServers()
        {
            return GetNamesOrIdentityTagsOfLeafServers(false);
        }

        public string[] GetRootUpdatingLocationAddresses()
        {
            var searchResult = new List<string>();
            // The root's address always comes first, before any child address.
            searchResult.Add((Tree.Root.Value as UpdateHierarchyLocationNode).Address); //Evtenia Source Location

            // Only direct children of the root are considered, meaning the unused locations and
            // unmanaged roots. The empty-address orphan holder is left out and server children are
            // filtered away.
            searchResult.AddRange(Tree.Root.Children.Where(node => UpdateHierarchySearchCriteria.NodeIsLocation.Invoke(node) && !UpdateHierarchySearchCriteria.NodeIsRootLocationForOrphanServers.Invoke(node)).ToList().ConvertAll(node => (node.Value as UpdateHierarchyLocationNode).Address));
            return searchResult.ToArray();
        }

        public string[] GetNamesOfServersInUpdatingChain(string serverIdentityTagArg)
        {
            Contract.Requires(!string.IsNullOrEmpty(serverIdentityTagArg), "serverIdentityTagArg cannot be null or empty.");
            return GetNamesOrIdentityTagsOfServersInUpdatingChain(serverIdentityTagArg, true);
        }

        public string[] GetIdentityTagsOfServersInUpdatingChain(string serverIdentityTagArg)
        {
            Contract.Requires(!string.IsNullOrEmpty(serverIdentityTagArg), "serverIdentityTagArg cannot be null or empty.");
            return GetNamesOrIdentityTagsOfServersInUpdatingChain(serverIdentityTagArg, false);
        }

        public string GetRootUpdatingLocationAddress(string serverIdentityTagArg)
        {
            Contract.Requires(!string.IsNullOrEmpty(serverIdentityTagArg), "serverIdentityTagArg cannot be null or empty.");

            // Restricting the search to server nodes keeps a location whose address equals the tag
            // from matching.
            var searchCriteria = UpdateHierarchySearchCriteria.And(
                UpdateHierarchySearchCriteria.NodeIsServer,
                UpdateHierarchySearchCriteria.NodeMatchesServer(serverIdentityTagArg)
                );

            ITreeNode foundNode = null;
            // An unknown server yields an empty string rather than an exception, and so does a
            // server with no qualifying ancestor.
            if (!Tree.FindNode(searchCriteria, out foundNode))
            {
                return string.Empty;
            }
            Contract.Assert(foundNode != null);
            ITreeNode resultNode = null;
            // The wanted ancestor is a location that either matches NodeIsDefaultSourceLocation
            // itself or whose parent does, i.e. a location at or just below a default source.
            foundNode.FindAncestor(
                UpdateHierarchySearchCriteria.And(
                    UpdateHierarchySearchCriteria.NodeIsLocation,
                    UpdateHierarchySearchCriteria.Or(
                        UpdateHierarchySearchCriteria.NodeIsDefaultSourceLocation,
                        UpdateHierarchySearchCriteria.NodeHasParentThatMatchesCriteria(UpdateHierarchySearchCriteria.NodeIsDefaultSourceLocation))),
                out resultNode);

            if (resultNode == null)
            {
                return String.Empty;
            }

            var resultHierarchyNode = resultNode.Value as UpdateHierarchyLocationNode;
            Contract.Assert(resultHierarchyNode != null);
            Contract.Ensures(!String.IsNullOrEmpty(resultHierarchyNode.Address));
            return resultHierarchyNode.Address;
        }

        public string[] GetNamesOfServersUpdatingFromLocation(string locationAddressArg)
        {
            Contract.Requires(locationAddressArg != null, "locationAddressArg cannot be null");
            // A null address is rejected, but the empty string is allowed and selects the orphan
            // holder location.
            return GetNamesOrIdentityTagsOfServersUpdatingFromLocation(locationAddressArg, true);
        }

        public string[] GetIdentityTagsOfServersUpdatingFromLocation(string locationAddressArg)
        {
            Contract.Requires(locationAddressArg != null, "locationAddressArg cannot be null");
            return GetNamesOrIdentityTagsOfServersUpdatingFromLocation(locationAddressArg, false);
        }

        public string[] GetAddressesOfPotentialUpstreamSources(string serverIdentityTagArg)
        {
            Contract.Requires(!string.IsNullOrEmpty(serverIdentityTagArg), "serverIdentityTagArg cannot be null or empty.");

            // A candidate must be a default target, default source or unmanaged location. It must
            // not be the orphan holder or a location under an orphan server, and it must have no
            // ancestor matching the given server. That last test keeps a server from being offered
            // a source downstream of itself.
            var requirements = UpdateHierarchySearchCriteria.And(
                UpdateHierarchySearchCriteria.Or(
                    UpdateHierarchySearchCriteria.NodeIsDefaultTargetLocation,
                    UpdateHierarchySearchCriteria.NodeIsDefaultSourceLocation,
                    UpdateHierarchySearchCriteria.NodeIsUnmanagedLocation
                 ),
                 UpdateHierarchySearchCriteria.Not(UpdateHierarchySearchCriteria.NodeIsRootLocationForOrphanServers),
                 UpdateHierarchySearchCriteria.Not(UpdateHierarchySearchCriteria.NodeHasAncestorThatMatchesCriteria(UpdateHierarchySearchCriteria.NodeMatchesServer(serverIdentityTagArg))),
                 UpdateHierarchySearchCriteria.Not(UpdateHierarchySearchCriteria.NodeHasParentThatMatchesCriteria(UpdateHierarchySearchCriteria.NodeIsOrphanServer))
             );

            var searchResult = new List<string>();

            // The root is tested on its own here, and its address, if it qualifies, is placed
            // ahead of the descendant matches.
            if (requirements(Tree.Root))
            {
                searchResult.Add((Tree.Root.Value as UpdateHierarchyLocationNode).Address); //Source Location
            }

            searchResult.AddRange((Tree.Root.FindDescendants(requirements).Cast<ITreeNode>().ToList().ConvertAll(node => (node.Value as UpdateHierarchyLocationNode).Address)));
            return searchResult.ToArray();
        }

        public int[] GetNumberOfDownstreamTargets(string[] serverIdentityTagsArg)
        {
            // An empty input array returns an empty result. Otherwise the result has one entry per
            // input tag, in input order.
            Contract.Requires(serverIdentityTagsArg != null, "serverIdentityTagArgs cannot be null or empty.");
            var searchResult = new List<int>();
            if (serverIdentityTagsArg.Length == 0)
            {
                return searchResult.ToArray();
            }
            for (int index = 0; index < serverIdentityTagsArg.Length; index++)
            {
                var serverIdentityTagArg = serverIdentityTagsArg[index];
                Contract.Requires(!String.IsNullOrEmpty(serverIdentityTagArg), "Value in serverIdentityTagArgs cannot be null or empty.");
                ITreeNode serverNode = null;
                // The search matches on the tag alone. A tag that is not found counts as 0 rather
                // than throwing.
                Tree.FindNode(UpdateHierarchySearchCriteria.NodeMatchesServer(serverIdentityTagArg), out serverNode);
                // ChildCount of a server node is the number of location nodes attached under it
                // from ServerChildren. For example, a publisher linked to locations A and B yields
                // 2.
                searchResult.Add(serverNode == null ? 0 : serverNode.ChildCount);
            }
            return searchResult.ToArray();
        }

        public bool[] GetWhetherPrimaryUpstreamSourceConfigured(string[] serverIdentityTagsArg)
        {
            Contract.Requires(serverIdentityTagsArg != null, "serverIdentityTagArgs cannot be null or empty.");
            var searchResult = new List<bool>();
            if (serverIdentityTagsArg.Length == 0)
            {
                return searchResult.ToArray();
            }

            for (int index = 0; index < serverIdentityTagsArg.Length; index++)
            {
                var serverIdentityTagArg = serverIdentityTagsArg[index];
                Contract.Requires(!String.IsNullOrEmpty(serverIdentityTagArg), "Value in serverIdentityTagArgs cannot be null or empty.");
                ITreeNode serverNode = null;
                Tree.FindNode(UpdateHierarchySearchCriteria.NodeMatchesServer(serverIdentityTagArg), out serverNode);
                // A server counts as having an upstream when it is found and is not an orphan. An
                // unknown tag yields false.
                searchResult.Add(serverNode == null ? false : !UpdateHierarchySearchCriteria.NodeIsOrphanServer.Invoke(serverNode));
            }
            return searchResult.ToArray();
        }

        
        public string[] GetNamesOfServers()
        {
            return GetNamesOrIdentityTagsOfServers(true);
        }

        public string[] GetIdentityTagsOfServers()
        {
            return GetNamesOrIdentityTagsOfServers(false);
        }

        public string[] GetAddressesOfLocations()
        {
            var searchResult = new List<string>();
            searchResult.Add((Tree.Root.Value as UpdateHierarchyLocationNode).Address ); //Evtenia Source Location

            // Every location below the root except the orphan holder is listed. An address appears
            // once per node that carries it, so the same address can show up more than once.
            searchResult.AddRange((Tree.Root.FindDescendants(UpdateHierarchySearchCriteria.And(UpdateHierarchySearchCriteria.NodeIsLocation, UpdateHierarchySearchCriteria.Not(UpdateHierarchySearchCriteria.NodeIsRootLocationForOrphanServers)/*Orphan Servers Location*/)).Cast<ITreeNode>().Select(node => (node.Value as UpdateHierarchyLocationNode).Address)));
            return searchResult.ToArray();
        }

        #region Tree construction

        /// <summary>
        /// Private support for construction of tree
        /// </summary>
        class DataMaps
        {
            /// <summary>
            /// Identity tag to display name, filled from every entry kind except location. Every
            /// consumer placed in LocationChildren gets a name here, so the lookup in the recursion
            /// finds it.
            /// </summary>
            public Dictionary<string, string> ServerNames = new Dictionary<string, string>();
            /// <summary>
            /// Root addresses that are not default-source addresses; they become direct children of
            /// the root node.
            /// </summary>
            public HashSet<string> UnmanagedRootLocations = new HashSet<string>();
            /// <summary>
            /// Addresses from location entries; non-default-source ones become direct children of
            /// the root with no expansion.
            /// </summary>
            public HashSet<string> UnusedLocations = new HashSet<string>();
            /// <summary>
            /// Publisher identity tag to the set of location addresses under it, filled from link
            /// and leaf entries.
            /// </summary>
            public Dictionary<string, HashSet<string>> ServerChildren = new Dictionary<string, HashSet<string>>();
            /// <summary>
            /// Location address to the set of consumer identity tags, filled from roots, orphans
            /// (under the empty address) and links.
            /// </summary>
            public Dictionary<string, HashSet<string>> LocationChildren = new Dictionary<string, HashSet<string>>();
        }

        /// <summary>
        /// Recursively build up the tree based on the data maps
        /// </summary>
        private void RecursivelyAddServerAndChildren(List<ITreeNode> locationNodes, DataMaps datamaps, int recursionDepth)
        {
            // Depth 0 is the constructor's call, so up to 101 levels are built before this throws.
            if (recursionDepth > MaxRecursionDepth)
            {
                throw new InvalidOperationException("Exceeded maximum recursion depth while constructing update hierarchy tree.");
            }
            // Collects the location nodes created at this level; they become the input of the next
            // call.
            List<ITreeNode> serverNodes = new List<ITreeNode>();
            // Need to dereference each node to find the address, then look up the sets
            // for servers and locations to get children
            for (int i = 0; i < locationNodes.Count; i++)
            {
                ITreeNode locationNode = locationNodes[i];
                UpdateHierarchyLocationNode locationValue = locationNode.Value as UpdateHierarchyLocationNode;
                string address = locationValue.Address;

                // A location with no recorded consumers stays a leaf in the tree.
                if (!datamaps.LocationChildren.ContainsKey(address))
                {
                    // No children, so stop
                    continue;
                }

                // Children are found by address string, not by node identity. Every node with the
                // same address therefore gets its own copy of the same server subtree.
                var locations = datamaps.LocationChildren[address].ToArray<string>();
                for (int j = 0; j < locations.Length; j++)
                {
                    string identityTag = locations[j];
                    
                    // Wrap these servers in a node and attach it to the parent, 
                    // and record it for processing next recursion
                    ITreeNode serverNode = new TreeNode(new UpdateHierarchyServerNode(identityTag, datamaps.ServerNames[identityTag]));
                    locationNode.AddChild(serverNode);

                    // A server that publishes to no location ends its branch here.
                    if (!datamaps.ServerChildren.ContainsKey(identityTag))
                    {
                        // No children, so stop
                        continue;
                    }

                    var servers = datamaps.ServerChildren[identityTag].ToArray<string>();
                    for (int k = 0; k < servers.Length; k++)
                    {
                        string locationAddress = servers[k];

                        // Wrap each child in a node and attach it to the parent,
                        // and record it for processing next recursion
                        ITreeNode locationChildNode = new TreeNode(new UpdateHierarchyLocationNode(locationAddress));
                        serverNode.AddChild(locationChildNode);
                        serverNodes.Add(locationChildNode);
                    }
                }
            }

            // The recursion stops once a level creates no new location nodes.
            if (serverNodes.Count > 0)
            {
                RecursivelyAddServerAndChildren(serverNodes, datamaps, recursionDepth + 1);
            }
        }
        #endregion

        #region Private Helper Functions

        private string[] GetNamesOrIdentityTagsOfLeafServers(bool getNames)
        {
            // A non-orphan server counts as a leaf if it has no children, or if at least one of
            // its locations has nobody updating from it. For example, a publisher with a leaf
            // entry for location L and no consumer at L qualifies.
            var searchCriteria = UpdateHierarchySearchCriteria.And(
                UpdateHierarchySearchCriteria.NodeIsServer,
                UpdateHierarchySearchCriteria.Not(UpdateHierarchySearchCriteria.NodeIsOrphanServer),
                UpdateHierarchySearchCriteria.Or(
                    UpdateHierarchySearchCriteria.Not(UpdateHierarchySearchCriteria.NodeHasAChild),
                    UpdateHierarchySearchCriteria.NodeHasAChildThatMatchesCriteria(
                        UpdateHierarchySearchCriteria.And(
                            UpdateHierarchySearchCriteria.NodeIsLocation,
                            UpdateHierarchySearchCriteria.Not(UpdateHierarchySearchCriteria.NodeHasAChild)))));

            string[] serverNames = null;
            // Every match is a server node, so the cast to UpdateHierarchyServerNode yields a
            // value; the flag picks Name or IdentityTag.
            serverNames = Tree.Root.FindDescendants(searchCriteria).Cast<ITreeNode>().ToList<ITreeNode>().ConvertAll<UpdateHierarchyServerNode>(node => node.Value as UpdateHierarchyServerNode).ConvertAll<string>(hierarchyNode => getNames ? hierarchyNode.Name : hierarchyNode.IdentityTag).ToArray();
            return serverNames;
        }

        private string[] GetNamesOrIdentityTagsOfServersInUpdatingChain(string serverIdentityTag, bool getNames)
        {
            var searchCriteria = UpdateHierarchySearchCriteria.And(
                    UpdateHierarchySearchCriteria.NodeIsServer,
                    UpdateHierarchySearchCriteria.NodeMatchesServer(serverIdentityTag));

            ITreeNode foundNode = null;
            // An unknown server gives an empty array.
            if (!Tree.FindNode(searchCriteria, out foundNode))
            {
                return new string[0];
            }
            Contract.Assert(foundNode != null);
            var result = new List<string>();
            var node = foundNode;
            // Walks up the parents to the root, keeping only server ancestors, nearest first, and
            // skipping locations. The start server is excluded. For example, in EVTENIA > L1 > S1
            // > L2 > S2 > L3 > S3, the walk from S3 yields [S2, S1].
            while (!node.IsRoot && node.HasParent)
            {
                node = node.Parent;
                Contract.Assert(node != null);
                var hierarchyNode = node.Value as UpdateHierarchyNode;
                Contract.Assert(hierarchyNode != null);
                if (hierarchyNode.Type == UpdateHierarchyNodeType.Server)
                {
                    var serverNode = hierarchyNode as UpdateHierarchyServerNode;
                    Contract.Assert(serverNode != null);
                    result.Add(getNames ? serverNode.Name : serverNode.IdentityTag);
                }
            }

            return result.ToArray(); ;
        }

        private string[] GetNamesOrIdentityTagsOfServersUpdatingFromLocation(string locationAddress, bool getNames)
        {
            Contract.Requires(locationAddress != null, "locationAddress cannot be null.");

            ITreeNode locationNode = null;
            // Only the node FindNode returns is used. Other nodes with the same address are not
            // read, even though they carry identical server subtrees.
            Tree.FindNode(UpdateHierarchySearchCriteria.NodeMatchesLocation(locationAddress), out locationNode);
            if (locationNode == null)
            {
                // No match
                return new string[0];
            }

            // Collect all servers that are immediate children of any node that matches the locationAddress
            var servers = locationNode.Children.Where(node => UpdateHierarchySearchCriteria.NodeIsServer(node)).ToList().ConvertAll(node => node.Value as UpdateHierarchyServerNode).ConvertAll<string>(serverNode => getNames ? serverNode.Name : serverNode.IdentityTag).ToArray();
            return servers;
        }

        private string[] GetNamesOrIdentityTagsOfServers(bool getNames)
        {

            // Every server node below the root is listed, so a server repeated under several nodes
            // with the same location address appears once per node.
            var serversNodes = Tree.Root.FindDescendants(UpdateHierarchySearchCriteria.NodeIsServer).Cast<ITreeNode>();
            var serverNames = serversNodes.Select(node => (getNames ? (node.Value as UpdateHierarchyServerNode).Name : (node.Value as UpdateHierarchyServerNode).IdentityTag)).ToArray();
            return serverNames;
        }

        #endregion
    }
}
