/*
 * Stores web control events and status reports from endpoints in the database. Each incoming
 * stream is parsed, and its fields are mapped onto the parameters of a stored procedure:
 * dbo.EventWebControlAdd for events and dbo.StatusWebControlUpdate for status. The command then
 * runs with a transaction on the SQL connection context of the inherited DatabaseSessionHolder.
 * Raw action, reason and subtype values are translated by decoders built once per receiver.
 */
using System;
using System.IO;
using System.Data.SqlClient;
using log4net;
using Evtenia.Management.Data;
using Evtenia.Management.Protocol;
using Evtenia.Management.Protocol.WebControl;
using Evtenia.Management.Services.Messaging;
using StatusParser = Evtenia.Management.Protocol.WebControl.StatusParser;

namespace Evtenia.Management.Services.WebControl
{
	internal sealed class MessageReceiver : MessageReceiverBase
	{
		private readonly Decoders decoders;
		private readonly Decoder decodeAction;
		private readonly Decoder decodeReason;
		private readonly Decoder decodeSubtype;

		public MessageReceiver()
		{
			// The three decoders are looked up once here, so every event reuses them instead of
			// indexing Decoders for each message.
			decoders = new Decoders();

			decodeAction =     decoders[Enumerations.WebControlEventAction];
			decodeReason =     decoders[Enumerations.WebControlEventReason];
			decodeSubtype =    decoders[Enumerations.WebControlEventSubtype];
		}

		/// <see cref="MessageReceiverBase.EventReceived"/>
		public override void EventReceived(Endpoint endpoint, Stream eventData)
		{
			EventParser eventParser = new EventParser();
			EventParser.ParsedData parsedEventData = eventParser.Parse(eventData);

			GeneralCommandMetadata commandStructure = new GeneralCommandMetadata("dbo.EventWebControlAdd");
			commandStructure.AddParameter("@RmsAddress"    , endpoint.Address);
			commandStructure.AddParameter("@EventTime"     , parsedEventData.WebControlEvent.timestamp);
			commandStructure.AddParameter("@UserName"      , parsedEventData.WebControlEvent.userDomain + @"\" + parsedEventData.WebControlEvent.userName);
			commandStructure.AddParameter("@Name"          , parsedEventData.WebControlEvent.name);
			commandStructure.AddParameter("@Action"        , decodeAction[parsedEventData.WebControlEvent.action]);
			// The subtype comes from the generic Event part of the parsed data, not from
			// WebControlEvent like the other fields.
			commandStructure.AddParameter("@SubType"       , decodeSubtype[parsedEventData.Event.type]);
			commandStructure.AddParameter("@RuleID"        , parsedEventData.WebControlEvent.ruleId);
			commandStructure.AddParameter("@ReferringURL"  , parsedEventData.WebControlEvent.referringUrl);
			commandStructure.AddParameter("@Reason"        , decodeReason[parsedEventData.WebControlEvent.reason]);
			commandStructure.AddParameter("@Category"      , parsedEventData.WebControlEvent.category);
			commandStructure.AddParameter("@BlockedSite"   , parsedEventData.WebControlEvent.domain);

			// The persist session is cast to IPersistSessionContext to reach its SQL connection
			// context; StatusChanged repeats the same pattern.
			ISqlConnectionContext sqlConnectionContext = ((this.DatabaseSessionHolder.PersistSession as IPersistSessionContext).SqlConnectionContext);
			GeneralCommand generalCommand = new GeneralCommand(sqlConnectionContext, commandStructure);
			generalCommand.ExecuteWithTransaction();

			log.DebugFormat("Successfully inserted web control event for {0}", endpoint.Address);
		}

		/// <see cref="MessageReceiverBase.StatusChanged"/>
		public override void StatusChanged(Endpoint endpoint, Stream statusData)
		{
			Contract.Requires(endpoint != null, "endpoint cannot be null.");

			log.Debug("Received status from " + endpoint.Address);
			// A missing status stream is only logged, and no database update is made for that
			// endpoint.
			if (null == statusData)
			{
				log.Debug("There is no status data");
			}
			else
			{
				StatusParser statusParser = new StatusParser();
				StatusParser.ParsedData parsedStatusData = statusParser.Parse(statusData);

				GeneralCommandMetadata commandStructure = new GeneralCommandMetadata("dbo.StatusWebControlUpdate");
				commandStructure.AddParameter("@RmsAddress"			    , endpoint.Address);
				// Null version strings are stored as empty strings, while Enabled and the
				// timestamp are passed through as parsed.
				commandStructure.AddParameter("@SoftwareVersion"		, parsedStatusData.Status.meta.softwareVersion ?? string.Empty);
				commandStructure.AddParameter("@AgentVersion"	        , parsedStatusData.WebControlStatus.agentVersion ?? string.Empty);
				commandStructure.AddParameter("@Enabled"				, parsedStatusData.WebControlStatus.enabled);
				commandStructure.AddParameter("@LastChangedOnEP"        , parsedStatusData.Status.meta.timestamp);

				ISqlConnectionContext sqlConnectionContext = ((this.DatabaseSessionHolder.PersistSession as IPersistSessionContext).SqlConnectionContext);
				GeneralCommand generalCommand = new GeneralCommand(sqlConnectionContext, commandStructure);
				generalCommand.ExecuteWithTransaction();

				log.Debug("Successfully updated WebControl status data for " + endpoint.Address);
			}
		}

		private static readonly ILog log = LogManager.GetLogger(typeof(MessageReceiver));
	}
}
