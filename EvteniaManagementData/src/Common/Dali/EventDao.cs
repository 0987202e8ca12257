using System;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using System.Reflection;
using Evtenia.Management;
using log4net;
using Evtenia.Management.Common.Dali;
using Evtenia.Management.Dali;
using System.Data;
using System.Globalization;

namespace Evtenia.Management.Data.Common.Dali
{
    /// <summary>
    /// Event Dao Class
    /// </summary>
    internal class EventDao : TDaoEx<IEventDto, EventDto, EventSql, EventDataDefinition>, IEventDao
    {
        private static readonly ILog m_log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Class constructor.
        /// Create EventDao using specified sql connection context
        /// </summary>
        /// <param name="sqlConnectionContext">SQL connection context</param>
        internal EventDao(ISqlConnectionContext sqlConnectionContext): base(sqlConnectionContext)
        {
        }
                
        /// <summary>
        /// Fetches all the filtered IDs of the event type
        /// </summary>
        /// <param name="eventType">Event type</param>
        /// <param name="filter">Filter criteria</param>        
        /// <returns>Event id collection</returns>
        public List<int> FetchFilteredEventIDList(EventType eventType, IEventFilter filter)
        {
            // The date checks below come after the filter null check, because reading FromDate or
            // ToDate on a null filter would throw before the assertion could report it.
            Utils.AssertNullParameter(eventType, "FetchFilteredEventIDList eventType");
            Utils.AssertNullParameter(filter, "FetchFilteredEventIDList filter");

            Utils.AssertNullParameter(filter.FromDate, "FetchFilteredEventIDList filter.FromDate");
            Utils.AssertNullParameter(filter.ToDate, "FetchFilteredEventIDList filter.ToDate");

            // Web events are rejected before the switch, so they end in NotSupportedException and
            // are never logged as an invalid type.
            if (eventType == EventType.WebControl)
            {
                throw new NotSupportedException("Method not supported for Web events since SEC5.0");
            }

            switch (eventType)
            {
            case EventType.DataControl:
                // Data control events
                return FetchFilteredDataControlList(filter);

            case EventType.DeviceControl:
                // Device events
                return FetchFilteredDeviceControlList(filter);

            case EventType.ApplicationControl:
                // Application control events
                return FetchFilteredApplicationControlList(filter);

            case EventType.TamperProtection:
                // Tamper Protection events
                return FetchFilteredTamperProtectionList(filter);

            // Any type without a list query ends up here, including Firewall, which only has a
            // data query. The error is logged before ArgumentException is thrown, and the
            // exception message does not name the type.
            default:
                // Invalid event type
                string strErrMsg = "FetchFilteredEventIDList ( EventType '" + eventType.ToString() +
                    "' , IEventFilter )  : Invalid EventType ";

                m_log.Error(strErrMsg);
                ArgumentException exc = new ArgumentException("Invalid Event type");
                throw exc;
            }
        }
        /// <summary>
        /// Populates the DataTable of the Events based on the EventType
        /// </summary>
        /// <param name="eventType">EventType based on which data tables is to be populated</param>
        /// <param name="filter">Filter criteria</param>        
        /// <param name="maxNumberOfEvents">This parameter limits the number of events retrieved per request.</param>
        /// <returns>List of event ids.</returns>
        public List<int> FetchFilteredEventIDList(EventType eventType, IEventFilter filter, int maxNumberOfEvents)
        {
            Utils.AssertNullParameter(eventType, "FetchFilteredEventIDList eventType");
            Utils.AssertNullParameter(filter, "FetchFilteredEventIDList filter");

            // The dates are not checked here, unlike the overload without a limit, because this
            // path never reads FromDate or ToDate.
            if (eventType == EventType.WebControl)
            {
                throw new NotSupportedException("Method not supported for Web events since SEC5.0");
            }
            EventSql sql = new EventSql();
            sql.SqlConnectionContext = SqlContext;    

            //--------------Adding only the computer id from IEventFilter
            EventFilter eventFilter = new EventFilter();
            // This overload copies only the computer id into the new filter, so the date range,
            // sort column, deleted flag and other filter values on the caller's filter do not
            // reach the query. A missing computer id is sent as an empty string rather than left
            // out.
            string strEventDesc = filter.FilterValues.ContainsKey(FilterType.ComputerID) ? filter.FilterValues[FilterType.ComputerID] : "";
            KeyValuePair<FilterType, string> pair1 = new KeyValuePair<FilterType, string>(FilterType.ComputerID, strEventDesc);
            eventFilter.FilterValues.Add(pair1);

            // The row limit is passed straight to the SQL layer, and this method does not check it
            // for zero or negative values. The event type is also passed through, so types other
            // than WebBlocked are not rejected here.
            DataTable table = sql.FetchFilteredEventList(eventFilter, eventType, maxNumberOfEvents);
            List<int> eventIds = new List<int>();
            foreach (DataRow dataRow in table.Rows)
            {
                // Only the first column of each row is read, so the query must return the event id
                // as column 0. Rows come back in the order the SQL layer returns them.
                eventIds.Add(Utils.ObjToInt(dataRow[0]));
            }
            return eventIds;
        }//end of FetchFilteredEventIDList
        
        
        /// <summary>
        /// Populates the DataTable of the Events based on the EventType
        /// </summary>
        /// <param name="eventType">EventType based on which data tables is to be populated</param>
        /// <param name="filter">Filter criteria</param>        
        /// <returns>Event data</returns>
        [SuppressMessage("Microsoft.Performance", "CA1814:PreferJaggedArraysOverMultidimensional", MessageId = "Return")]
        public string[,] FetchFilteredEventData(EventType eventType, IEventFilter filter)
        {
            // This method never checks filter for null. FetchFilteredFirewallData reads filter
            // properties straight away, so a null filter fails there.
            if (eventType == EventType.WebControl)
            {
                throw new NotSupportedException("Method not supported for Web events since SEC5.0");
            }
            switch (eventType)
            {
            // Firewall is the only type that returns table data directly. All other types go
            // through the id list and GetEventListDetails.
            case EventType.Firewall:
                return FetchFilteredFirewallData(filter);

            default:
                string strErrMsg = "FetchFilteredEventData ( EventType '" + eventType.ToString() +
                    "' , IEventFilter )  : Invalid EventType ";

                m_log.Error(strErrMsg);
                ArgumentException exc = new ArgumentException("Invalid Event type");
                throw exc;
            }
        }//end of FetchFilteredEventData
        
