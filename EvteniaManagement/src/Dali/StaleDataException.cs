using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace Evtenia.Management.Dali
{
	/// <summary>
	/// StaleDataException ...
	/// </summary>
	/// <remarks>
	/// <para>
	/// </para>
	/// </remarks>
	/// <history>
	/// </history>
	[Serializable]
	public class StaleDataException : SECException
	{
		//////////////////////////////////////////////////////////////////////
        /// Public interface
        
        /// <summary>
        /// Constructor <c>StaleDataException</c> ...
        /// </summary>
        public StaleDataException() : this("One or more data fields have changed since the last data fetch operation: the update operation has been aborted..")
        {
        }

        /// <summary>
        /// Constructor <c>StaleDataException</c> ...
        /// </summary>
        public StaleDataException(string message) : base(-2147219949, message)
        {
        }

        /// <summary>
        /// Constructor <c>StaleDataException</c> ...
        /// </summary>
        public StaleDataException(string message, Exception exception) : base(-2147219949, message, exception)
        {
        }

        /// <summary>
        /// Constructor <c>StaleDataException</c> ...
        /// </summary>
        protected StaleDataException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
	}
}
