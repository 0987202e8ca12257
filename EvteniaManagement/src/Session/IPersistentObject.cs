using System.Collections.Generic;

using Evtenia.Management.Auditing.Interfaces;

namespace Evtenia.Management.Session
{
	/// <summary>
	/// IPersistentObject is a decorator interface that wraps
	/// domain objects and provides the business execution environment
	/// with behaviours beyond those exposed by IDomainObject during the
	/// lifecycle of a business transaction, session or rule evaluation.
	/// </summary>
	public interface IPersistentObject
	{
		/// <summary>
		/// Gets the id.
		/// </summary>
		/// <value>The id.</value>
		int Id { get; }

		/// <summary>
		/// Gets the name of the persistent object.
		/// </summary>
		/// <value>The name.</value>
		string Name { get; }

		/// <summary>
		/// Gets a value indicating whether this <see cref="IPersistentObject"/> is modified.
		/// </summary>
		/// <value><c>true</c> if modified; otherwise, <c>false</c>.</value>
		bool Modified { get; }

		/// <summary>
		/// Forces the modified.
		/// </summary>
		void ForceModified();

		/// <summary>
		/// Gets the referencing objects.
		/// </summary>
		/// <returns></returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification="Method has the potential to throw.")]
        ICollection<IPersistentObject> GetReferencingObjects();

		/// <summary>
		/// Updates the database object.
		/// </summary>
		void UpdateDatabaseObject( AuditEventBatch auditEventBatch );

		/// <summary>
		/// Databases the object committed.
		/// </summary>
		void DatabaseObjectCommitted();

		/// <summary>
		/// Databases the object rollback.
		/// </summary>
		void DatabaseObjectRollback();
	}
}
