/*
 * Turns event notifications received from endpoints as XML streams into event records and stores
 * them. ProcessEvent parses the stream with a NotificationScribe and maps the first event's type
 * and action strings to numeric codes. It fills an event DTO and resolves the computer ID from the
 * endpoint's RMS address, then hands the DTO to PersistEvent, which submits it through the event
 * DAO. Web control events instead go to PersistWebEvent, which runs a stored-procedure command on
 * the database session, so DatabaseSessionHolder must be set before such an event arrives. The COM
 * EventNotification wrapper also creates DTOs from EventDao and stores them through PersistEvent.
 */
namespace Evtenia.Management.Services
{
    using System;
    using System.Diagnostics;
    using System.Diagnostics.Contracts;
    using System.IO;
    using System.Runtime.CompilerServices;
    using Evtenia.Management.Auditing.Interfaces;
    using Evtenia.Management.Common;
    using Evtenia.Management.Common.Dali;
    using Evtenia.Management.Data;
    using Evtenia.Management.DataControl;
    using Evtenia.Management.DynamicData;
    using Evtenia.Management.Protocol;
    using Evtenia.Management.Protocol.DataControl;
    using Evtenia.Management.Protocol.DeviceControl;
    using Evtenia.Management.Protocol.Parser;
    using global::Evtenia.Management.Utils;
    using log4net;
    using EventAction = Evtenia.Management.Services.EventViewer.EventAction;
    using EventType = Evtenia.Management.EventType;
    
    internal class NotificationEventHandler
    {
        private readonly NotificationScribe notificationScribe;
        private readonly IComputerHostDao computerHostDao;
        /// <summary>
        /// Created once in the constructor and shared by every call; DTOs from CreateNew are later
        /// handed back to this same instance's Submit.
        /// </summary>
        private readonly IEventDao eventDao;
        private readonly IService dynamicDataService;

        /// <summary>
        /// Not set by the constructor; only PersistWebEvent reads it, so it must be assigned before
        /// any web control event is processed.
        /// </summary>
        internal IDatabaseSessionHolder DatabaseSessionHolder
        {
            get;
            set;
        }
        
        private static readonly ILog log = LogManager.GetLogger(typeof(NotificationEventHandler));

        /// <summary>
        /// Constructor for Notification Event Handler
        /// </summary>
        public NotificationEventHandler(IDaoFactoryHolder<IDaoFactory<IEventDao>> eventDaoFactoryHolder,
            IDaoFactoryHolder<IDaoFactory<IComputerHostDao>> computerHostDaoFactoryHolder,
            IService dynamicDataService)
        {
            this.notificationScribe = new NotificationScribe();
            // Each factory's Create is called once here, so one DAO of each kind serves the
            // handler's whole lifetime.
            this.eventDao = eventDaoFactoryHolder.DaoFactory.Create();
            this.computerHostDao = computerHostDaoFactoryHolder.DaoFactory.Create();
            this.dynamicDataService = dynamicDataService;
        }

        public IEventDao EventDao
        {
            get
            {
                return eventDao;
            }
        }

