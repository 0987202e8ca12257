namespace Evtenia.Management.Sddma
{
    /// <summary>
    /// Represents a server instance in an <see cref="UpdateHierarchy"/>.
    /// </summary>
    public class UpdateHierarchyServerNode : UpdateHierarchyNode
    {
        /// <summary>
        /// Create an <see cref="UpdateHierarchyServerNode"/> identified by arguments.
        /// </summary>
        public UpdateHierarchyServerNode(string identityTag, string name) : base( UpdateHierarchyNodeType.Server )
        {
            Contract.Requires( !string.IsNullOrEmpty( identityTag ), "identityTag cannot be null or empty." );
            Contract.Requires( !string.IsNullOrEmpty( name ), "name cannot be null or empty." );

            this.identityTag = identityTag;
            this.name = name;
        }

        #region Data

        private readonly string name;
        private readonly string identityTag;

        #endregion Data

        #region Public Methods

        /// <summary>
        /// Get the server identity tag.
        /// </summary>
        public string IdentityTag
        {
            get
            {
                return identityTag;
            }
        }

        /// <summary>
        /// Get the server name.
        /// </summary>
        public string Name
        {
            get
            {
                return name;
            }
        }

        /// <inheritdoc/>
        public override string Data
        {
            get
            {
                // A tab separates the identity tag and name, for example "T1" and "srv" give
                // "T1\tsrv".
                return identityTag + '\t' + name;
            }
        }

        #endregion Public Methods
    }
}
