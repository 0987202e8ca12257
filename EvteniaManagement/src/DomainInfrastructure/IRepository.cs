using System;

namespace Evtenia.Management.DomainInfrastructure
{
	/// <summary>
	/// Interface declaring method contract for generic Repository implementations.
	/// Repositories provide an object collection semantic on top of the underlying 
	/// data store and hide from consumers any knowledge of the underlying data store.
	/// </summary>
	/// <typeparam name="TDomainObject">TDomainObject represents the type
	/// of Domain Object that the Repository maintains a collection of.
	/// T can be either an Identifiable domain object or a Value.
	/// </typeparam>
	public interface IRepository<TDomainObject>
		where TDomainObject : IDomainObject
	{
		/// <summary>
		/// Registers a domain object for Insert persistence.
		/// </summary>
		void Add( TDomainObject objArg );

		/// <summary>
		/// Registers a domain object for Delete persistence.
		/// </summary>
		void Delete( TDomainObject objArg );

		/// <summary>
		/// Registers a domain object for Deletion without actually
		/// submitting it for persistence.
		/// </summary>
		void Discard( TDomainObject objArg );

		/// <summary>
		/// Gets a domain object instance from its persistent
		/// id.
		/// </summary>
		TDomainObject GetById( int idArg );
	}
}
