using System;
using System.Runtime.InteropServices;

namespace Evtenia.Management.DomainInfrastructure
{
	/// <summary>
	/// IUnitOfWork is an interface defining the contract
	/// for dirty object tracking and persistence.
	/// The UnitOfWork is a realisation of the 'Unit of Work'
	/// pattern where-by a logical business transaction
	/// is tracked within a class instance.
	/// </summary>
	[Guid("5740BD6E-2001-47ab-A65A-35AEC83D16EB")]
    [ComVisible(true)]
	public interface IUnitOfWork
	{
		#region Unit of Work Registration Methods
		
		/// <summary>
		/// It is used to register the new domain object as one that 
		/// has been newly instantiated within the workspace to potentially
		/// be persisted.
		/// </summary>
		[ComVisible(false)]
		void RegisterNew( IDomainObject objArg );

		/// <summary>
		/// It is used to register the domain object as a newly loaded 
		/// entity within the workspace that is currently
		/// fully synchronised with the persistent store.
		/// </summary>
		[ComVisible(false)]
		void RegisterClean( IDomainObject objArg );

		/// <summary>
		/// It is used to register the domain object as dirty to indicate
		/// changed state since it was loaded.
		/// </summary>
		[ComVisible(false)]
		void RegisterDirty( IDomainObject objArg );

		/// <summary>
		/// It is used to register the domain object as deleted
		/// within the workspace, with removal to the persistent
		/// store queued pending commit.
		/// </summary>
		[ComVisible(false)]
		void RegisterDeleted( IDomainObject objArg );

		/// <summary>
		/// Unregisters an object from the UnitOfWork i.e. detaches it.
		/// Commits and discards are clearing houses for objects
		/// so typically workspaces wrap individual transactions.
		/// This is used when we want a commit of the whole workspace
		/// (i.e. the unit of work) but without a particular object
		/// that has been registered.
		/// </summary>
		/// <param name="objArg">The obj arg.</param>
		[ComVisible(false)]
		void Unregister( IDomainObject objArg );

		/// <summary>
		/// Checks to see if a specific instance is attached to the workspace.
		/// </summary>
		/// <param name="objArg">The obj arg.</param>
		/// <returns></returns>
		[ComVisible(false)]
		bool IsRegistered( IDomainObject objArg );

		#endregion

		#region Properties
		/// <summary>
		/// Gets the identity map.
		/// </summary>
		/// <value>The identity map.</value>
		[ComVisible(false)]
		IIdentityMap IdentityMap { get; }

		/// <summary>
		/// Gets the type persistence registrar.
		/// </summary>
		/// <value>The type persistence registrar.</value>
		[ComVisible(false)]
		ITypePersistenceRegistrar TypePersistenceRegistrar { get; }

		/// <summary>
		/// Gets the database session holder.
		/// </summary>
		/// <value>The database session holder.</value>
		[ComVisible(false)]
		IDatabaseSessionHolder DatabaseSessionHolder { get; }
		#endregion

		#region Commit/Discard Methods
		/// <summary>
		/// Commits the unit of work - all objects
		/// registered as new, modified or deleted will be persisted 
		/// synchronously.
		/// The IDomainObject.DomainObjectCommitted()
		/// method will be called for any demarcated life-cycle events for the 
		/// IDomainObject instances.
		/// </summary>
		void Commit();

		/// <summary>
		/// Discards all objects from the unit ofwork - not explicitly calling 
		/// CommitChanges or any discard methods before garbage collection will
		/// perform an implicit CommitChanges() event.
		/// </summary>
		void Discard();
		#endregion
	}
}
