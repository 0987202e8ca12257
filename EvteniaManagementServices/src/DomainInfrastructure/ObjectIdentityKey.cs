using System;
using Evtenia.Management.Common;
using Evtenia.Management.DomainInfrastructure;

namespace Evtenia.Management.Services.DomainInfrastructure
{
	/// <summary>
	/// Key used for identifying item-type combinations.
	/// </summary>
	internal struct ObjectIdentityKey : IEquatable<ObjectIdentityKey>
	{
		#region Fields

		/// <summary>
		/// The id.
		/// </summary>
		public readonly Int32 Id;
		/// <summary>
		/// The type.
		/// </summary>
		public readonly System.Type Type;

		#endregion
		#region Constructors

		/// <summary>
		/// Explicit construct with id and type.
		/// </summary>
		/// <param name="id">The id.</param>
		/// <param name="type">The type.</param>
		public ObjectIdentityKey(Int32 id, System.Type type)
		{
			Id = id;
			Type = type;
		}

		/// <summary>
		/// Construtor for a specific domain object.
		/// </summary>
		/// <param name="domainObject">The object.</param>
		public ObjectIdentityKey(IDomainObject domainObject)
		{
			Contract.Assert(domainObject != null);

			Id = domainObject.Id;
			// Uses the runtime type rather than the declared type, so the key depends on the
			// concrete class of the object.
			Type = domainObject.GetType();
		}

		#endregion
		#region methods

		/// <summary>
		/// Compares two object identity keys.
		/// </summary>
		/// <param name="obj">Second object.</param>
        /// <returns>true if they are the same.</returns>
        public override bool Equals(object obj)
		{
            Contract.Assert(obj != null);
            // Casting throws InvalidCastException when obj is not an ObjectIdentityKey, rather
            // than returning false.
            return Equals((ObjectIdentityKey)obj);
		}

		/// <summary>
		/// Hash code.
		/// </summary>
		public override int GetHashCode()
		{
			int hashCode = ((Id).GetHashCode());
			// XOR of the id hash and the type hash; equal keys always produce equal hashes, as
			// dictionary lookup requires.
			hashCode = hashCode ^ ((Type).GetHashCode());
			return hashCode;
		}

		/// <summary>
		/// Test for equality.
		/// </summary>
		public bool Equals(ObjectIdentityKey other)
		{
			// A key built with the default constructor has a null Type, and this line throws
			// NullReferenceException for it.
			return Id == other.Id && Type.Equals(other.Type);
		}

		#endregion
	}
}
