using System;

namespace Evtenia.Management.Sddma
{
    /// <summary>
    /// Represents a location instance in an <see cref="UpdateHierarchy"/>.
    /// </summary>
    public class UpdateHierarchyLocationNode : UpdateHierarchyNode
    {
        /// <summary>
        /// Create an <see cref="UpdateHierarchyLocationNode"/> gathering all <see cref="Server"/> updating using
        /// the location indicated by <see cref="Address"/>.
        /// </summary>
        /// <param name="address">
        /// The address.
        /// </param>
        public UpdateHierarchyLocationNode(string address) : base( UpdateHierarchyNodeType.Location )
        {
            Contract.Requires( address != null, "address cannot be null." );

            this.address = address;
        }

        #region Data

        private readonly string address;

        #endregion

        #region Public Methods

        /// <summary>
        /// Get the address ( FQDN, IP or URI ).
        /// </summary>
        public string Address
        {
            get
            {
                return address;
            }
        }
        
        /// <summary>
        /// Gets a Boolean value indicating whether or not the <see cref="Address"/> identifies the root of the hierarchy.
        /// </summary>
        public bool IsRootOfHierarchy
        {
            get
            {
                // An empty address is the orphan root and never the hierarchy root, even if the
                // default-source check would accept it.
                return !IsRootForOrphanServers
                    ? Location.IsDefaultSourceAddress(address)
                    : false;
            }
        }

        /// <summary>
        /// Gets a Boolean value indicating whether or not the <see cref="Address"/> identifies the root for orphan servers.
        /// </summary>
        public bool IsRootForOrphanServers
        {
            get
            {
                // An empty string marks the root node that gathers servers with no update
                // location.
                return address.Length == 0;
            }
        }

        /// <inheritdoc/>
        public override string Data
        {
            get
            {
                return address;
            }
        }

        #endregion Public Methods
    }
}
