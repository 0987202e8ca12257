using System;
using System.Collections.ObjectModel;

namespace Evtenia.Management.DomainInfrastructure
{
	/// <summary> 
	/// Interface declaring method contract for an implementation of the Identity Map Pattern.
	/// Exposes access to the contained Identity Map collection.
	/// </summary>
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1715:IdentifiersShouldHaveCorrectPrefix")]
    public interface IIdentityMap
    {
		/// <summary>
		/// Checks to determine whether the IdentityMap contains the given domain object.
		/// The object and all types above it in the inheritance hierarchy are checked.
		/// </summary>
		/// <param name="obj">Any domain object</param>
		/// <returns>True if object is contained, otherwise false</returns>
		bool Contains( IDomainObject obj );

		/// <summary>
		/// Checks to determine whether the IdentityMap contains the given domain object.
		/// </summary>
		/// <param name="obj">Any domain object</param>
		/// <returns>True if object is contained, otherwise false</returns>
		bool Contains( int id, Type type );
		
		/// <summary>
		/// Checks to determine whether the IdentityMap contains the given domain object.
		/// </summary>
		/// <param name="obj">Any domain object</param>
		/// <returns>True if object is contained, otherwise false</returns>
		bool Contains<T>( int id );

		/// <summary>
		/// Gets the number of objects within the Identity Map.
		/// </summary>
		int Count { get; }
		
		/// <summary>
		/// Looks up an object by its id and type.
		/// </summary>
		IDomainObject Find( int id, Type type );

		/// <summary>
		/// Typed form of Find.
		/// </summary>
		T Find<T>( int id ) where T : IDomainObject;

		/// <summary>
		/// Returns every cached object of the type.
		/// </summary>
		ReadOnlyCollection<IDomainObject> FindAll( Type type );
		
		/// <summary>
		/// Typed form of FindAll.
		/// </summary>
		ReadOnlyCollection<T> FindAll<T>() where T : IDomainObject;
    }
}
