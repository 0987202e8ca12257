using System;

using Evtenia.Management.Dali;

namespace Evtenia.Management
{
    /// <summary>
    /// Class <c>EndpointStatus</c> holds the status information sent from the endpoint.
    /// </summary>
    /// <remarks>
    /// <para>
    /// </para>
    /// </remarks>
    /// <history>
    /// </history>
    public class EndpointStatus
 
	{
        /// <summary>
        /// Variable <c>type</c> ...
        /// </summary>
        private String type;

        /// <summary>
        /// Variable <c>protocolVersion</c> ...
        /// </summary>
        private String protocolVersion;

        /// <summary>
        /// Variable <c>softwareVersion</c> ...
        /// </summary>
        private String softwareVersion;

        /// <summary>
        /// Variable <c>timestamp</c> ...
        /// </summary>
        private DateTime timestamp;

        /// <summary>
        /// Variable <c>errorCode</c> ...
        /// </summary>
        private int errorCode;

        /// <summary>
        /// Variable <c>data</c> ...
        /// </summary>
        private String data;


        /// <summary>
        /// Constructor for this object
        /// </summary>
        /// <remarks>
        /// <para>
        /// Default constructor.
        /// </para>
        /// </remarks>
        /// <history>
        /// </history>
        public EndpointStatus()
		{
		}
		
		/// <summary>
        /// Property <c>Type</c> ...
		/// </summary>
		/// <remarks>
		/// <para>
        /// Gets or sets the value of the event type.
		/// </para>
		/// </remarks>
		/// <history>
		/// </history>
        public string Type
        {
            get { return type;}
            set { type = value;}
        }

		/// <summary>
        /// Property <c>ProtocolVersion</c> ...
		/// </summary>
		/// <remarks>
		/// <para>
        /// Gets or sets the protocol version used by Endpoint Agent
		/// </para>
		/// </remarks>
		/// <history>
		/// </history>
        public string ProtocolVersion
        {
            get { return protocolVersion; }
            set { protocolVersion = value; }
        }

		/// <summary>
        /// Property <c>SoftwareVersion</c> ...
		/// </summary>
		/// <remarks>
		/// <para>
        /// Gets or sets the software version of Endpoint Agent.
		/// </para>
		/// </remarks>
		/// <history>
		/// </history>
        public string SoftwareVersion
        {
            get { return softwareVersion; }
            set { softwareVersion = value; }
        }

		/// <summary>
        /// Property <c>Timestamp</c> ...
		/// </summary>
		/// <remarks>
		/// <para>
        /// Gets or sets the value of the time when this status was produced.
		/// </para>
		/// </remarks>
		/// <history>
		/// </history>
        public DateTime Timestamp
        {
            // Defaults to DateTime.MinValue when the sender supplies no time.
            get { return timestamp;}
            set { timestamp = value;}
        }

        /// <summary>
        /// Property <c>ErrorCode</c> ...
        /// </summary>
        /// <remarks>
        /// <para>
        /// Gets or sets the error code
        /// If the error code is not zero, this indicates that the product has sent an error instead of the rest of the
        /// status
        /// </para>
        /// </remarks>
        /// <history>
        /// </history>
        public int ErrorCode
        {
            // A nonzero value means the endpoint sent an error in place of the rest of the status,
            // so the other fields may be unset.
            get { return errorCode; }
            set { errorCode = value; }
        }

        /// <summary>
        /// Property <c>Data</c> ...
		/// </summary>
		/// <remarks>
		/// <para>
        /// Gets or sets status payload where it is not being parsed.
		/// </para>
		/// </remarks>
		/// <history>
		/// </history>
        public string Data
        {
            // The raw payload is kept as text when it is not parsed into fields.
            get { return data; }
            set { data = value; }
        }
    }
}
