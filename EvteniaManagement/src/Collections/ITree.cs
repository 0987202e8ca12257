using System;
using System.Runtime.InteropServices;

namespace Evtenia.Management.Collections
{
    /// <summary>
    /// ITree is an interface for tree based structures.
    /// </summary>
    [Guid("D050BB5F-0190-47d9-AD49-248F89DCC807")]
    [ComVisible(true)]
    public interface ITree
    {
        /// <summary>
        /// Gets the root node of the tree.
        /// </summary>
        /// <value>The root.</value>
        ITreeNode Root { get; }

        /// <summary>
        /// Sets the root of the tree. This method will also call SetRoot on all children.
        /// </summary>
        /// <param name="rootArg">The root arg.</param>
        void SetRoot(ITreeNode rootArg);

        /// <summary>
        /// Gets a value indicating whether this instance has root.
        /// </summary>
        /// <value><c>true</c> if this instance has root; otherwise, <c>false</c>.</value>
        bool HasRoot { get; }

        /// <summary>
        /// Finds the node.
        /// </summary>
        /// <param name="criteriaArg">The criteria arg.</param>
        /// <param name="foundNodeArg">The found node arg.</param>
        /// <returns></returns>
		[ComVisible(false)]
        bool FindNode(Predicate<ITreeNode> criteriaArg, out ITreeNode foundNodeArg);
    }
}
