/*
 * Keeps a mutable tree of nodes, each holding an arbitrary value, with the parent link, the child
 * list and the root link kept consistent in both directions. SetParent and AddChild call each
 * other so that linking from either side updates both ends, and each checks the other's state so
 * the exchange stops after one round. After a move, SetRoot pushes the parent's root down through
 * the moved subtree. Ancestor lookups walk parent links upward, and descendant lookups enumerate
 * the subtree depth-first or breadth-first.
 */
using System.Diagnostics.Contracts;

namespace Evtenia.Management.Collections {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Diagnostics.CodeAnalysis;

	public class TreeNode:ITreeNode {
		/// <summary>
		/// A node counts as root only when this field refers to the node itself; null means no root
		/// is assigned, which is the state after construction and after detaching.
		/// </summary>
		private ITreeNode root;
		private ITreeNode parent;
		private object value;

		private List<ITreeNode> children;

		public TreeNode(object value) {
			this.root = null;
			this.parent = null;
			this.value = value;
			this.children = new List<ITreeNode>();
		}

		#region ITreeNode Members

		public object Value {
			get {
				return this.value;
			}
			set {
				this.value = value;
			}
		}

		public bool HasRoot {
			get {
				return (this.root != null);
			}
		}

		public ITreeNode Root {
			get {
				return this.root;
			}
		}

		/// <summary>
		/// Sets this node's root, then recursively the same root on every node below it. A root may
		/// only be set to itself; any other node may take its parent's root (null without a parent)
		/// or itself.
		/// </summary>
		public void SetRoot(ITreeNode root) {
			if (this.IsRoot) {
				Contract.Requires(Object.ReferenceEquals(this.root, this));
				Contract.Requires(Object.ReferenceEquals(root, this), "Cannot change the root of a root node to anything other than itself.");
			} else {
				Contract.Requires(Object.ReferenceEquals(root, this.parent == null ? null : this.parent.Root) || root != null && !root.IsRoot && Object.ReferenceEquals(root, this), "Cannot set the root of a non-root node to anything other than the root of its parent or null or itself.");
			}
			this.root = root;
			foreach (ITreeNode child in this.children) {
				Contract.Assert(child != null);
				child.SetRoot(this.root);
			}
		}

		public bool IsRoot {
			get {
				if (Object.ReferenceEquals(this.root, this)) {
					Contract.Assert(!this.HasParent);
					return true;
				}
				return false;
			}
		}

		public bool HasParent {
			get {
				return (this.parent != null);
			}
		}

		public ITreeNode Parent {
			get {
				return this.parent;
			}
		}

		/// <summary>
		/// Order of a move: leave the old parent's child list, store the new parent, register with
		/// it through AddChild, then inherit its root. Passing null detaches the node and clears
		/// its root.
		/// </summary>
		public void SetParent(ITreeNode parent) {
			
			Contract.Requires( ! Object.ReferenceEquals(this, parent), "Cannot set a node as its own parent.");
			if(parent != null) {
			Contract.Requires( ! this.IsAncestorOf(parent), "Cannot set a decendant node as parent.");
			}
			if( this.IsRoot) {
				Contract.Assert(!this.HasParent);
				if (parent == null) return;
				Contract.Requires(false, "Cannot set a node as the parent of a root node.");
			}
			if(this.parent != null) {
			Contract.Assert(Object.ReferenceEquals(this.Root, this.parent.Root));
			}

			// Re-setting the same parent returns early, so the node is not removed and
			// re-appended, which would move it to the end of the parent's child list.
			if (parent != null && this.parent != null && Object.ReferenceEquals(parent, this.parent)) {
				return;
			}
			
			// When RemoveChild is the caller it has already dropped this node from the list, so
			// this check skips calling it again; without it the two methods would keep calling
			// each other.
			if (this.parent != null && this.parent.Children.Contains(this))
			{
				this.parent.RemoveChild(this);
			}

			this.parent = parent;
			if(this.parent != null) {
			this.parent.AddChild(this);
			}

			this.SetRoot(parent != null ? this.parent.Root : null);
		}
		

		/// <summary>
		/// Roots are compared by reference, so two nodes whose roots are both null pass this test
		/// and the upward search decides.
		/// </summary>
		public bool IsDescendantOf(ITreeNode node) {
			Contract.Requires(node != null);
			if (Object.ReferenceEquals(node, this)) return false; // node is not its own descendant
			if (!Object.ReferenceEquals(node.Root, this.Root)) return false; // not in the same tree

			ITreeNode ancestor;
			int distance = this.FindAncestor(delegate(ITreeNode match) {
				return Object.ReferenceEquals(match, node);
			}, out ancestor);

			// FindAncestor returns either -1 or a count of at least 1.
			Contract.Assert(distance != 0);

			return distance > 0;
		}

		// Finds an ancestor of the current node that matches criteria.
		// If found, returns a positive integer representing the distance from
		// node to the matching ancestor and sets ancestor to the matching node.
		// If no match is found, returns -1.
		// This method always returns and always assigns ancestor.
		public int FindAncestor(Predicate<ITreeNode> criteria, out ITreeNode ancestor) {
			// Example: from a grandchild with criteria matching its grandparent, the loop steps to
			// the parent (count 1, no match), then the grandparent (count 2, match) and returns 2.
			// The walk also stops after checking a node that is root or has no parent.
			Contract.Requires(criteria != null);

			ancestor = null;

			ITreeNode node = this;
			int count = 0;
			do {
				if (!node.HasParent) break;
				node = node.Parent;
				Contract.Assert(node != null);
				++count;
				if (criteria(node)) {
					ancestor = node;
					break;
				}
			} while (!node.IsRoot);

			return ancestor == null ? -1 : count;
		}

