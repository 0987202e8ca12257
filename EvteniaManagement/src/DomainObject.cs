using System.Diagnostics.Contracts;

namespace Evtenia.Management
{
	/// <summary>
	/// Base class for all domain objects. It combines the concepts of identity
	/// (strong ID based object identity) and value objects (hashed object state),
	/// producing an object that is identifiable, comparable, and assignable in
	/// an unambiguous manner.
	/// </summary>
    
	public abstract class DomainObject
        : ValueObject, IDomainObject
	{
		#region construction
        
		/// <summary>
		/// Objects created without an ID get temporary negative IDs, -1, -2 and so on, which cannot
		/// collide with the positive IDs assigned later through the internal setter.
		/// </summary>
		public DomainObject()
            : this(System.Threading.Interlocked.Decrement(ref DomainObject.nextId) + 1)
        {
		    // The decrement is atomic, so objects created at the same time on different
		    // threads receive distinct temporary IDs.
        }

	    internal DomainObject(int id)
		{
			this.id = id;
		}
		#region public properties

		/// <summary>
		/// The ID of the object instance. This value is used as a unique identifier
		/// for all <see cref="IDomainObject"/> instances, which is much more efficient
		/// than using a hash string for the object ID.
		/// </summary>
		public int Id
		{
			get
			{
				// Zero is never handed out: default construction starts at -1 and the setter
				// requires a positive value.
				Contract.Ensures(this.id != 0);
				return this.id;
			}
            internal set
			{
				Contract.Requires(value > 0);
				this.id = value;
			}
		}

		#endregion
		#endregion
		#region fields

	    private int id;

        private static int nextId = -1; // these values are used to get unique IDs for domain objects transiently
		#endregion
	}
}
