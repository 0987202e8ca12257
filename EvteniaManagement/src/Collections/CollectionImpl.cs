/*
 * Wraps a List<T> behind ICollection<T> and keeps a Dirty flag that Add, Clear and Remove raise.
 * Nothing in the class lowers it, so callers reset it through the setter once they have handled
 * the changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Evtenia.Management.Collections {

	public class CollectionImpl<T> : ICollection<T> {
		public CollectionImpl() {
			m_items = new List<T>();
		}
		
		/// <summary>
		/// Each element is cast to T, so any element of another type makes construction throw
		/// InvalidCastException.
		/// </summary>
		public CollectionImpl( IEnumerable collection ) {
			m_items = new List<T>();
			foreach( object item in collection ) {
				m_items.Add( (T)item );
			}				
		}

        public CollectionImpl(IEnumerable<T> collection)
        {
            m_items = new List<T>(collection);
        }

		public ReadOnlyCollection<T> AsReadOnly() {
			return m_items.AsReadOnly();
		}

		public void Add( T item ) {	
			m_items.Add( item );
			m_dirty = true;
		}
        
		public void Clear() {	
			m_items.Clear();
			m_dirty = true;		
		}
		
		public bool Contains( T item ) {
			return m_items.Contains( item );	
		}
		
		public void CopyTo( T[] array, int arrayIndex ) {
			m_items.CopyTo( array, arrayIndex );
		}
		
		public int Count {
			get { return m_items.Count; }
		}
		
		public bool IsReadOnly {
			get { return ((ICollection<T>)m_items).IsReadOnly; }
		}
		
		/// <summary>
		/// Dirty is set before the removal, so it becomes true even when the item is absent and
		/// Remove returns false.
		/// </summary>
		public bool Remove( T item ) {
			m_dirty = true;			
			return m_items.Remove( item );
		}

		public T[] ToArray() {
			return m_items.ToArray();
		}
		
		public T ItemAt( int index ) {
			return m_items[ index ];
		}

		public IEnumerator<T> GetEnumerator() {
			return m_items.GetEnumerator();
		}	
		
		IEnumerator IEnumerable.GetEnumerator() {
			return m_items.GetEnumerator();
		}
		
		/// <summary>
		/// Changes made by subclasses through this list bypass the Dirty flag.
		/// </summary>
		protected List<T> Items {
		    get { return m_items; }
		}
		
		public bool Dirty {
		    get { return m_dirty; }
		    set { m_dirty = value; }
		}
		
		private List<T> m_items;
		private bool m_dirty = false;
	}
}
