namespace Evtenia.Management.Protocol.WebControl
{
	using System;
	using System.IO;
	using System.Text;
	using Protocol.Parser;
	using Evtenia.Management.Utils;

	/// <summary>
	/// Utility for deserializing a Web Control status received from an enpoint.
	/// </summary>
	public class StatusParser
	{
		#region Public Methods

		/// <summary>
		/// Deserializes the specified XML stream into a Web Control status.
		/// </summary>
		/// <param name="xmlStream">The XML stream.</param>
		/// <returns>The status along with the Web Control status data.</returns>
		public ParsedData Parse(Stream xmlStream)
		{
			Contract.Requires(xmlStream != null, "xmlStream cannot be null.");

			Scribe scribe = new Scribe();

			Evtenia.Management.Protocol.Parser.status statusObj = scribe.FromXml<Evtenia.Management.Protocol.Parser.status>(xmlStream);

			// This must run first because it rejects any status whose type is not exactly
			// "WebControl", and it also guarantees that meta and data are non-null before data is
			// read.
			VerifyAndSetDefaultValues(statusObj);

			Evtenia.Management.Protocol.Parser.WebControlStatus webControlStatus = null;
			// Unlike the event parser, status has a single data element. Its text nodes are joined
			// with newlines to rebuild the embedded WebControlStatus XML.
			var statusData = string.Join(Environment.NewLine, statusObj.data.Text);

			using (var statusDataStream = new MemoryStream(Encoding.UTF8.GetBytes(statusData)))
			{
				webControlStatus = scribe.FromXml<Evtenia.Management.Protocol.Parser.WebControlStatus>(statusDataStream);
			}
			VerifyAndSetDefaultValues(webControlStatus);

			ParsedData parsedData = new ParsedData(statusObj, webControlStatus);
			return parsedData;
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Verifies the contents and sets default values for required element or attribute values, if necessary.
		/// </summary>
		/// <param name="statusObj">The status obj.</param>
		private static void VerifyAndSetDefaultValues(status statusObj)
		{
			Contract.Assert(statusObj != null);

			if (statusObj.type != "WebControl")
			{
				throw new InvalidOperationException("The status type should be WebControl");
			}

			if (statusObj.meta == null)
			{
				throw new InvalidOperationException("Missing meta element.");
			}

			if (statusObj.data == null)
			{
				throw new InvalidOperationException("Missing data element.");
			}

			// Timestamps earlier than DefaultValues.DbDateTime are raised to it, so a missing or
			// default timestamp never goes below the earliest value the storage accepts.
			if (statusObj.meta.timestamp < DefaultValues.DbDateTime)
			{
				statusObj.meta.timestamp = DefaultValues.DbDateTime;
			}

			// Uses the same fallbacks as the event parser: "1.0" for the protocol version and
			// empty for the software version.
			statusObj.meta.protocolVersion = statusObj.meta.protocolVersion ?? "1.0";
			statusObj.meta.softwareVersion = statusObj.meta.softwareVersion ?? string.Empty;
		}

		/// <summary>
		/// Verifies the contents and sets default values for required element or attribute values, if necessary.
		/// </summary>
		/// <param name="webControlStatus">The Web Control status obj.</param>
		private static void VerifyAndSetDefaultValues(WebControlStatus webControlStatus)
		{
			Contract.Assert(webControlStatus != null);

			// The agent version is the only field given a default here, and a missing value
			// becomes empty.
			webControlStatus.agentVersion = webControlStatus.agentVersion ?? string.Empty;
		}

		#endregion

		#region Parsed Data

		/// <summary>
		/// Encapsulates status parsing related information.
		/// </summary>
		public class ParsedData
		{
			#region Public Properties

			/// <summary>
			/// Gets the status.
			/// </summary>
			/// <value>The status.</value>
			public status Status { get; private set; }

			/// <summary>
			/// Gets the Web Control status.
			/// </summary>
			/// <value>The web Control status.</value>
			public WebControlStatus WebControlStatus { get; private set; }

			#endregion

			#region Constructors

			/// <summary>
			/// Initializes a new instance of the <see cref="ParsedData"/> class.
			/// </summary>
			/// <param name="st">The instance.</param>
			/// <param name="wcs">The Web Control status instance.</param>
			internal ParsedData(status st, WebControlStatus wcs)
			{
				this.Status = st;
				this.WebControlStatus = wcs;
			}

			#endregion
		}

		#endregion
	}
}
