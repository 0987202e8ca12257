using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace Evtenia.Management.Dali
{
	/// <summary>
	/// SPException ...
	/// </summary>
	/// <remarks>
	/// <para>
	/// </para>
	/// </remarks>
	/// <history>
	/// </history>
	[Serializable]
	public class SPException : SECException
	{
		//////////////////////////////////////////////////////////////////////
		/// Members

        /// <summary>
        /// Field <c>m_errorCode</c> ...
        /// </summary>
        private int m_errorCode;

		//////////////////////////////////////////////////////////////////////
        /// Public interface

        /// <summary>
        /// Constructor <c>SPException</c> ...
        /// </summary>
        public SPException() : this("Stored procedure call returned an error.")
        {
        }

        /// <summary>
        /// Constructor <c>SPException</c> ...
        /// </summary>
        public SPException(string message) : base(-2147219952, message)
        {
        }

        /// <summary>
        /// Constructor <c>SPException</c> ...
        /// </summary>
        public SPException(string message, Exception exception) : base(-2147219952, message, exception)
        {
        }

        /// <summary>
        /// Constructor <c>SPException</c> ...
        /// </summary>
        protected SPException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // Walks every entry rather than calling GetInt32, so a stream written without
            // "SPErrorCode" still deserialises and leaves the code at zero.
            foreach (SerializationEntry entry in info)
            {
                if (entry.Name == "SPErrorCode")
                {
                    m_errorCode = (int)entry.Value;
                }
            }
        }

        /// <summary>
        /// Constructor <c>SPException</c> ...
        /// </summary>
        public SPException(int errorCode): this("")
        {
            // Chains to the empty message so Message shows only the error code line, with no
            // leading newline.
            m_errorCode = errorCode;
        }

        /// <summary>
        /// Property <c>ErrorCode</c> ...
        /// </summary>
        public int ErrorCode
        {
            get { return m_errorCode; }
        }

		/// <summary>
		/// Method <c>GetObjectData</c> ...
		/// </summary>
		/// <remarks>
		/// <para>
        /// This method must be overridden to enable .NET remoting
        /// to serialise the exception.
		/// </para>
		/// </remarks>
		/// <history>
		/// </history>
        [SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info != null)
            {
                // Stored under the same name the serialisation constructor searches for; renaming
                // one side silently drops the code across remoting.
                info.AddValue("SPErrorCode", m_errorCode);
            }

            base.GetObjectData(info, context);
        }

        /// <summary>
        /// Property <c>Message</c> ...
        /// </summary>
        /// <remarks>
        /// <para>
        /// Appends the stored procedure error code to the message when it is set.
        /// </para>
        /// </remarks>
        /// <history>
        /// </history>
        public override string Message
        {
            get
            {
                string result = base.Message;

                // Zero means no stored procedure code was set, so the message is left unchanged.
                if (m_errorCode != 0)
                {
                    // The newline is only added when there is base text, so a code-only exception
                    // does not start with a blank line.
                    if (result.Length > 0)
                    {
                        result += System.Environment.NewLine;
                    }
                    // A null format provider uses the current culture; for example code 50001
                    // appends "Stored procedure call returned error: 50001".
                    result += "Stored procedure call returned error: " + m_errorCode.ToString((IFormatProvider)null);
                }
                return result;
            }
        }
		
	}
}
