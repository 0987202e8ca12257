using System.Diagnostics.Contracts;
using System.Collections.Specialized;
using System.Collections.Generic;
using System;

namespace Evtenia.Management.Collections
{
	/// <summary>
	/// String list that reports bad indexes as GeneralException and hashes both the position and
	/// the text of each item.
	/// </summary>
	public class StringCollection : System.Collections.Specialized.StringCollection, IStringCollection, IHashableObject
	{
  		public StringCollection():base(){}

		public StringCollection( IEnumerable<string> strings)
			:base()
		{
			this.AddRange( strings );
		}
		
		public static StringCollection Empty
		{
			get
			{
				return new StringCollection();
			}
		}
		
		#region Methods
		
		/// <summary>
		/// Adds the elements of a System.Collections.Generic.IEnumerable<string> to the end of
		/// the System.Collections.Specialized.StringCollection.
		/// </summary>
		/// <param name="value">The System.Collections.Generic.IEnumerable<string> whose elements
		/// should be added to the end of the System.Collections.Specialized.StringCollection.
		/// The collection itself cannot be null, but it can contain elements that are null.</param>
		public void AddRange( IEnumerable<string> value )
		{
			Contract.Requires( value != null );
			// The sequence is copied into an array first because the base class accepts only
			// arrays; a lazy sequence is read once.
			base.AddRange( ( new List<string>( value ) ).ToArray() );
		}
		
		public void AddRange( string[] value )
        {
			Contract.Requires( value != null );
            base.AddRange( value );
		}

        int IStringCollection.Add(string value)
        {
            return this.Add(value);
        }
		
		/// <summary>
		/// Removes the element at the specified index of the System.Collections.Specialized.StringCollection.
		/// </summary>
		/// <param name="index">The zero-based index of the element to remove.</param>
		public void RemoveAt(int index)
		{
			try 
			{
				base.RemoveAt( index );
			}
			catch ( ArgumentOutOfRangeException x ) 
			{
				// Out-of-range indexes, including negative ones, come out as GeneralException so
				// callers handle a single exception type.
				throw new GeneralException( "Invalid index value.", x );
			}
		}
		
		/// <summary>
		/// Copies the elements of the System.Collections.Specialized.StringCollection to an System.Array,
		/// starting at a particular System.Array index .
		/// </summary>
		/// <param name="array">The one-dimensional System.Array that is the destination of the elements copied
		/// from System.Collections.Specialized.StringCollection. The System.Array must have zero-based indexing.</param>
		/// <param name="index">The zero-based index in array at which copying begins.</param>
		public void CopyTo(string[] array, int index)
		{
			Contract.Requires( array != null );
			try 
			{
				base.CopyTo( array, index );
			}
			catch ( ArgumentOutOfRangeException x ) 
			{
				throw new GeneralException( "Invalid index value.", x );
			}
			catch ( ArgumentException x ) 
			{
				throw new GeneralException( "Error copying to array.", x ); 
			}
		}

        bool IStringCollection.Contains(string x)
        {
            return this.Contains(x);
        }
		
		/// <summary>
		/// Inserts a string into the System.Collections.Specialized.StringCollection at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index at which value should be inserted.</param>
		/// <param name="value">The System.String to insert. The value can be null.</param>
		public void Insert(int index, string value)
		{
			try
			{
				base.Insert( index, value );
			}
			catch ( ArgumentOutOfRangeException x ) 
			{
				throw new GeneralException( "Invalid index value.", x ); 
			}
		}

        int IStringCollection.IndexOf(string x)
        {
            return this.IndexOf(x);
        }
		
		/// <summary>
		/// Returns the string at given index.
		/// </summary>
		/// <param name="index">The zero-based index of the value to return.</param>
		/// <returns>The value at the specified index.</returns>
		public string ItemAt(int index)
		{
			try
			{
				return base[ index ];
			}
			catch ( ArgumentOutOfRangeException x ) 
			{
				throw new GeneralException( "Invalid index value.", x ); 
			}
		}

        void IStringCollection.Remove(string x)
        {
            this.Remove(x);
        }
		
		/// <summary>
		/// Inserts the string at the specified index replacing the item that was there. If index is
		/// equal to the number of items in the list, then the new item is appended to the end.
		/// </summary>
		/// <param name="index">The zero-based index location.</param>
		/// <param name="value">The new value.</param>
		public void SetAt(int index, string value)
		{
			try
			{
				base[ index ] = value;
			}
			catch ( ArgumentOutOfRangeException x ) 
			{
				throw new GeneralException( "Invalid index value.", x ); 
			}
		}
		
		public Hash GetObjectHash()
		{
			Hasher hasher = Hasher.Create();
			for ( int index = 0 ; index < this.Count ; index++ )
			{
				// Each entry is hashed with its index, for example "0 a" and "1 b", so the same
				// strings in another order give another hash.
				hasher.With( String.Format( "{0} {1}", index, this.ItemAt( index ) ) );
			}
			return hasher.Digest();
		}
		
		#endregion Methods
	}
}