        /// <summary>
        /// Get event details based on the EventType
        /// </summary>
        /// <param name="eventType">EventType based on which the event data is to be fetched</param>
        /// <param name="eventIDs">List of event IDs to be fetched</param>        
        /// <returns>Event details</returns>
        [SuppressMessage("Microsoft.Performance", "CA1814:PreferJaggedArraysOverMultidimensional", MessageId = "Return")]
        public string[,] GetEventListDetails(EventType eventType, List<int> eventIDs)
        {
            // The event type is not checked for null here. Only the id list is required.
            Utils.AssertNullParameter(eventIDs, "GetEventListDetails eventIDs");

            if (eventType == EventType.WebControl)
            {
                throw new NotSupportedException("Method not supported for Web events since SEC5.0");
            }
            
            EventSql sql = new EventSql();
            sql.SqlConnectionContext = SqlContext;

            //  convert an int[] to a string[]
            //  
            string[] strArrayIDs = Array.ConvertAll (eventIDs.ToArray(), new Converter<int, string>(IntToString));

            //  convert a string[] to a string with comma as separator
            //  
            string strEventIDs = string.Join(",", strArrayIDs);

            DataTable table;
            switch (eventType)
            {
            case EventType.DataControl:
                // Data control events
                table = sql.FetchDataControlEventViewerData(strEventIDs);
                break;

            case EventType.DeviceControl:
                // Device events
                table = sql.FetchDeviceControlEventViewerData(strEventIDs);
                break;

            case EventType.ApplicationControl:
                // Application control events
                table = sql.FetchApplicationControlEventViewerData(strEventIDs);
                break;

            case EventType.Firewall:
                // Firewall events
                table = sql.FetchFirewallEventViewerData(strEventIDs);
                break;

            case EventType.TamperProtection:
                // Tamper Protection events
                table = sql.FetchTamperProtectionEventViewerData(strEventIDs);
                break;

            // Any other non-web type gets an empty table rather than an exception, so the caller
            // receives a zero-by-zero array. This differs from the id-list and data methods, which
            // throw ArgumentException.
            default:
                // Other event types yield no details
                table = new DataTable();
                break;
            }

            return DataTableTo2DStringArray(table);
        }//end of GetEventListDetails
        