        public void ProcessEvent(Endpoint ep, Stream eventDetails)
        {
            Contract.Requires(ep != null && eventDetails != null, "Parameters must not be null");

            NotificationType eventType;

            try
            {
                // FromXml throws InvalidOperationException when the stream is not a notification
                // document; that case returns without storing anything or rethrowing.
                eventType = notificationScribe.FromXml(eventDetails);
            }
            catch (InvalidOperationException e)
            {
                //This is not an event xml, update has put another xml type to this queue
                //So we can leave now without processing it.
                log.Debug("Non Event format xml, xml will not be processed.", e);
                return;
            }
            
            IEventDto dto = this.eventDao.CreateNew();

            // Only the first event element is read, and any further event elements in the same
            // notification are ignored.
            if (eventType.@event[0].type == null)
            {
                string message = string.Format("Missing type attribute in an event from address {0}", ep.Address);
                log.Error(message);
                throw new InvalidOperationException(message);
            }

            // Determine our event type value by string comparison.
            switch (eventType.@event[0].type)
            {
                case "dataControl":
                    dto.EventType = (int)EventType.DataControl;
                    break;
                case "deviceControl":
                    dto.EventType = (int)EventType.DeviceControl;
                    break;
                case "controlledApplication":
                    dto.EventType = (int)EventType.ApplicationControl;
                    break;
                case "firewall":
                    dto.EventType = (int)EventType.Firewall;
                    break;
                case "tamperProtection":
                    dto.EventType = (int)EventType.TamperProtection;
                    break;
                // Both strings map to the same web control type; matching is exact and
                // case-sensitive.
                case "webFiltering":
                case "webControl":
                    dto.EventType = (int)EventType.WebControl;
                    break;
                // Any other type string, including a different casing of a known one, throws, so
                // no record is stored for it.
                default:
                    string message = string.Format("Unknown type string {0} received in an event from address {1}", eventType.@event[0].type, ep.Address);
                    log.Error(message);
                    throw new InvalidOperationException(message);
            }

            // Web control events skip all the field mapping below and never pass through the event
            // DAO.
            if (dto.EventType == (int)EventType.WebControl)
            {
                //Hack as prior to SAV9,CDL does not allow to store different event type
                this.PersistWebEvent(ep, eventType);
            }

            else
            {
                switch ((eventType.@event[0].action ?? ""))
                {
                    case "blocked":
                        dto.Action = (int)EventAction.Blocked;
                        break;
                    case "userBlocked":
                        dto.Action = (int)EventAction.UserBlocked;
                        break;
                    case "userOverrode":
                        dto.Action = (int)EventAction.UserOverrode;
                        break;
                    case "alertedOnly":
                        dto.Action = (int)EventAction.AlertedOnly;
                        break;
                    case "readOnly":
                        dto.Action = (int)EventAction.ReadOnly;
                        break;
                    case "none":
                        dto.Action = (int)EventAction.None;
                        break;
                    case "authorised":
                        dto.Action = (int)EventAction.Authorised;
                        break;
                    case "warned":
                        dto.Action = (int)EventAction.Warned;
                        break;
                    case "proceeded":
                        dto.Action = (int)EventAction.Proceeded;
                        break;
                    // A missing or unrecognised action string is recorded as UnknownAction rather
                    // than rejected.
                    default:
                        dto.Action = (int)EventAction.UnknownAction;
                        break;
                }
                
                dto.EventTime = TranslateStringToDateTime(eventType.timestamp);
                // May be replaced below by the file of a launcher or modifier item.
                dto.Name = eventType.@event[0].name ?? string.Empty;

                // Without a user element UserName is left at whatever CreateNew gave it.
                if (eventType.user != null)
                {
                    dto.UserName = NotificationEventHandler.MakeUserName(eventType.user.domain, eventType.user.userId);
                }

                // New fields introduced in SAV9
                dto.ScanType = eventType.@event[0].scanType;
                // Firewall events take their sub type from scfSubType, which is cast to int; all
                // other types use subType directly.
                dto.SubType = dto.EventType == (int)EventType.Firewall ? (int)eventType.@event[0].scfSubType : eventType.@event[0].subType;
                dto.MessageId = eventType.@event[0].id ?? string.Empty;
                dto.MessageIdSource = eventType.@event[0].idSource ?? string.Empty;
                dto.RuleGUIDs = eventType.@event[0].ruleIds;
                dto.Location = eventType.@event[0].config.ToString();
                dto.SourcePath = eventType.@event[0].sourcePath;
                dto.TrueFileType = eventType.@event[0].fileType;
                dto.FileSize = eventType.@event[0].fileSize;

                // added in 9.1
                if (eventType.@event[0].tamperTargetTypeSpecified)
                {
                    dto.TargetType = (int)eventType.@event[0].tamperTargetType;
                    dto.Target = eventType.@event[0].tamperTarget;
                }

                // device control specific fields
                dto.DeviceInstance = eventType.@event[0].instanceId;
                dto.DestinationPath = eventType.@event[0].destinationPath;
                dto.DeviceModel = eventType.@event[0].deviceId;
                dto.DeviceDescription = eventType.@event[0].description;

                string deviceType = eventType.@event[0].deviceType;
                if (deviceType != null)
                {
                    int? deviceTypeId = this.dynamicDataService.GetDeviceTypeId(deviceType);
                    // A device type string that the dynamic data service does not know is stored
                    // as -1; when no device type is sent, DeviceTypeID is not touched.
                    dto.DeviceTypeID = deviceTypeId.HasValue ? deviceTypeId.Value : -1;
                }

                dto.DestinationType = (int)eventType.@event[0].destinationType;
                dto.DestinationValue = eventType.@event[0].destinationValue;

                // managed application fields
                if (eventType.@event[0].item != null)
                {
                    // If the role is PARENT or PARENT_CHILD, then store the file name in the Name field...
                    foreach (ItemType item in eventType.@event[0].item)
                    {
                        // Items are handled in order, and later items overwrite earlier ones. For
                        // example, items [launcher "a.exe", child "b.exe"] give Name "a.exe" and
                        // FileName "b.exe", while two non-launcher items leave only the second's
                        // file fields.
                        if (item.role == ProcessRoleType.launcher || item.role == ProcessRoleType.modifier)
                        {
                            dto.Name = item.file;
                        }
                        else
                        {
                            dto.CommandLine = item.commandLine;
                            dto.Role = item.role.ToString();
                            dto.FileName = item.file;
                            dto.FilePath = item.path;
                            dto.FileChecksum = item.checksum;
                            dto.FileVersion = item.version;
                            dto.Desktop = item.desktop;
                            dto.Session = item.session;
                        }
                    }
                }

                // firewall specific fields
                if (eventType.@event[0].traffic != null)
                {
                    dto.Direction = (int)eventType.@event[0].traffic.direction;
                    dto.LocalAddress = eventType.@event[0].traffic.localAddress;
                    dto.RemoteAddress = eventType.@event[0].traffic.remoteAddress;

                    // int.Parse throws on a null or non-numeric port or protocol string, and the
                    // exception leaves ProcessEvent before anything is submitted.
                    dto.LocalPort = int.Parse(eventType.@event[0].traffic.localPort);
                    dto.Protocol = int.Parse(eventType.@event[0].traffic.ipProtocol);
                    dto.RemotePort = int.Parse(eventType.@event[0].traffic.remotePort); 
                }

                // The computer is looked up by RMS address only after all fields are mapped, just
                // before the DTO is submitted.
                dto.ComputerID = this.computerHostDao.FetchByRmsAddress(ep.Address).Id;

                PersistEvent(dto);
            }
        }

