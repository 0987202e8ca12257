using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace Evtenia.Management.Dali
{
	/// <summary>
	/// ObjectNotFoundException ...
	/// </summary>
	/// <remarks>
	/// <para>
	/// </para>
	/// </remarks>
	/// <history>
	/// </history>
	[Serializable]
	public class ObjectNotFoundException : SECException
	{
		//////////////////////////////////////////////////////////////////////
        /// Public interface

        /// <summary>
        /// Constructor <c>ObjectNotFoundException</c> ...
        /// </summary>
        public ObjectNotFoundException(): this("Object not found.")
        {
        }

        /// <summary>
        /// Constructor <c>ObjectNotFoundException</c> ...
        /// </summary>
        public ObjectNotFoundException(string message) : base(-2147219951, message)
        {
        }

        /// <summary>
        /// Constructor <c>ObjectNotFoundException</c> ...
        /// </summary>
        public ObjectNotFoundException(string message, Exception exception) : base(-2147219951, message, exception)
        {
        }

        /// <summary>
        /// Constructor <c>ObjectNotFoundException</c> ...
        /// </summary>
        protected ObjectNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
	}
}
