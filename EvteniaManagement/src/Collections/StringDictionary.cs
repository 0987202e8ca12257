using System.Diagnostics.Contracts;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System;

namespace Evtenia.Management.Collections 
{
	/// <summary>
	/// This dictionary cannot contain null keys, but can contain null values.
	/// </summary>
	[Serializable]
	public class StringDictionary:Dictionary<string,string>, IStringDictionary, IHashableObject
	{
		public StringDictionary():base(){}
		
		protected StringDictionary( SerializationInfo info, StreamingContext context ):base( info, context ){}
		
		/// <summary>
		/// Clears existing entries before loading, so deserializing replaces the contents rather
		/// than merging into them.
		/// </summary>
		private void AssignFrom( SerialisedDictionary serialisedDict )
		{
			Contract.Requires( serialisedDict != null );

			this.Clear();
			// A missing entry array is read as an empty dictionary.
			foreach ( KeyValuePair entry in serialisedDict.entry ?? new KeyValuePair[ 0 ] )
				try
				{
					this.Add( entry.key, entry.value );
				}
				catch ( ArgumentException x )
				{
					// Duplicate or null keys in the data mean the input is corrupt rather than a
					// caller mistake.
					throw new SerializationException( "Serialized dictionary data is corrupt.", x );
				}
		}
		
		#region Methods
		
		/// <summary>
		/// Adds the specified key and value to the dictionary.
		/// </summary>
		/// <param name="key">The key of the element to add.</param>
		/// <param name="value">The value of the element to add.</param>
		public void Add( string key, string value )
		{
			Contract.Requires( key != null );
			try
			{
				base.Add( key, value );
			}
			catch ( ArgumentException x )
			{
				// The base exception message is unhelpful. Don't let it bubble.
				throw new GeneralException( "Key already exists.", x ); 
			}
		}
		
		/// <summary>
		/// Removes the value with the specified key from the dictionary.
		/// </summary>
		/// <param name="key">The key of the element to remove.</param>
		public void Remove( string key )
		{
			Contract.Requires( key != null );
			base.Remove( key );
		}
		
		#endregion Methods
		
		#region Properties
		
		/// <summary>
		/// Gets a collection containing the keys in the dictionary.
		/// </summary>
		public IStringCollection Keys
		{
			get
			{
				// The keys are copied into a new collection, so changes to the result do not
				// affect the dictionary.
				string[] keys = new string[ this.Count ];
				base.Keys.CopyTo( keys, 0 );
				IStringCollection collection = new StringCollection();
				collection.AddRange( keys );
				return collection;
			}
		}
		
		/// <summary>
		/// Gets a collection containing the values in the dictionary.
		/// </summary>
		public IStringCollection Values
		{
			get
			{
				string[] values = new string[ this.Count ];
				base.Values.CopyTo( values, 0 );
				IStringCollection collection = new StringCollection();
				collection.AddRange( values );
				return collection;
			}
		}
		
		#endregion Properties

		public string ItemAt( string key )
		{
			// A missing key returns null, which cannot be told apart from a key whose stored value
			// is null.
			return this.ContainsKey( key ) ? base[ key ] : null;
		}
		
		public void SetAt( string key, string value )
		{
			if ( this.ContainsKey( key ) ) base[ key ] = value;
			else Add( key, value );
		}
		
		public string Serialize()
		{
			SerialisedDictionary serialisedDict = new SerialisedDictionary();
			List<KeyValuePair> ourKeysValuesPairs = new List<KeyValuePair>();
			KeyValuePair ourKeyValuePair; 
			// Entry order follows the enumeration order of the dictionary, so two equal
			// dictionaries may produce different XML.
			foreach ( string key in this.Keys )
			{
				ourKeyValuePair=new KeyValuePair();
				ourKeyValuePair.key = key;
				ourKeyValuePair.value = this.ItemAt( key );
				ourKeysValuesPairs.Add(ourKeyValuePair);
			}
			serialisedDict.entry=ourKeysValuesPairs.ToArray();
			
			SerialisedDictionaryScribe scribe = new SerialisedDictionaryScribe();
			string content = null;
			try
			{
				 content = scribe.ToXml( serialisedDict );
				}
			catch(InvalidOperationException msg)
			{
			throw new SerializationException( "Failed to serialize StringDictionary.", msg );	
			}
			Contract.Ensures( !String.IsNullOrEmpty( content ) );
			
			return content;
		}
		
		public void Deserialize( string content )
		{
			Contract.Requires( !String.IsNullOrEmpty( content ) );
			try 
			{
				this.AssignFrom( (new SerialisedDictionaryScribe()).FromXml( content ) );
			}
			catch ( InvalidOperationException x )
			{
				throw new SerializationException( "Failed to deserialize StringDictionary.", x );
			}
		}
		
		public void Deserialize( Stream content )
		{
			Contract.Requires( content != null );
			try 
			{
				this.AssignFrom( (new SerialisedDictionaryScribe()).FromXml( content ) );
			}
			catch ( InvalidOperationException x )
			{
				throw new SerializationException( "Failed to deserialize StringDictionary.", x );
			}
		}
		
		public Hash GetObjectHash()
		{
			Hasher hasher = Hasher.Create();
			foreach ( string key in this.Keys )
			{
				// NullHash sits between the key hash and the value hash so that the key/value
				// boundary affects the digest.
				hasher.With( Hasher.GetHash( key ).ToString() + Hash.NullHash.ToString() + Hasher.GetHash( this.ItemAt( key ) ).ToString() );
			}
			return hasher.Digest();
		}

        bool IStringDictionary.ContainsValue(string value)
        {
            return this.ContainsValue(value);
        }
	}
}
