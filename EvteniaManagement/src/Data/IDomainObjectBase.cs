using System.Timers;

namespace Evtenia.Management.Data
{
	/// <summary>
	/// Interface defining the contract for all domain 
	/// objects to base their behaviour upon.
	/// </summary>
	public interface IDomainObjectBase
	{
		/// <summary>
		/// The Database Identifier property provides access
		/// to the persistent Id of the record in the 
		/// underlying database (and its the same as the record
		/// in the table that this object models).
		/// </summary>
		int Id { get; }

        /// <summary>
        /// The UPRN is a read/write property on DomainObjectBase and VirtualDomainObject. The management 
        /// server will have its own implementation but the write operation will be implemented by concrete
        /// sub-classes that use it and the property may not be used anywhere else. The property accepts a
        /// byte-array representation of the UPRN.
        /// </summary>
        byte[] Uprn { get; set; }
	}
}