        /// <summary>
        /// Converts int to string
        /// </summary>
        /// <param name="i"> the integer to be converted to string</param>
        /// <returns>string variable</returns>
        private string IntToString(int i)
        {
            return i.ToString(CultureInfo.InvariantCulture);
        }//end of IntToString
        
        /// <summary>
        /// Converts a datatable to 2D array
        /// </summary>
        /// <param name="dt">the data table to be converted to 2D array</param>
        /// <returns>the converted 2D array</returns>
        [SuppressMessage("Microsoft.Performance", "CA1814:PreferJaggedArraysOverMultidimensional", MessageId = "Return")]
        [SuppressMessage("Microsoft.Performance", "CA1814:PreferJaggedArraysOverMultidimensional", MessageId = "Body")]
        private static string[,] DataTableTo2DStringArray(DataTable dt)
        {
            // This check fails on a null table, which could only come back from the SQL calls,
            // since the default case always builds a new table.
            Utils.AssertThatObjectIsNotNull(dt, "DataTableTo2DStringArray: parameter verification");

            int rows = dt.Rows.Count;
            int columns = dt.Columns.Count;

            // The array has one slot per row and column of the table. A table with 3 rows and 5
            // columns gives string[3, 5], and a table with no rows gives string[0, columns].
            string[,] result2DArray = new string[rows, columns];

            for (int i = 0; i < rows; ++i)
            {
                for (int j = 0; j < columns; ++j)
                {
                    // The cell is read through ItemArray, which copies the whole row for each
                    // cell. A database null is a DBNull value, not a C# null, so it passes this
                    // check and ToString turns it into an empty string.
                    result2DArray[i, j] = (dt.Rows[i].ItemArray[j] == null) ?
                        "" : dt.Rows[i].ItemArray[j].ToString();
                }
            }

            return result2DArray;
        }//end of DataTableTo2DStringArray

        /// <summary>
        /// Fetches all the filtered IDs of the DataControl Event type
        /// </summary>
        /// <param name="filter">Filter criteria</param>        
        /// <returns>Event id collection</returns>
        private List<int> FetchFilteredDataControlList(IEventFilter filter)
        {
            EventSql sql = new EventSql();

            //--------------Adding IEventFilter Parameters
            EventFilter eventFilter = new EventFilter();
            // Only these four properties and the listed filter keys are copied into the new
            // filter. Other keys on the caller's filter are dropped.
            eventFilter.FromDate = filter.FromDate;
            eventFilter.ToDate = filter.ToDate;
            eventFilter.SortColumn = filter.SortColumn;
            eventFilter.IncludeDeleted = filter.IncludeDeleted;

            // Every supported key is always added, with an empty string when the caller left it
            // out. As a result, the filter passed on always holds exactly these five entries,
            // whatever extra keys the caller supplied.
            string strFilter = filter.FilterValues.ContainsKey(FilterType.ComputerName) ? filter.FilterValues[FilterType.ComputerName] : "";
            KeyValuePair<FilterType, string> pair = new KeyValuePair<FilterType, string>(FilterType.ComputerName, strFilter);
            eventFilter.FilterValues.Add(pair);

            strFilter = filter.FilterValues.ContainsKey(FilterType.UserName) ? filter.FilterValues[FilterType.UserName] : "";
            pair = new KeyValuePair<FilterType, string>(FilterType.UserName, strFilter);
            eventFilter.FilterValues.Add(pair);

            strFilter = filter.FilterValues.ContainsKey(FilterType.RuleGUID) ? filter.FilterValues[FilterType.RuleGUID] : "";
            pair = new KeyValuePair<FilterType, string>(FilterType.RuleGUID, strFilter);
            eventFilter.FilterValues.Add(pair);

            strFilter = filter.FilterValues.ContainsKey(FilterType.FileType) ? filter.FilterValues[FilterType.FileType] : "";
            pair = new KeyValuePair<FilterType, string>(FilterType.FileType, strFilter);
            eventFilter.FilterValues.Add(pair);

            strFilter = filter.FilterValues.ContainsKey(FilterType.FileName) ? filter.FilterValues[FilterType.FileName] : "";
            pair = new KeyValuePair<FilterType, string>(FilterType.FileName, strFilter);
            eventFilter.FilterValues.Add(pair);


            // The connection context is set after the filter is built but before the query runs.
            // The query call needs it set at that point.
            sql.SqlConnectionContext = SqlContext;           
            DataTable table = sql.FetchFilteredDataControlList(eventFilter);
            List<int> eventIds = new List<int>();
            foreach (DataRow dataRow in table.Rows)
            {
                eventIds.Add(Utils.ObjToInt(dataRow[0]));
            }
            return eventIds;
        }//end of FetchFilteredDataControlList
        
