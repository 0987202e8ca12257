using Evtenia.Management.Collections;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

namespace Evtenia.Management.Sddma
{
    /// <summary>
    /// Represents a list of updating hierarchies (sourcing/connectivity chains) used for updating.
    /// </summary>
    [Guid ( "582215AB-5EC5-44a1-86F5-FBA4342DA3D2" )]
    [ComVisible ( true )]
    public interface IUpdateHierarchy
    {
        /// <summary>
        /// The updating hierarchy as a tree.
        /// </summary>
        ITree Tree { get; }

        /// <summary>
        /// Gets the names of the leaf servers in the hierarchy. The top node in the updating tree is not a server, so leaf servers are all the actual servers in the hierarchy minus the first one in the actual updating chain.
        /// </summary>
        /// <returns>The names of the leaf servers in the hierarchy.</returns>
        [SuppressMessage ( "Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "Too much processing." )]
        string[] GetNamesOfLeafServers();

        /// <summary>
        /// Gets the identity tags of the leaf servers in the hierarchy. The top node in the updating tree is not a server, so the leaf servers are all the servers in the hierarchy minus the first one in the actual updating chain.
        /// </summary>
        /// <returns>The identity tags of the leaf servers in the hierarchy.</returns>
        [SuppressMessage ( "Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "Too much processing." )]
        string[] GetIdentityTagsOfLeafServers();

        /// <summary>
        /// Gets the addresses of the unmanaged upstream locations from where leaf servers are ultimately updating.
        /// </summary>
        /// <returns>The addresses of the root updating locations.</returns>
        [SuppressMessage ( "Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "Too much processing." )]
        string[] GetRootUpdatingLocationAddresses();

        /// <summary>
        /// Gets the names of all the upstream servers from the specified server until the root updating server in a chain.
        /// </summary>
        /// <param name="serverIdentityTagArg">The identity tag of the server whose chain is to be used.</param>
        /// <returns>The names of all the upstream servers from the specified server until the root updating server in a chain.</returns>
        string[] GetNamesOfServersInUpdatingChain ( string serverIdentityTagArg );

        /// <summary>
        /// Gets the identity tags of all the upstream servers from the specified server until the root updating server in a chain.
        /// </summary>
        /// <param name="serverIdentityTagArg">The identity tag of the server whose chain is to be used.</param>
        /// <returns>The identity tags of all the upstream servers from the specified server until the root updating server in a chain.</returns>
        string[] GetIdentityTagsOfServersInUpdatingChain ( string serverIdentityTagArg );

        /// <summary>
        /// Gets the address of the unmanaged upstream location from where a server is updating.
        /// </summary>
        /// <param name="serverIdentityTagArg">The identity tag of the server whose chain is to be used.</param>
        /// <returns>The address of the unmanaged upstream updating location.</returns>
        string GetRootUpdatingLocationAddress ( string serverIdentityTagArg );

        /// <summary>
        /// Gets the names of all the servers until the leaf servers from a given location.
        /// </summary>
        /// <param name="locationAddressArg">The address of the location whose servers and their connectivity branches are to be used.</param>
        /// <returns>The names of all the servers until the leaf servers from a given location.</returns>
        string[] GetNamesOfServersUpdatingFromLocation ( string locationAddressArg );

        /// <summary>
        /// Gets the identity tags of all the servers until the leaf servers from a given location.
        /// </summary>
        /// <param name="locationAddressArg">The address of the location whose servers and their connectivity branches are to be used.</param>
        /// <returns>The identity tags of all the servers until the leaf servers from a given location.</returns>
        string[] GetIdentityTagsOfServersUpdatingFromLocation ( string locationAddressArg );

        /// <summary>
        /// Gets the addresses of upstream updating sources for a specified server, excluding predefined locations.
        /// </summary>
        /// <param name="serverIdentityTagArg">The identity tag of the server whose potential upstream sources are going to be found.</param>
        /// <returns>The addresses of upstream updating sources for a specified server.</returns>
        string[] GetAddressesOfPotentialUpstreamSources ( string serverIdentityTagArg );

        /// <summary>
        /// Gets the number of servers that are updating from each of the provided list of servers.
        /// </summary>
        /// <param name="serverIdentityTagsArg">The identity tags of the servers whose number of downstream targets are going to be found.</param>
        /// <returns>The number of servers that are updating from each of the specified servers.</returns>
        int[] GetNumberOfDownstreamTargets ( string[] serverIdentityTagsArg );

        /// <summary>
        /// Gets whether the primary upstream source is configured for each of the provided list of servers.
        /// </summary>
        /// <param name="serverIdentityTagsArg">The identity tags of the servers whose whether the primary upstream source is configured is to be checked.</param>
        /// <returns>Whether the primary upstream source is configured for each of the specified servers.</returns>
        bool[] GetWhetherPrimaryUpstreamSourceConfigured ( string[] serverIdentityTagsArg );

        /// <summary>
        /// Gets the names of all the servers in the hierarchy. Note that the top updating chain node is not a server.
        /// </summary>
        /// <returns>The names of all the server nodes in the hierarchy.</returns>
        string[] GetNamesOfServers();

        /// <summary>
        /// Gets the identity tags of all the servers in the hierarchy. Note that the top updating chain node is not a server.
        /// </summary>
        /// <returns>The identity tags of all the server nodes in the hierarchy.</returns>
        string[] GetIdentityTagsOfServers();

        /// <summary>
        /// Gets the addresses of all the locations in the hierarchy.
        /// </summary>
        /// <returns>The addresses of all the location nodes in the hierarchy.</returns>
        string[] GetAddressesOfLocations();
    }
}
