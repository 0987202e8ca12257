using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;

namespace Evtenia.Management.Collections
{
    /// <summary>
    /// Describes the interface for an N-ary tree object model.
    /// </summary>
    [Guid("FCBCB2D8-5DD3-47c9-9936-C9D4642F0987")]
    [ComVisible(true)]
    public interface ITreeNode
    {
        #region Common Properties
        /// <summary>
        /// Object access within a tree node.
        /// </summary>
        object Value { get; set; }

        /// <summary>
        /// Determines whether this instance is associated with a root node.
        /// </summary>
        /// <value>A specific boolean.</value>
        bool HasRoot { get; }

        /// <summary>
        /// It is a reference to the root of the tree structure.
        /// </summary>
        ITreeNode Root { get; }

        /// <summary>
        /// It is used to set the referrence.
        /// </summary>
        /// <param name="rootArg">The root arg.</param>
        void SetRoot(ITreeNode rootArg);

        /// <summary>
        /// Determines whether this instance is root.
        /// </summary>
        /// <value><c>true</c> if this instance is root; otherwise, <c>false</c>.</value>
        bool IsRoot { get; }
        #endregion

        #region Parent Related Methods and Properties

        /// <summary>
        /// Gets a value indicating whether this instance has parent.
        /// </summary>
        /// <value><c>true</c> if this instance has parent; otherwise, <c>false</c>.</value>
        bool HasParent{ get; }

        /// <summary>
        /// Gets the parent.
        /// </summary>
        /// <value>The parent.</value>
        ITreeNode Parent { get; }

        /// <summary>
        /// Sets the parent.
        /// </summary>
        /// <param name="parentArg">The parent arg.</param>
        void SetParent(ITreeNode parentArg);
        #endregion

        #region Ancestor Related Methods and Properties
        /// <summary>
        /// It is used to determine whether something is a descendant of this instance.
        /// </summary>
        /// <param name="nodeArg"></param>
        /// <returns></returns>
        bool IsDescendantOf(ITreeNode nodeArg);

        /// <summary>
        /// Finds the ancestor.
        /// </summary>
        /// <param name="criteriaArg">The criteria arg.</param>
        /// <param name="ancestorArg">The ancestor arg.</param>
        /// <returns></returns>
		[ComVisible(false)]
        int FindAncestor(Predicate<ITreeNode> criteriaArg, out ITreeNode ancestorArg);
        #endregion

        #region Child Related Methods and Properties

        /// <summary>
        /// Determines whether this instance has children.
        /// </summary>
        /// <value><c>true</c> if this instance has children; otherwise, <c>false</c>.</value>
        bool HasChildren { get; }

        /// <summary>
        /// Gets the child count.
        /// </summary>
        /// <value>The child count.</value>
        int ChildCount { get; }

        /// <summary>
        /// Gets the children.
        /// </summary>
        /// <value>The children.</value>
        [ComVisible(false)]
        ReadOnlyCollection<ITreeNode> Children { get; }

        /// <summary>
        /// Gets the direct decendants of the tree node.
        /// </summary>
        /// <returns>A list of tree nodes that are direct decendants.</returns>
        IEnumerable GetChildren();

        /// <summary>
        /// Adds the specific tree node object to this instance. The same object will
        /// be used and not a copy made.
        /// </summary>
        /// <param name="childArg">The child arg.</param>
        void AddChild(ITreeNode childArg);

        /// <summary>
        /// It is used to determine whether something is a parent of this instance ( predicate argument ).
        /// </summary>
        /// <param name="childArg">The child arg.</param>
        /// <returns></returns>
        bool IsParentOf(ITreeNode childArg);
        #endregion

        #region Descendant Related Methods and Properties
        /// <summary>
        /// It is used to determine whether something is an ancestor of this instance.
        /// </summary>
        /// <param name="nodeArg"></param>
        /// <returns></returns>
        bool IsAncestorOf(ITreeNode nodeArg);

        /// <summary>
        /// Finds the descendant.
        /// </summary>
        /// <param name="criteriaArg">The criteria arg.</param>
        /// <param name="descendantArg">The descendant arg.</param>
        /// <returns></returns>
		[ComVisible(false)]
        int FindDescendant(Predicate<ITreeNode> criteriaArg, out ITreeNode descendantArg);
        #endregion

        #region Removal Methods
        /// <summary>
        /// Removes the specified child argument.
        /// </summary>
        /// <param name="childArg">The child arg.</param>
        void RemoveChild(ITreeNode childArg);

        /// <summary>
        /// Removes the children.
        /// </summary>
        void RemoveAllChildren();

        #endregion

        #region Finding Methods
        /// <summary>
        /// Finds any nodes in the whole tree that matches the specified predicate.
        /// </summary>
        /// <param name="criteriaArg">The criteria arg.</param>
        /// <returns></returns>
		[ComVisible(false)]
        IEnumerable FindDescendants(Predicate<ITreeNode> criteriaArg);
        #endregion

        #region Miscellaneous

        /// <summary>
        /// Searches the decendants using the specified search order and returns an enumeration of them.
        /// </summary>
        /// <returns>An enumeration of decendants.</returns>
        IEnumerable GetDescendants(TreeSearchOrder searchOrderArg);
        #endregion
    }

    /// <summary>
    /// An enumeration of tree search orders.
    /// </summary>
    [Guid("F3D05BDF-8D11-4cc9-8EF8-BF61EB81E3E2")]
    [ComVisible(true)]
    public enum TreeSearchOrder
    {
        /// <summary>
        /// Depth-first search order.
        /// </summary>
        DepthFirst = 0,
        /// <summary>
        /// Breadth-first search order.
        /// </summary>
        BreadthFirst = 1
    }
}
