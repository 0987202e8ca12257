using System;

namespace Evtenia.Management.Sddma
{
    using Evtenia.Management.Collections;

    /// <summary>
    /// Base class for UpdateHierarchyNode implmentation.
    /// </summary>
    public abstract class UpdateHierarchyNode : IUpdateHierarchyNode
    {
        #region Constructor

        /// <summary>
        /// Create a <see cref="UpdateHierarchyNode"/> of a certain <see cref="UpdateHierarchyNodeType"/> of content per arguments.
        /// </summary>
        public UpdateHierarchyNode(UpdateHierarchyNodeType type)
        {
            // The node type is fixed at construction and cannot change afterwards.
            this.type = type;
        }
        #endregion

        #region Data

        //
        // private data
        //
        private UpdateHierarchyNodeType type;

        #endregion

        #region Public Methods

        /// <inheritdoc/>
        public abstract string Data { get; }

        /// <summary>
        /// Get the type of this hierarchy node.
        /// </summary>
        public UpdateHierarchyNodeType Type
        {
            get
            {
                return type;
            }
        }

        #endregion Public Methods
    }
}
