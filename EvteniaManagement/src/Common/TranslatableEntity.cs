/*
 * Represents a translatable item as a token, a group and a dictionary of insert values, and
 * round-trips it through text. ToString writes the parts into a StringDictionary and serializes
 * it, with the inserts stored as a nested serialized dictionary string, and Parse reverses that.
 * The hash covers all three parts.
 */
using System.Diagnostics.Contracts;
using System;

using Evtenia.Management.Collections;

namespace Evtenia.Management.Common
{
	public class TranslatableEntity:ValueObject, ITranslatable
	{
		private readonly string token;
		private readonly string group;
		/// <summary>
		/// Only the reference is readonly; callers can still change the dictionary's contents
		/// through Inserts after construction.
		/// </summary>
		private readonly IStringDictionary inserts;

		public TranslatableEntity( string token, string group)
		{
			Contract.Requires( !String.IsNullOrEmpty( token ) );
			Contract.Requires( !String.IsNullOrEmpty( group ) );

			this.token = token;
			this.group = group;
			this.inserts = new StringDictionary();
		}
		
		public static TranslatableEntity Parse( string representation )
		{
			Contract.Requires( !String.IsNullOrEmpty( representation ) );
			
			StringDictionary dictionary = new StringDictionary();
			dictionary.Deserialize( representation );

			// A missing or empty Token or Group rejects the text, while a missing Inserts key is
			// accepted because ToString omits it when there are no inserts.
			if ( 
				! dictionary.ContainsKey( "Token" ) ||
				String.IsNullOrEmpty( dictionary.ItemAt( "Token" ) ) ||
				! dictionary.ContainsKey( "Group" ) ||
				String.IsNullOrEmpty( dictionary.ItemAt( "Group" ) ) )
			{
				throw new InvalidOperationException( "String representation of translatable entity was invalid." );
			}
			
			TranslatableEntity entity = new TranslatableEntity( dictionary.ItemAt( "Token" ), dictionary.ItemAt( "Group" ) );
			if ( dictionary.ContainsKey( "Inserts" ) ) entity.inserts.Deserialize( dictionary.ItemAt( "Inserts" ) );
			return entity;
		}

		public static bool TryParse( string representation, out TranslatableEntity entity )
		{
			entity = null;
			try
			{
				entity = TranslatableEntity.Parse( representation );
			}
			catch
			{
				// Any exception from Parse, such as a SerializationException from unreadable XML
				// or the InvalidOperationException above, gives false with entity left null.
				return false;
			}
			return true;
		}
        
		#region Properties
		
		public string Token
		{
			get
			{
				Contract.Ensures( !string.IsNullOrEmpty( token ) );
				return token;
			}
		}
		
		public string Group
		{
			get
			{
				Contract.Ensures( !string.IsNullOrEmpty( group ) );
				return group;
			}
		}
		
		public IStringDictionary Inserts
		{
			get
			{
				Contract.Ensures( inserts != null );
				return inserts;
			}
		}
		
		#endregion Properties
		
		public override string ToString()
		{
			StringDictionary dictionary = new StringDictionary();
			dictionary.Add( "Token", this.token );
			dictionary.Add( "Group", this.group );
			if ( this.inserts.Count > 0 ) dictionary.Add( "Inserts", this.inserts.Serialize() );
			return dictionary.Serialize();
		}
				
		public override Hash GetObjectHash()
		{
			return Hasher.Create().With( this.token ).With( this.group ).With( this.inserts ).Digest();
		}
	}
}
