using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace Evtenia.Management.Dali
{
	/// <summary>
	/// DuplicateDataException ...
	/// </summary>
	/// <remarks>
	/// <para>
	/// </para>
	/// </remarks>
	/// <history>
	/// </history>
	[Serializable]
	public class DuplicateDataException : SECException
	{
		//////////////////////////////////////////////////////////////////////
        /// Public interface
        
        /// <summary>
        /// Constructor <c>DuplicateDataException</c> ...
        /// </summary>
        public DuplicateDataException() : this("Duplicate data detected during insert or update operation.")
        {
        }

        /// <summary>
        /// Constructor <c>DuplicateDataException</c> ...
        /// </summary>
        public DuplicateDataException(string message) : base(-2147219950, message)
        {
        }

        /// <summary>
        /// Constructor <c>DuplicateDataException</c> ...
        /// </summary>
        public DuplicateDataException(string message, Exception exception) : base(-2147219950, message, exception)
        {
        }

        /// <summary>
        /// Constructor <c>DuplicateDataException</c> ...
        /// </summary>
        protected DuplicateDataException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
	}
}
