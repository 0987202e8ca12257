/*
 * Runs the event viewer and dashboard queries as stored procedures, each returning a DataTable
 * through the base ExecuteAndReturnDataTable. The filter methods read the subestate id from this
 * persister's SqlConnectionContext, so that property must be assigned before any of them runs.
 * They then copy dates, sort column, deleted flag and selected IEventFilter values into
 * parameters. The viewer-data methods take only an id list string. Every call builds fresh
 * GeneralCommandMetadata, which the base class hands, along with the current context, to its
 * single GeneralCommand before executing.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using Evtenia.Management;

namespace Evtenia.Management.Data.Common
{
	/// <summary>
	/// DAL
	/// </summary>
	public sealed class EventSql : CrudPersister
	{
		#region Public interface
		/// <summary>
		/// Fetch filtered Event List data for Dashboard
		/// </summary>
		/// <returns></returns>
		internal DataTable FetchFilteredDataControlList(IEventFilter filter)
		{

			// The subestate id comes from the connection context's configuration, not from the
			// filter. It therefore follows whichever context is assigned to this persister at call
			// time.
			int subestateId = SqlConnectionContext.DatabaseAccessConfiguration.SubestateId;
			GeneralCommandMetadata commandMetadata = new GeneralCommandMetadata("dbo.EventViewer_DataControl_Filter");
			commandMetadata.AddParameter("@SubestateID", subestateId);
			commandMetadata.AddParameter("@StartTime", filter.FromDate);
			commandMetadata.AddParameter("@EndTime", filter.ToDate);
			// FilterValues is indexed by FilterType. These five text values are passed unchanged
			// as string parameters, with no trimming or parsing here.
			commandMetadata.AddParameter("@UserName", filter.FilterValues[FilterType.UserName]);
			commandMetadata.AddParameter("@ComputerName", filter.FilterValues[FilterType.ComputerName]);
			commandMetadata.AddParameter("@RuleGUID", filter.FilterValues[FilterType.RuleGUID]);
			commandMetadata.AddParameter("@FileType", filter.FilterValues[FilterType.FileType]);
			commandMetadata.AddParameter("@FileName", filter.FilterValues[FilterType.FileName]);
			commandMetadata.AddParameter("@SortColumn", filter.SortColumn);
			commandMetadata.AddParameter("@IncludeDeleted", filter.IncludeDeleted);

			// The table is returned exactly as the procedure produced it; no columns or row counts
			// are checked on this side.
			return ExecuteAndReturnDataTable(commandMetadata);
		}
		/// <summary>
		/// Fetch Device Control Filtered Event List data for Dashboard
		/// </summary>
		/// <returns></returns>
		internal DataTable FetchFilteredDeviceControlList(IEventFilter filter)
		{
			// This uses the same subestate scoping as the data control filter, with a device type
			// id added and no rule, file type or file name parameters.
			int subestateId = SqlConnectionContext.DatabaseAccessConfiguration.SubestateId;
			// An empty DeviceTypeID becomes 0; otherwise the text is parsed with the invariant
			// culture. For example, "12" gives 12, but "x" throws FormatException instead of
			// defaulting, unlike the TryParse in FetchFilteredEventList.
			int deviceTypeId = filter.FilterValues[FilterType.DeviceTypeID].Length == 0 ? 0 : int.Parse(filter.FilterValues[FilterType.DeviceTypeID], CultureInfo.InvariantCulture);

			GeneralCommandMetadata commandMetadata = new GeneralCommandMetadata("dbo.EventViewer_DeviceControl_Filter");
			commandMetadata.AddParameter("@SubestateID", subestateId);
			commandMetadata.AddParameter("@StartTime", filter.FromDate);
			commandMetadata.AddParameter("@EndTime", filter.ToDate);
			commandMetadata.AddParameter("@DeviceTypeID", deviceTypeId);
			commandMetadata.AddParameter("@UserName", filter.FilterValues[FilterType.UserName]);
			commandMetadata.AddParameter("@ComputerName", filter.FilterValues[FilterType.ComputerName]);
			commandMetadata.AddParameter("@SortColumn", filter.SortColumn);
			commandMetadata.AddParameter("@IncludeDeleted", filter.IncludeDeleted);
			return ExecuteAndReturnDataTable(commandMetadata);
		}

		internal DataTable FetchFilteredApplicationControlList(IEventFilter filter)
		{
			int subestateId = SqlConnectionContext.DatabaseAccessConfiguration.SubestateId;
			int alertType = filter.FilterValues[FilterType.AlertType].Length == 0 ? 0 : int.Parse(filter.FilterValues[FilterType.AlertType], CultureInfo.InvariantCulture);

			GeneralCommandMetadata commandMetadata = new GeneralCommandMetadata("dbo.EventViewer_ApplicationControl_Filter");
			commandMetadata.AddParameter("@SubestateID", subestateId);
			commandMetadata.AddParameter("@StartTime", filter.FromDate);
			commandMetadata.AddParameter("@EndTime", filter.ToDate);
			commandMetadata.AddParameter("@Name", filter.FilterValues[FilterType.ApplicationName]);
			commandMetadata.AddParameter("@AlertType", alertType);
			commandMetadata.AddParameter("@UserName", filter.FilterValues[FilterType.UserName]);
			commandMetadata.AddParameter("@ComputerName", filter.FilterValues[FilterType.ComputerName]);
			commandMetadata.AddParameter("@SortColumn", filter.SortColumn);
			commandMetadata.AddParameter("@IncludeDeleted", filter.IncludeDeleted);

			return ExecuteAndReturnDataTable(commandMetadata);
		}

		/// <summary>
		/// This is the tamper protection variant. It takes the same parameters as the application
		/// control filter, but without the application name.
		/// </summary>
		internal DataTable FetchFilteredTamperProtectionList(IEventFilter filter)
		{
			int subestateId = SqlConnectionContext.DatabaseAccessConfiguration.SubestateId;
			// An empty AlertType is sent as 0, and any non-empty text must parse as an integer or
			// the call fails before reaching the database.
			int alertType = filter.FilterValues[FilterType.AlertType].Length == 0 ? 0 : int.Parse(filter.FilterValues[FilterType.AlertType], CultureInfo.InvariantCulture);

			GeneralCommandMetadata commandMetadata = new GeneralCommandMetadata("dbo.EventViewer_TamperProtection_Filter");
			commandMetadata.AddParameter("@SubestateID", subestateId);
			commandMetadata.AddParameter("@StartTime", filter.FromDate);
			commandMetadata.AddParameter("@EndTime", filter.ToDate);
			commandMetadata.AddParameter("@AlertType", alertType);
			commandMetadata.AddParameter("@UserName", filter.FilterValues[FilterType.UserName]);
			commandMetadata.AddParameter("@ComputerName", filter.FilterValues[FilterType.ComputerName]);
			commandMetadata.AddParameter("@SortColumn", filter.SortColumn);
			commandMetadata.AddParameter("@IncludeDeleted", filter.IncludeDeleted);

			return ExecuteAndReturnDataTable(commandMetadata);
		}

		/// <summary>
		/// Fetch Filtered Event List
		/// </summary>
		/// <returns></returns>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "System.Int32.TryParse(System.String,System.Int32@)")]
		internal DataTable FetchFilteredEventList(IEventFilter filter, EventType eventType, int maxNumberOfEvents)
		{
			// Unlike the other filter methods, this sends no dates, names, sort column or deleted
			// flag. Only ComputerID is read from the filter; the event type and row cap come from
			// the arguments.
			int subestateId = SqlConnectionContext.DatabaseAccessConfiguration.SubestateId;
			int computerId = 0;

			// Here TryParse is used, so bad text is not an error. The ComputerID value is read as
			// a computer id, and empty or invalid input leaves it at 0; for example "abc" gives 0.
			int.TryParse(filter.FilterValues[FilterType.ComputerID], out computerId);

			GeneralCommandMetadata commandMetadata = new GeneralCommandMetadata("dbo.Events_Filter");
			commandMetadata.AddParameter("@SubestateID", subestateId);
			// The enum is cast to its integer value so that @EventType receives a plain int.
			commandMetadata.AddParameter("@EventType", (int)eventType);
			commandMetadata.AddParameter("@ComputerID", computerId);
			commandMetadata.AddParameter("@MaxNumOfEvents", maxNumberOfEvents); // will be 0 for Event Viewer, and some number if Dashboard.

			return ExecuteAndReturnDataTable(commandMetadata);
		}

		/// <summary>
		/// Fetch filtered Firewall data
		/// </summary>
		/// <returns></returns>
		internal DataTable FetchFilteredFirewallData(IEventFilter filter)
		{
			// Firewall filtering has no user or computer name parameter. It takes AlertType,
			// parsed as in the other filters, plus FileName.
			int subestateId = SqlConnectionContext.DatabaseAccessConfiguration.SubestateId;
			int alertType = filter.FilterValues[FilterType.AlertType].Length == 0 ? 0 : int.Parse(filter.FilterValues[FilterType.AlertType], CultureInfo.InvariantCulture);

			// This procedure returns aggregated firewall rows, not one row per event; the grouping
			// is done by the procedure.
			GeneralCommandMetadata commandMetadata = new GeneralCommandMetadata("dbo.EventViewer_Firewall_Aggregated");
			commandMetadata.AddParameter("@SubestateID", subestateId);
			commandMetadata.AddParameter("@StartTime", filter.FromDate);
			commandMetadata.AddParameter("@EndTime", filter.ToDate);
			commandMetadata.AddParameter("@AlertType", alertType);
			commandMetadata.AddParameter("@FileName", filter.FilterValues[FilterType.FileName]);
			commandMetadata.AddParameter("@SortColumn", filter.SortColumn);
			commandMetadata.AddParameter("@IncludeDeleted", filter.IncludeDeleted);

			return ExecuteAndReturnDataTable(commandMetadata);
		}

		/// <summary>
		/// Fetch Event Viewer Data for DataControl
		/// </summary>
		/// <returns></returns>
		internal DataTable FetchDataControlEventViewerData(string idList)
		{
			// The id list is sent as a single string parameter, and its format is not checked
			// here. An empty string is passed through as is.
			GeneralCommandMetadata commandMetadata = new GeneralCommandMetadata("dbo.EventViewer_DataControl_Data");
			commandMetadata.AddParameter("@IDList", idList);
			return ExecuteAndReturnDataTable(commandMetadata);

		}
		/// <summary>
		/// Fetch Event Viewer Data for Device Control
		/// </summary>
		/// <returns></returns>
		internal DataTable FetchDeviceControlEventViewerData(string idList)
		{
			// This has the same shape as the data control fetch but calls the device control data
			// procedure.
			GeneralCommandMetadata commandMetadata = new GeneralCommandMetadata("dbo.EventViewer_DeviceControl_Data");
			commandMetadata.AddParameter("@IDList", idList);
			return ExecuteAndReturnDataTable(commandMetadata);
		}

		internal DataTable FetchApplicationControlEventViewerData(string idList)
		{
			// This has the same shape as the data control fetch but calls the application control
			// data procedure.
			GeneralCommandMetadata commandMetadata = new GeneralCommandMetadata("dbo.EventViewer_ApplicationControl_Data");
			commandMetadata.AddParameter("@IDList", idList);
			return ExecuteAndReturnDataTable(commandMetadata);
		}

		/// <summary>
		/// Fetch Event Viewer Data for Firewall
		/// </summary>
		/// <returns></returns>
		internal DataTable FetchFirewallEventViewerData(string idList)
		{
			// This has the same shape as the data control fetch but calls the firewall data
			// procedure.
			GeneralCommandMetadata commandMetadata = new GeneralCommandMetadata("dbo.EventViewer_Firewall_Data");
			commandMetadata.AddParameter("@IDList", idList);
			return ExecuteAndReturnDataTable(commandMetadata);
		}

		/// <summary>
		/// Fetch Event Viewer Data for Tamper Protection
		/// </summary>
		/// <returns></returns>
		internal DataTable FetchTamperProtectionEventViewerData(string idList)
		{
			// This has the same shape as the data control fetch but calls the tamper protection
			// data procedure.
			GeneralCommandMetadata commandMetadata = new GeneralCommandMetadata("dbo.EventViewer_TamperProtection_Data");
			commandMetadata.AddParameter("@IDList", idList);
			return ExecuteAndReturnDataTable(commandMetadata);
		}
		#endregion
	}
}