        /// <summary>
        /// Fetches all the filtered IDs of the Device Control Event type
        /// </summary>
        /// <param name="filter">Filter criteria</param>        
        /// <returns>Event id collection</returns>
        private List<int> FetchFilteredDeviceControlList(IEventFilter filter)
        {
            EventSql sql = new EventSql();

            EventFilter eventFilter = new EventFilter();
            eventFilter.FromDate = filter.FromDate;
            eventFilter.ToDate = filter.ToDate;
            eventFilter.SortColumn = filter.SortColumn;
            eventFilter.IncludeDeleted = filter.IncludeDeleted;

            // A missing device type filter defaults to "0" rather than an empty string. This is unlike
            // the text filters that follow, so the SQL layer must accept "0" for this key.
            string strFilter = filter.FilterValues.ContainsKey(FilterType.DeviceTypeID) ? filter.FilterValues[FilterType.DeviceTypeID] : "0";
            KeyValuePair<FilterType, string> pair = new KeyValuePair<FilterType, string>(FilterType.DeviceTypeID, strFilter);
            eventFilter.FilterValues.Add(pair);

            strFilter = filter.FilterValues.ContainsKey(FilterType.ComputerName) ? filter.FilterValues[FilterType.ComputerName] : "";
            pair = new KeyValuePair<FilterType, string>(FilterType.ComputerName, strFilter);
            eventFilter.FilterValues.Add(pair);

            strFilter = filter.FilterValues.ContainsKey(FilterType.UserName) ? filter.FilterValues[FilterType.UserName] : "";
            pair = new KeyValuePair<FilterType, string>(FilterType.UserName, strFilter);
            eventFilter.FilterValues.Add(pair);

            sql.SqlConnectionContext = SqlContext;

            DataTable table = sql.FetchFilteredDeviceControlList(eventFilter);
            List<int> eventIds = new List<int>();
            foreach (DataRow dataRow in table.Rows)
            {
                eventIds.Add(Utils.ObjToInt(dataRow[0]));
            }
            return eventIds;
        }//end of FetchFilteredDeviceControlList

        
        /// <summary>
        /// Fetches all the filtered IDs of the Application Control Event type
        /// </summary>
        /// <param name="filter">Filter criteria</param>        
        /// <returns>Event id collection</returns>
        private List<int> FetchFilteredApplicationControlList(IEventFilter filter)
        {
            EventSql sql = new EventSql();

            EventFilter eventFilter = new EventFilter();
            eventFilter.FromDate = filter.FromDate;
            eventFilter.ToDate = filter.ToDate;
            eventFilter.SortColumn = filter.SortColumn;
            eventFilter.IncludeDeleted = filter.IncludeDeleted;

            string strFilter = filter.FilterValues.ContainsKey(FilterType.ApplicationName) ? filter.FilterValues[FilterType.ApplicationName] : "";
            KeyValuePair<FilterType, string> pair = new KeyValuePair<FilterType, string>(FilterType.ApplicationName, strFilter);
            eventFilter.FilterValues.Add(pair);

            // The alert type filter also defaults to "0" when it is absent, while the application
            // name and text filters default to an empty string.
            strFilter = filter.FilterValues.ContainsKey(FilterType.AlertType) ? filter.FilterValues[FilterType.AlertType] : "0";
            pair = new KeyValuePair<FilterType, string>(FilterType.AlertType, strFilter);
            eventFilter.FilterValues.Add(pair);

            strFilter = filter.FilterValues.ContainsKey(FilterType.ComputerName) ? filter.FilterValues[FilterType.ComputerName] : "";
            pair = new KeyValuePair<FilterType, string>(FilterType.ComputerName, strFilter);
            eventFilter.FilterValues.Add(pair);

            strFilter = filter.FilterValues.ContainsKey(FilterType.UserName) ? filter.FilterValues[FilterType.UserName] : "";
            pair = new KeyValuePair<FilterType, string>(FilterType.UserName, strFilter);
            eventFilter.FilterValues.Add(pair);

            sql.SqlConnectionContext = SqlContext;
            DataTable table = sql.FetchFilteredApplicationControlList(eventFilter);
            List<int> eventIds = new List<int>();
            foreach (DataRow dataRow in table.Rows)
            {
                eventIds.Add(Utils.ObjToInt(dataRow[0]));
            }
            return eventIds;
        }//end of FetchFilteredApplicationControlList
        
