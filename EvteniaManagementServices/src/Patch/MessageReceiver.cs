using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Text;

using log4net;

using Evtenia.Management.Data;
using Evtenia.Management.Patch;
using Evtenia.Management.Protocol;
using Evtenia.Management.Protocol.Patch;
using Evtenia.Management.Utils;

namespace Evtenia.Management.Services.Patch
{
	/// <summary>
	/// Handles patch-agent status messages from endpoints and ticks the patch errors clock when the
	/// stored error state changes.
	/// </summary>
	internal sealed class MessageReceiver :
		Evtenia.Management.Services.Messaging.MessageReceiverBase
	{
		private static readonly ILog log = LogManager.GetLogger(typeof(MessageReceiver));

		private IClockTicker clockTicker;

		internal IClockTicker ClockTicker
		{
			get { return this.clockTicker; }
			set { this.clockTicker = value; }
		}

		public override void StatusChanged(Endpoint endpoint, Stream statusData)
		{
			Contract.Requires(endpoint != null);
			Contract.Requires(!string.IsNullOrEmpty(endpoint.Address));

			log.Debug("Received status from " + endpoint.Address);

			// An empty or missing status body is logged and ignored; nothing is written and no
			// clock ticks.
			if (statusData == null || statusData.Length == 0)
			{
				log.Debug("Received null status from " + endpoint.Address);
				return;
			}

			EndpointStatus endpointStatus = StatusParser.Parse(statusData);
			Contract.Assert(PatchStatusParser.StatusTypeName == endpointStatus.Type, "The type of status message is wrong.");

			// The inner patch status travels as a string inside the outer status, so it is
			// re-encoded to UTF-8 bytes for the patch parser.
			using (MemoryStream subStream = new MemoryStream(Encoding.UTF8.GetBytes(endpointStatus.Data)))
			{
				EndpointPatchStatus patchStatus = new PatchStatusParser(subStream).EndpointPatchStatus;

				// The clock ticks only when the stored procedure reports the error state changed,
				// avoiding needless refreshes for identical reports.
				if (PersistPatchStatus(endpoint.Address, endpointStatus, patchStatus))
				{
					// Tick clocks
					this.ClockTicker.Tick(ClockName.Errors);
					log.Debug("Ticked the Patch errors clock for " + endpoint.Address);
				}
			}
		}

		/// <summary>
		/// The encoding/description of WUA status in RMS has a number of downfalls:
		/// <list type="bullets">
		/// <item>2 flag bytes (installed, compatible), every permutation is used</item>
		/// <item>3 values for "not installed" (based on whether compatible flag is set)</item>
		/// <item>Use of zero for the third state means there is no distinction for "not installed".</item>
		/// </list>
		/// Here we remap the 4 possible options to 2 bits: The value sent on the wire will be these
		/// bits (hex 1-3), with 0 used for not sent. Later RMS/Mgt versions will require patch status
		/// from patch status protocol version 2 or higher, so we can depend on the 0 signifying a 
		/// WUA status not sent (missing from message).  The same mapping is used in the database,
		/// where 0 signifies no status set (e.g. NULL).
		/// 
		/// Status is stored as such:
		///		WUAStatus (0-3)
		///		0 - Unknown
		///		1 - Not installed
		///		2 - Installed but out of date
		///		3 - Installed and OK
		/// </summary>
		/// <param name="installed"></param>
		/// <param name="compatible"></param>
		/// <returns></returns>
		internal WuaStatusType GetWuaStatus(bool installed, bool compatible)
		{
			// Maps the two flags to one of four values, so every combination of installed and
			// compatible stays distinct.
			if (installed)
			{
				return compatible ? WuaStatusType.InstalledAndCompatible : WuaStatusType.InstalledIncompatible;
			}
			else
			{
				return compatible ? WuaStatusType.NotInstalledCompatible : WuaStatusType.NotInstalledIncompatible;
			}
		}
		/// <summary>
		/// Persist the patch status data in the database
		/// </summary>
		/// <param name="rmsAddress">RMS address of the endpoint that sent the status</param>
		/// <param name="status">Full status message</param>
		/// <param name="patchStatus">Patch status data unpacked from status message</param>
		/// <returns>true if stored data has changed</returns>
		internal bool PersistPatchStatus(string rmsAddress, EndpointStatus status, EndpointPatchStatus patchStatus)
		{
			GeneralCommandMetadata md = new GeneralCommandMetadata("dbo.StatusPmaUpdate");
			md.AddParameter("@RmsAddress", rmsAddress);

			// Use the reported timestamp if present - this is only false if we receive a
			// V1 status message - in this case we treat the LastChangedOnEP as no time because it
			// will have been set when the endpoint was reset (on install+reboot tick)
			md.AddParameter("@LastChangedOnEP", status.Timestamp == DateTime.MinValue ? 
				DefaultValues.DbDateTime : status.Timestamp);

			// Some updates may or may not contain this fragment
			md.AddParameter("@AgentVersion", patchStatus.AgentVersion);
			
			md.AddParameter("@AssessmentEnabled", patchStatus.IsAssessmentEnabled);
			md.AddParameter("@ServiceRunning", patchStatus.IsServiceRunning);

			md.AddParameter("@WUAVersion", patchStatus.WindowsUpdateAgentStatus.CurrentVersion);
			md.AddParameter("@WUARequiredVersion", patchStatus.WindowsUpdateAgentStatus.RequiredVersion);

			md.AddParameter("@WUAStatus", (int)GetWuaStatus(
				patchStatus.WindowsUpdateAgentStatus.IsInstalled, patchStatus.WindowsUpdateAgentStatus.IsCompatible));

			// The stored procedure sets this bit output to say whether the stored error data
			// changed.
			SqlParameter errorChangedOut = md.AddOutputParameter("@ErrorChanged", SqlDbType.Bit);

            // Runs on the persist session's SQL connection, so the caller must have set up a
            // session holder exposing IPersistSessionContext.
            ISqlConnectionContext connCtx = (DatabaseSessionHolder.PersistSession as IPersistSessionContext).SqlConnectionContext;
			GeneralCommand command = new GeneralCommand(connCtx, md);
			command.ExecuteWithTransaction();

			log.Debug("Successfully updated Patch status data for " + rmsAddress);

			// The output value is converted with ObjToBool, which allows for the value not being a
			// plain bool.
			return Evtenia.Management.Data.Utils.ObjToBool(errorChangedOut.Value);
		}
	}
}
