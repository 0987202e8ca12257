/*
 * Holds an optional root node and searches it, testing the root itself before its descendants.
 */
using System;

namespace Evtenia.Management.Collections {

	public class Tree : ITree {
		public Tree() {}

		#region ITree Members

		public ITreeNode Root {
			get { return m_root; }
		}

		/// <summary>
		/// Makes the node top-level by clearing its parent and pointing its root at itself; passing
		/// null empties the tree.
		/// </summary>
		public void SetRoot( ITreeNode root ) {
			m_root = root;
			if( m_root != null ) {
				m_root.SetParent( null );
				m_root.SetRoot( m_root );
			}
		}

		public bool HasRoot {
			get { return ( m_root != null ); }
		}

		public bool FindNode( Predicate<ITreeNode> criteria, out ITreeNode foundNode ) {
			Contract.Requires( criteria != null );
			foundNode = null;

			if( ! HasRoot )
				return false;

			Contract.Assert( Root != null );
			if( criteria( Root ) ) {
				foundNode = Root;
				return true;
			}

			// The root was already tested, so only descendants are searched here, and any positive
			// count means a match was found.
			int numFound = Root.FindDescendant( criteria, out foundNode );
			if( numFound > 0 )
				Contract.Assert( foundNode != null );

			return ( numFound > 0 );
		}

		#endregion

		#region Private fields
		private ITreeNode m_root = null;
		#endregion
	}
}
