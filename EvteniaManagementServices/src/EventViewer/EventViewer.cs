/*
 * Pages through stored events of one type using an IEventDao. Initialise or InitialiseWithLimit
 * maps a caller's filter into a data access filter and fetches the result set; GetDetails then
 * returns rows for a half-open index range of that set. For firewall events with no limit, full
 * rows are fetched at once and sliced in memory. In every other case only event IDs are kept, and
 * each GetDetails call asks the DAO for the details of its slice, so GetDetails depends on the
 * state the last Initialise left.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using log4net;
using Evtenia.Management.Common;
using Evtenia.Management.Common.Dali;

namespace Evtenia.Management.Services.EventViewer
{
    internal class EventViewer : IEventViewer
    {
        private static readonly ILog m_log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Escape character for the LIKE patterns built by EscapeAndConvertWildcardCharacter.
        /// </summary>
        private static readonly char escapeChar = '/';
        private readonly IEventDao eventDao;
        private readonly EventType eventType;
        /// <summary>
        /// Data access filter produced by the last Initialise; null before the first one.
        /// </summary>
        private Evtenia.Management.IEventFilter eventFilter;
        /// <summary>
        /// Full firewall rows fetched by Initialise in ReturnAll mode: one row per event, one
        /// column per field.
        /// </summary>
        private string[,] getEventListDetailsStringArray = new string[0, 0];
        /// <summary>
        /// Event IDs from the last Initialise, used in every case except firewall events in
        /// ReturnAll mode.
        /// </summary>
        private List<int> idList = new List<int>();

        private enum Mode { ReturnUpToMax, ReturnAll }

        /// <summary>
        /// Mode of the last Initialise; GetDetails combines it with EventType to choose between the
        /// in-memory rows and the ID list.
        /// </summary>
        private Mode mode = Mode.ReturnAll;

        public EventViewer(EventType eventType, IDaoFactory<IEventDao> daoFactory)
        {
            this.eventType = eventType;
            // One DAO is created per viewer and used for all of its calls.
            eventDao = daoFactory.Create();
        }

        public EventType EventType
        {
            get { return eventType; }
        }

        public Evtenia.Management.IEventFilter EventFilter
        {
            get { return eventFilter; }
        }

        /// <summary>
        /// Field list for this viewer's event type. The firewall list here differs from its
        /// computer details list; web filtering, Unknown and any other value return an empty array.
        /// </summary>
        public EventField[] GetFields()
        {
            switch (EventType)
            {
                case EventType.ApplicationControl:
                    return EventFieldsApplicationControl();
                case EventType.DataControl:
                    return EventFieldsDataControl();
                case EventType.DeviceControl:
                    return EventFieldsDeviceControl();
                case EventType.Firewall:
                    return EventFieldsFirewall();
                case EventType.WebFiltering:
                    //caller shouldn't call this. GetFieldsForComputerDetails to get
                    //the corresponding fields
                    return new EventField[0];
                case EventType.TamperProtection:
                    return EventFieldsTamperProtection();
                case EventType.Unknown:
                    return new EventField[0];
                default:
                    return new EventField[0];
            }
        }

        /// <summary>
        /// Like GetFields, except that firewall and web filtering return their computer details
        /// lists.
        /// </summary>
        public EventField[] GetFieldsForComputerDetails()
        {
            switch (EventType)
            {
                case EventType.ApplicationControl:
                    return EventFieldsApplicationControl();
                case EventType.DataControl:
                    return EventFieldsDataControl();
                case EventType.DeviceControl:
                    return EventFieldsDeviceControl();
                case EventType.TamperProtection:
                    return EventFieldsTamperProtection();
                case EventType.Firewall:
                    return EventFieldsFirewallForComputerDetails();
                case EventType.WebFiltering:
                    return EventFieldsWebFilteringForComtputerDetails();
                case EventType.Unknown:
                    return new EventField[0];
                default:
                    return new EventField[0];
            }
        }

        private static EventField[] EventFieldsDataControl()
        {
            return new[]
                       {
                           EventField.Id,
                           EventField.Date,
                           EventField.User,
                           EventField.Computer,
                           EventField.RuleName,
                           EventField.ActionTaken,
                           EventField.FileType,
                           EventField.FileSize,
                           EventField.FileName,
                           EventField.SourcePath,
                           EventField.DestinationPath,
                           EventField.DestinationType,
                           EventField.DestinationValue,
                           EventField.Deleted
                       };
        }

        private static EventField[] EventFieldsDeviceControl()
        {
            return new[]
                       {
                           EventField.Id,
                           EventField.Date,
                           EventField.User,
                           EventField.Computer,
                           EventField.DeviceType,
                           EventField.Description,
                           EventField.DeviceId,
                           EventField.InstanceId,
                           EventField.ActionTaken,
                           EventField.Deleted
                       };
        }

        private static EventField[] EventFieldsTamperProtection()
        {
            return new[]
                       {
                           EventField.Id,
                           EventField.Date,
                           EventField.User,
                           EventField.Computer,
                           EventField.Subtype,
                           EventField.TargetType,
                           EventField.Target,
                           EventField.Deleted
                       };
        }

        /// <summary>
        /// Unlike the other lists, this one has no Id, Date, User, Computer or Deleted field, and
        /// it adds Count.
        /// </summary>
        private static EventField[] EventFieldsFirewall()
        {
            return new[]
                       {
                           EventField.Subtype,
                           EventField.FileName,
                           EventField.FileVersion,
                           EventField.Direction,
                           EventField.Protocol,
                           EventField.RemoteAddress,
                           EventField.RemotePort,
                           EventField.Name,
                           EventField.Count,
                           EventField.FileChecksum
                       };
        }

        private static EventField[] EventFieldsFirewallForComputerDetails()
        {
            return new[]
                       {
                           EventField.Id,
                           EventField.Date,
                           EventField.User,
                           EventField.Computer,
                           EventField.Subtype,
                           EventField.FileName,
                           EventField.FileVersion,
                           EventField.FileChecksum,
                           EventField.FilePath,
                           EventField.Location,
                           EventField.Protocol,
                           EventField.Direction,
                           EventField.RemotePort,
                           EventField.RemoteAddress,
                           EventField.Name,
                           EventField.Deleted
                       };
        }

        private static EventField[] EventFieldsWebFilteringForComtputerDetails()
        {
            return new[]
                       {
                           EventField.Id,
                           EventField.Date,
                           EventField.User,
                           EventField.Computer,
                           EventField.Name,
                           EventField.BlockedSite,
                           EventField.ReferringUrl,
                           EventField.RuleId,
                       };
        }

        private static EventField[] EventFieldsApplicationControl()
        {
            return new[]
                       {
                           EventField.Id,
                           EventField.Date,
                           EventField.User,
                           EventField.Computer,
                           EventField.Name,
                           EventField.Subtype,
                           EventField.Deleted
                       };
        }

        /// <summary>
        /// Stores modeArg, checks the filter, maps it and fetches results, then returns their
        /// count. ReturnAll fetches whole firewall rows, or all IDs for other types; ReturnUpToMax
        /// fetches at most maxIds IDs for every type, firewall included. Exceptions are logged and
        /// rethrown.
        /// </summary>
        private uint Initialise(IEventFilter eventFilterArg, Mode modeArg, int maxIds)
        {
            try
            {
                Contract.Requires(eventFilterArg != null, "IEventFilter parameter must not be null");

                mode = modeArg;

                DateTime NullDate;
                NullDate = new DateTime();
                // The ordering check applies only when both dates are set; a default DateTime on
                // either side means that side is open.
                if (!eventFilterArg.FromDate.Equals(NullDate) && !eventFilterArg.ToDate.Equals(NullDate))
                {
                    Contract.Requires(eventFilterArg.FromDate <= eventFilterArg.ToDate,
                                      "If being specified, FromDate must be equal or before ToDate");
                }

                // Enum.Parse in MapFilter throws for an unknown filter key, and the exception is
                // then logged and rethrown here.
                eventFilter = MapFilter(eventFilterArg);

                if (modeArg == Mode.ReturnAll)
                {
                    if (EventType == EventType.Firewall)
                    {
                        getEventListDetailsStringArray = eventDao.FetchFilteredEventData(EventType, eventFilter);
                        return (uint)getEventListDetailsStringArray.GetLength(0);
                    }

                    idList = eventDao.FetchFilteredEventIDList(EventType, eventFilter);
                    return (uint)idList.Count;
                }

                idList = eventDao.FetchFilteredEventIDList(EventType, eventFilter, maxIds);

                return (uint)idList.Count;
            }
            catch (Exception exception)
            {
                m_log.Warn("Caught exception at method " + MethodBase.GetCurrentMethod().Name, exception);
                throw;
            }
        }

        public uint Initialise(IEventFilter eventFilter)
        {
            // maxIds is ignored in ReturnAll mode.
            return Initialise(eventFilter, Mode.ReturnAll, 0);
        }

        public uint InitialiseWithLimit(IEventFilter eventFilter, int maxNumberOfEventsArg)
        {
            return Initialise(eventFilter, Mode.ReturnUpToMax, maxNumberOfEventsArg);
        }

        /// <summary>
        /// Returns rows from index from up to, but not including, to. Example: with 10 results,
        /// from 2 and to 5 give rows 2, 3 and 4. When from equals to and is below the total, an
        /// empty array comes back; when from is at or past the total, the call throws, so any call
        /// after an empty result throws.
        /// </summary>
        public string[,] GetDetails(uint from, uint to)
        {
            try
            {
                int total;

                if (mode == Mode.ReturnAll && EventType == EventType.Firewall)
                {
                    total = getEventListDetailsStringArray.GetLength(0);
                }
                else
                {
                    total = idList.Count;
                }

                if (from < 0 || from > to || from >= total)
                {
                    throw new ArgumentOutOfRangeException("'from' must be less than or equal to 'to', greater than zero and within results set");
                }
                if (to < 0 || to > total)
                {
                    throw new ArgumentOutOfRangeException("'to' must be greater than zero and within results set");
                }

                // The uint subtraction cannot wrap here, because from > to was rejected above.
                uint numberToReturn = to - from;

                if (numberToReturn == 0)
                {
                    return new String[0, 0];
                }

                if (mode == Mode.ReturnAll && EventType == EventType.Firewall)
                {
                    int columnLength = getEventListDetailsStringArray.GetLength(1);
                    String[,] details = new String[numberToReturn, columnLength];

                    // Copies the slice cell by cell, shifting source rows by from.
                    for (int colIdx = 0; colIdx < columnLength; colIdx++)
                    {
                        for (int rowIdx = 0; rowIdx < numberToReturn; rowIdx++)
                        {
                            details[rowIdx, colIdx] = getEventListDetailsStringArray[rowIdx + from, colIdx];
                        }
                    }
                    return details;
                }

                // For non-firewall rows, the DAO is asked only for the IDs in the slice, passed in
                // ID list order.
                var contained = new List<int>((int)numberToReturn);
                for (int i = 0; i < numberToReturn; i++)
                {
                    contained.Add(idList[i + (int)from]);
                }

                return eventDao.GetEventListDetails(EventType, contained);
            }
            catch (Exception exception)
            {
                m_log.Warn("Caught exception at method " + MethodBase.GetCurrentMethod().Name, exception);
                throw;
            }
        }

        /// <summary>
        /// Converts each filter key to FilterType, ignoring case, and escapes each value. Dates are
        /// copied only when they are not the default, and the sort column is passed as its int
        /// value.
        /// </summary>
        private static Evtenia.Management.IEventFilter MapFilter(IEventFilter eventFilterArg)
        {
            Evtenia.Management.IEventFilter dataAccess = new Evtenia.Management.EventFilter();

            foreach (KeyValuePair<string, string> filterInfo in eventFilterArg.FilterValues)
            {
                string value = EscapeAndConvertWildcardCharacter(filterInfo.Value);
                dataAccess.FilterValues.Add(
                    (FilterType)Enum.Parse(typeof(FilterType), filterInfo.Key, true), value);
            }

            var NullDate = new DateTime();
            if (!(eventFilterArg.FromDate.Equals(NullDate)))
            {
                dataAccess.FromDate = eventFilterArg.FromDate;
            }

            if (!(eventFilterArg.ToDate.Equals(NullDate)))
            {
                dataAccess.ToDate = eventFilterArg.ToDate;
            }

            dataAccess.SortColumn = (int)eventFilterArg.SortColumn;

            return dataAccess;
        }

        /// <summary>
        /// Turns a user pattern with * and ? wildcards into a LIKE pattern escaped with '/'.
        /// Escaping '/' first keeps the slashes inserted later from being doubled, and converting ?
        /// and * last keeps the _ and % they produce from being escaped. Example: "a_b*" becomes
        /// "a/_b%", and "x/y?" becomes "x//y_".
        /// </summary>
        private static string EscapeAndConvertWildcardCharacter(string value)
        {
            // / becomes //
            value = value.Replace(escapeChar.ToString(), escapeChar.ToString() + escapeChar.ToString());
            //_ becomes /_
            value = value.Replace("_", escapeChar + "_");
            //% becomes /%
            value = value.Replace("%", escapeChar + "%");
            //[ becomes /[
            value = value.Replace("[", escapeChar + "[");
            //] becomes /]
            value = value.Replace("]", escapeChar + "]");
            //? becomes _
            value = value.Replace('?', '_');
            //* becomes %              
            value = value.Replace('*', '%');

            return value;
        }
    }
}