        /// <summary>
        /// Fetches all the filtered IDs of the TamperProtection Event type
        /// </summary>
        /// <param name="filter">Filter criteria</param>        
        /// <returns>Event id collection</returns>
        [SuppressMessage("Microsoft.Performance", "CA1814:PreferJaggedArraysOverMultidimensional", MessageId = "Return")]
        private List<int> FetchFilteredTamperProtectionList(IEventFilter filter)
        {
            EventSql sql = new EventSql();
            EventFilter eventFilter = new EventFilter();

            eventFilter.FromDate = filter.FromDate;
            eventFilter.ToDate = filter.ToDate;
            eventFilter.SortColumn = filter.SortColumn;
            eventFilter.IncludeDeleted = filter.IncludeDeleted;

            // As in the application control list, a missing alert type filter is sent as "0".
            string strFilter = filter.FilterValues.ContainsKey(FilterType.AlertType) ? filter.FilterValues[FilterType.AlertType] : "0";
            KeyValuePair<FilterType, string> pair = new KeyValuePair<FilterType, string>(FilterType.AlertType, strFilter);
            eventFilter.FilterValues.Add(pair);

            strFilter = filter.FilterValues.ContainsKey(FilterType.ComputerName) ? filter.FilterValues[FilterType.ComputerName] : "";
            pair = new KeyValuePair<FilterType, string>(FilterType.ComputerName, strFilter);
            eventFilter.FilterValues.Add(pair);

            strFilter = filter.FilterValues.ContainsKey(FilterType.UserName) ? filter.FilterValues[FilterType.UserName] : "";
            pair = new KeyValuePair<FilterType, string>(FilterType.UserName, strFilter);
            eventFilter.FilterValues.Add(pair);

            sql.SqlConnectionContext = SqlContext;

            DataTable table = sql.FetchFilteredTamperProtectionList(eventFilter);
            List<int> eventIds = new List<int>();
            foreach (DataRow dataRow in table.Rows)
            {
                eventIds.Add(Utils.ObjToInt(dataRow[0]));
            }
            return eventIds;
        }

        /// <summary>
        /// Fetches all the filtered data of the firewall event
        /// </summary>
        /// <param name="filter">Filter criteria</param>        
        /// <returns>Firewall event data collection</returns>
        [SuppressMessage("Microsoft.Performance", "CA1814:PreferJaggedArraysOverMultidimensional", MessageId = "Return")]
        internal string[,] FetchFilteredFirewallData(IEventFilter filter)
        {
            EventSql sql = new EventSql();
            EventFilter eventFilter = new EventFilter();
            
            eventFilter.FromDate = filter.FromDate;
            eventFilter.ToDate = filter.ToDate;
            eventFilter.SortColumn = filter.SortColumn;
            eventFilter.IncludeDeleted = filter.IncludeDeleted;

            // A missing alert type filter is sent as "0". A missing file name filter is
            // sent as an empty string.
            string strFilter = filter.FilterValues.ContainsKey(FilterType.AlertType) ? filter.FilterValues[FilterType.AlertType] : "0";
            KeyValuePair<FilterType, string> pair = new KeyValuePair<FilterType, string>(FilterType.AlertType, strFilter);
            eventFilter.FilterValues.Add(pair);

            strFilter = filter.FilterValues.ContainsKey(FilterType.FileName) ? filter.FilterValues[FilterType.FileName] : "";
            pair = new KeyValuePair<FilterType, string>(FilterType.FileName, strFilter);
            eventFilter.FilterValues.Add(pair);

            sql.SqlConnectionContext = SqlContext;
            
            DataTable table = sql.FetchFilteredFirewallData(eventFilter);

            return DataTableTo2DStringArray(table);
        }
    }
}
