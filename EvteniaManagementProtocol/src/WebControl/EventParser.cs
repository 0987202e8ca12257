namespace Evtenia.Management.Protocol.WebControl
{
	using System;
	using System.IO;
	using System.Text;
	using Protocol;
	using Protocol.Parser;

	/// <summary>
	/// Utility for deserializing a Web Control event received from an enpoint.
	/// </summary>
	public class EventParser
	{
		#region Public Methods

		/// <summary>
		/// Deserializes the specified XML stream into a Web Control event.
		/// </summary>
		/// <param name="xmlStream">The XML stream.</param>
		/// <returns>The event along with the Web Control event data.</returns>
		public ParsedData Parse(Stream xmlStream)
		{
			Contract.Requires(xmlStream != null, "xmlStream cannot be null.");

			Scribe scribe = new Scribe();

			Evtenia.Management.Protocol.Parser.EventType eventObj =
				scribe.FromXml<Evtenia.Management.Protocol.Parser.EventType>(xmlStream);

			// Runs before the data element is read below, because it throws when the type, meta or
			// data element is missing. Without it the indexing below would fail with a less useful
			// error.
			VerifyAndSetDefaultValues(eventObj);

			Evtenia.Management.Protocol.Parser.WebControlEvent webControlEvent = null;
			// Only the first data element is read, so any further data elements are ignored. The
			// text nodes are joined with newlines so the embedded document can be parsed again as
			// its own XML.
			var eventData = string.Join(Environment.NewLine, eventObj.data[0].Text);

			// The inner Web Control XML travels as text inside the outer event, so it is turned
			// back into a UTF-8 stream to go through the same Scribe deserializer.
			using (var eventDataStream = new MemoryStream(Encoding.UTF8.GetBytes(eventData)))
			{
				webControlEvent = scribe.FromXml<Evtenia.Management.Protocol.Parser.WebControlEvent>(eventDataStream);
			}
			// Missing optional strings become empty so consumers can store them without null
			// checks. A missing value and an empty one therefore end up looking the same.
			VerifyAndSetDefaultValues(webControlEvent);

			ParsedData parsedData = new ParsedData(eventObj, webControlEvent);
			return parsedData;
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Verifies the contents and sets default values for required element or attribute values, if necessary.
		/// </summary>
		/// <param name="eventObj">The event obj.</param>
		private static void VerifyAndSetDefaultValues(EventType eventObj)
		{
			Contract.Assert(eventObj != null);

			if (eventObj.type == null)
			{
				throw new InvalidOperationException("The event type cannot be null");
			}

			if (eventObj.meta == null)
			{
				throw new InvalidOperationException("Missing meta element.");
			}

			if (eventObj.data == null)
			{
				throw new InvalidOperationException("Missing data element.");
			}

			// A missing protocol version is treated as "1.0" and a missing software version as
			// empty. Unlike type, meta and data, neither is rejected.
			eventObj.meta.protocolVersion = eventObj.meta.protocolVersion ?? "1.0";
			eventObj.meta.softwareVersion = eventObj.meta.softwareVersion ?? string.Empty;
		}

		/// <summary>
		/// Verifies the contents and sets default values for required element or attribute values, if necessary.
		/// </summary>
		/// <param name="webControlEvent">The Web Control event obj.</param>
		private static void VerifyAndSetDefaultValues(WebControlEvent webControlEvent)
		{
			Contract.Assert(webControlEvent != null);

			// Each optional field falls back to an empty string rather than staying null.
			webControlEvent.name = webControlEvent.name ?? string.Empty;
			webControlEvent.domain = webControlEvent.domain ?? string.Empty;
			webControlEvent.referringUrl = webControlEvent.referringUrl ?? string.Empty;
			webControlEvent.ruleId = webControlEvent.ruleId ?? string.Empty;
			webControlEvent.userDomain = webControlEvent.userDomain ?? string.Empty;
			webControlEvent.userName = webControlEvent.userName ?? string.Empty;
			webControlEvent.reason = webControlEvent.reason ?? string.Empty;
			webControlEvent.action = webControlEvent.action ?? string.Empty;
		}

		#endregion

		#region Parsed Data

		/// <summary>
		/// Encapsulates event parsing related information.
		/// </summary>
		public class ParsedData
		{
			#region Public Properties

			/// <summary>
			/// Gets the event.
			/// </summary>
			/// <value>The event.</value>
			public EventType Event { get; private set; }

			/// <summary>
			/// Gets the Web Control event.
			/// </summary>
			/// <value>The Web Control event.</value>
			public WebControlEvent WebControlEvent { get; private set; }

			#endregion

			#region Constructors

			/// <summary>
			/// Initializes a new instance of the <see cref="ParsedData"/> class.
			/// </summary>
			/// <param name="et">The instance.</param>
			/// <param name="wce">The Web Control Event instance.</param>
			internal ParsedData(EventType et, WebControlEvent wce)
			{
				// Both parts are stored together so callers get the envelope and its decoded Web
				// Control payload as one result.
				this.Event = et;
				this.WebControlEvent = wce;
			}

			#endregion
		}

		#endregion
	}
}