        /// <summary>
        /// Persist the Web Filtering event to database using direct SQL approach
        /// </summary>
        /// <param name="ep">Endpoint for computer</param>
        /// <param name="nt">Incoming event notification data</param>
        public void PersistWebEvent(Endpoint ep, NotificationType nt)
        {
            Contract.Requires(this.DatabaseSessionHolder != null, "DatabaseSessionHolder member is not initialised.");

            // Passes the RMS address itself rather than a computer ID, unlike the DAO path in
            // ProcessEvent.
            GeneralCommandMetadata metadata = new GeneralCommandMetadata("dbo.EventWebControlAdd");
            metadata.AddParameter("@RmsAddress", ep.Address);
            metadata.AddParameter("@EventTime", TranslateStringToDateTime(nt.timestamp));
            metadata.AddParameter("@UserName", nt.user != null ? NotificationEventHandler.MakeUserName(nt.user.domain, nt.user.userId) : string.Empty);
            metadata.AddParameter("@Name", nt.@event[0].name ?? string.Empty);
            // Action, sub type, reason and category are fixed values whatever the notification
            // says; only time, user, name, rule, referring URL and blocked site come from the
            // event.
            metadata.AddParameter("@Action", Evtenia.Management.Protocol.WebControl.EventAction.blocked);
            metadata.AddParameter("@SubType", Evtenia.Management.Protocol.WebControl.EventSubType.webFiltering);
            metadata.AddParameter("@RuleID", nt.@event[0].ruleId ?? string.Empty);
            metadata.AddParameter("@ReferringURL", nt.@event[0].referringUrl ?? string.Empty);
            metadata.AddParameter("@Reason", Evtenia.Management.Protocol.WebControl.EventReason.blocklist);
            metadata.AddParameter("@Category", 0);
            metadata.AddParameter("@BlockedSite", nt.@event[0].blockedSite ?? string.Empty);

            ISqlConnectionContext sqlConnectionContext = ((IPersistSessionContext)DatabaseSessionHolder.PersistSession).SqlConnectionContext;
            GeneralCommand eventAddCommand = new GeneralCommand(sqlConnectionContext, metadata);
            // Runs as its own transaction on the session's SQL connection, independent of the
            // event DAO's submissions.
            eventAddCommand.ExecuteWithTransaction();

            log.DebugFormat("Successfully inserted web filtering event for {0}", ep.Address);
        }

        /// <summary>
        /// Submit a notification event
        /// </summary>
        /// <param name="edto">The data transfer object of a notification event.</param>
        public void PersistEvent(IEventDto edto)
        {
            // Every DTO stored here is flagged as modified before submission, whether it comes
            // from ProcessEvent or from the COM save methods.
            edto.ModifiedFlag = true;
            eventDao.Submit(edto);
        }

        private static DateTime TranslateStringToDateTime(string date)
        {
            // Turn a string such as 20080310092435 into a date...
            DateTime parsedDate = new DateTime();
            // Spaces are removed first, so a value written with a space between the date digits
            // and the time digits still reaches exactly 14 characters; a null date throws here.
            date = date.Replace(" ", string.Empty);
            long foo = 0;

            // Anything that is not 14 digits after space removal yields the default DateTime
            // instead of an error.
            if (date.Length == 14 && long.TryParse(date, out foo))
            {
                // Characters 0-3 give the year, then two digits each for month, day, hour, minute
                // and second; an out-of-range part such as month 13 makes the DateTime constructor
                // throw.
                parsedDate = new DateTime(int.Parse(date.Substring(0, 4)),
                    int.Parse(date.Substring(4, 2)),
                    int.Parse(date.Substring(6, 2)),
                    int.Parse(date.Substring(8, 2)),
                    int.Parse(date.Substring(10, 2)),
                    int.Parse(date.Substring(12, 2)));
            }

            return parsedDate;
        }

        // When AV creates an event which says that the user is not logged 
        // on as an authenticated user, it specifies this with the empty string.
        // When we have a real user name, we'll see "AD_NAME\\USER_NAME"
        private static string MakeUserName(string domain, string userId)
        {
            if (string.IsNullOrEmpty(userId))
            {
                return string.Empty;
            }
            else if (string.IsNullOrEmpty(domain))
            { 
                return userId;
            }

            else
            {
                return domain + @"\" + userId;
            }
        }
    }
}
