/*
 * String collection whose copy constructor casts each source element to string; a new copy starts
 * with Dirty false.
 */
using System.Collections;

namespace Evtenia.Management.Collections {
	public class MarkedStringCollection : CollectionImpl<string>, IMarkedStringCollection {

		public MarkedStringCollection() : base() { }
				
		public MarkedStringCollection( IMarkedStringCollection collection ) : base( (IEnumerable)collection ) { }
	}
}