		public bool HasChildren {
			get {
				return this.children.Count > 0;
			}
		}

		public int ChildCount {
			get {
				return this.children.Count;
			}
		}

		public ReadOnlyCollection<ITreeNode> Children {
			get {
				return this.children.AsReadOnly();
			}
		}

		public IEnumerable GetChildren() {
			foreach (ITreeNode child in this.children) {
				Contract.Ensures(child != null);
				Contract.Ensures(this.IsParentOf(child));
				yield return child;
			}
		}

		public void AddChild(ITreeNode child) {
			Contract.Requires(child != null);
			Contract.Requires(!Object.ReferenceEquals(this, child), "Cannot set a node as its own child.");
			Contract.Requires(!this.IsDescendantOf(child), "Cannot add an ancestor node as a child.");
			if(!this.children.Contains(child)) 
				this.children.Add(child);
			// SetParent calls back into AddChild, which then finds the child already listed and
			// its Parent already set to this node, so nothing more happens.
			if(!child.HasParent || !Object.ReferenceEquals(child.Parent, this))
			{
				child.SetParent(this);
			}
		}

		public void RemoveChild(ITreeNode child) {
			Contract.Requires(child != null);
			if(this.children.Contains(child)) 
				this.children.Remove(child);
			// SetParent(null) sees this node no longer lists the child, so it does not call
			// RemoveChild back.
			child.SetParent(null);
			child.SetRoot(null);
		}

		public bool IsParentOf(ITreeNode child) {
			bool containsInChild = this.children.Contains(child);
			bool nodeIsTheParent = Object.ReferenceEquals(child.Parent, this);
			// The child list and the child's Parent link must agree.
			Contract.Assert((containsInChild && nodeIsTheParent) || (!containsInChild && !nodeIsTheParent));
			return nodeIsTheParent;
		}

		public bool IsAncestorOf(ITreeNode node) {
			Contract.Requires(node != null);
			if (!Object.ReferenceEquals(node.Root, this.Root)) return false; // not in the same tree
			return node.IsDescendantOf(this);
		}

		// Finds a descendant that matches criteria and returns the distance
		// from the node the method was called on to the descendant.
		// Returns -1 on failure.
		// This method always returns and always assigns descendant.
		public int FindDescendant(Predicate<ITreeNode> criteria, out ITreeNode descendant) {
			Contract.Requires(criteria != null);

			descendant = null;

			// Breadth-first order makes the match found the one nearest in depth; its distance is
			// then counted by walking back up to this node.
			foreach (ITreeNode child in this.GetDescendants(TreeSearchOrder.BreadthFirst)) {
				Contract.Assert(child != null);
				if (criteria(child)) {
					descendant = child;
					break;
				}
			}

			if (descendant == null) return -1;

			ITreeNode parent = null;
			int count = descendant.FindAncestor(match => {
				Contract.Assert(match != null);
				return Object.ReferenceEquals(match, this);
			}, out parent);
			Contract.Assert(Object.ReferenceEquals(parent, this));
			Contract.Assert(count > 0);
			return count;
		}

		public void RemoveAllChildren() {
			while (this.children.Count > 0) { // Can't iterate over the children collection while we're removing, so just do the first one until they're gone
				ITreeNode last = this.children[0]; 
					
				Contract.Assert(last != null);
				this.RemoveChild(last);
			}
			Contract.Ensures(this.children.Count == 0);
		}

			public IEnumerable FindDescendants(Predicate<ITreeNode> criteria) {
			foreach (ITreeNode child in this.GetDescendants(TreeSearchOrder.BreadthFirst)) {
				Contract.Assert(child != null);
				// A null criteria yields every descendant.
				if (criteria == null || criteria(child)) {
					yield return child;
				}
			}
		}

		/// <summary>
		/// Example: for A with children B and C, where B has child D, depth-first yields B, D, C
		/// and breadth-first yields B, C, D. The node itself is never yielded.
		/// </summary>
		public IEnumerable GetDescendants(TreeSearchOrder searchOrder) {
			if (searchOrder == TreeSearchOrder.DepthFirst) {
				foreach (ITreeNode child in this.Children) {
					Contract.Assert(child != null);
					yield return child;

					foreach (ITreeNode descendant in child.GetDescendants(TreeSearchOrder.DepthFirst)) {
						Contract.Assert(descendant != null);
						yield return descendant;
					}
				}
			}
			else if (searchOrder == TreeSearchOrder.BreadthFirst) {
				Queue<ITreeNode> queue = new Queue<ITreeNode>();
				ITreeNode node = this;
				while (node != null) {
					foreach (ITreeNode child in node.Children) {
						Contract.Assert(child != null);
						queue.Enqueue(child);
					}
					if (queue.Count == 0) break;
					node = queue.Dequeue();
					Contract.Ensures(node != null);
					yield return node;
				}
			}
		}
		#endregion

	}
}
