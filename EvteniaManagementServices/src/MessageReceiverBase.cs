/*
 * Turns an endpoint's XML event notification into one event record and submits it through the
 * event DAO. EventReceived parses the stream with the notification scribe and copies fields from
 * the first event, the user and the timestamp into a fresh DTO. It looks up the device type
 * through the dynamic data service and the computer id through the host DAO, then hands the DTO to
 * PersistEvent. Both DAOs are created once in the constructor and kept for the object's lifetime.
 * Status changes are only logged.
 */
using System;
using System.IO;
using System.Reflection;

using Evtenia.Management.Common;
using Evtenia.Management.Common.Dali;
using Evtenia.Management.DeviceControl;
using Evtenia.Management.Protocol;
using Evtenia.Management.Protocol.Parser;

using log4net;
using Evtenia.Management.Services.Messaging;
using Evtenia.Management.DynamicData;


namespace Evtenia.Management.Services
{
    /// <summary>
    /// Basic implementation of IMessageReceive interface.
    /// </summary>
    class MessageReceiverBase : IMessageReceiver
    {
        public event EventHandler<EndpointMessageEventArgs> OnDoAction;
        public event EventHandler<EndpointMessageEventArgs> OnApplyPolicy;

        /// <summary>
        /// Parses incoming notification XML; the DAOs below are built once from their factory
        /// holders and reused for every event.
        /// </summary>
        private NotificationScribe notificationScribe;
        private IComputerHostDao computerHostDao;
        private IEventDao eventDao;
        private IService dynamicDataService;

        /// <summary>
        /// Each holder's factory is called exactly once, so every received event goes through the
        /// same two DAO instances.
        /// </summary>
        public MessageReceiverBase(IDaoFactoryHolder<IDaoFactory<IEventDao>> eventDaoFactoryHolder, IDaoFactoryHolder<IDaoFactory<IComputerHostDao>> computerHostDaoFactoryHolder, IService dynamicDataService)
        {
            this.notificationScribe = new NotificationScribe();
            this.eventDao =  eventDaoFactoryHolder.DaoFactory.Create();
            this.computerHostDao =  computerHostDaoFactoryHolder.DaoFactory.Create();
            this.dynamicDataService = dynamicDataService;
        }

        /// <summary>
        /// Invokes handlers only when at least one is attached, because invoking a delegate with no
        /// subscribers throws.
        /// </summary>
        private void RaiseOnDoAction(EndpointMessageEventArgs e)
        {
            if (OnDoAction != null)
            {
                OnDoAction(this, e);
            }
        }

        private void RaiseOnApplyPolicy(EndpointMessageEventArgs e)
        {
            if (OnApplyPolicy != null)
            {
                OnApplyPolicy(this, e);
            }
        }

        /// <summary>
        /// Exposes the same DAO instance that PersistEvent submits to.
        /// </summary>
        public IEventDao EventDao
        {
            get { return eventDao; }
        }

        /// <summary>
        /// The status stream is not read; the call only writes a debug log entry.
        /// </summary>
        public void StatusChanged(Endpoint ep, System.IO.Stream status)
        {
            m_log.Debug("MessageReceiverBase.StatusChanged : This method is not supported");
        }

        public void EventReceived(Endpoint ep, System.IO.Stream eventDetails)
        {
            // Both the endpoint and the stream are required, because the endpoint's address
            // supplies the computer id and the stream supplies every other field.
            Contract.Requires(ep != null && eventDetails != null, "Parameters must not be null");

            NotificationType nf = null;
            try
            {
                // XML that does not match the notification format makes the parser throw
                // InvalidOperationException.
                nf = notificationScribe.FromXml(eventDetails);
            }
            catch (InvalidOperationException e)
            {
                // Such input is dropped after logging, so no record is created or submitted.
                m_log.Debug("MessageReceiverBase.EventReceived : Non Event format xml, xml will not be processed.", e);
                return;
            }

            // Only the first entry of the event array is read below; any further events in the
            // same notification are ignored.
            IEventDto edto = eventDao.CreateNew();

            //
            // Populate
            //
            edto.Action = (int)nf.@event[0].action;
            edto.DeviceInstance = nf.@event[0].instanceId;
            edto.DestinationPath = nf.@event[0].destinationPath;
            edto.DeviceModel = nf.@event[0].deviceId;
            edto.EventType = (int)nf.@event[0].type;
            edto.RuleGUIDs = nf.@event[0].ruleIds;
            // SCF events store their subtype from the dedicated enum field cast to int; every
            // other type stores the raw subType value.
            if (nf.@event[0].type == EventType.Scf)
                edto.SubType = (int)nf.@event[0].scfSubType;
            else
                edto.SubType = nf.@event[0].subType;
            edto.Location = nf.@event[0].config.ToString();
            // A null id, id source or name is stored as an empty string rather than null.
            edto.MessageId = nf.@event[0].id == null ? "" : nf.@event[0].id;
            edto.SourcePath = nf.@event[0].sourcePath;
            edto.TrueFileType = nf.@event[0].fileType;
            edto.UserName = MakeUserName(nf.user.domain, nf.user.userId);
            edto.MessageIdSource = nf.@event[0].idSource == null ? "" : nf.@event[0].idSource;
            edto.EventTime = TranslateStringToDateTime(nf.timestamp);
            edto.DeviceDescription = nf.@event[0].description;
            edto.ScanType = nf.@event[0].scanType;
            edto.Name = nf.@event[0].name == null ? "" : nf.@event[0].name;
            string deviceType = nf.@event[0].deviceType;

            if (deviceType != null)
            {
                // A device type that is present but unknown to the service is recorded as -1; when
                // no device type is sent, DeviceTypeID keeps whatever CreateNew gave it.
                int? key = dynamicDataService.GetDeviceTypeId(deviceType);
                if (key == null)
                {
                    edto.DeviceTypeID = -1;
                }
                else
                {
                    edto.DeviceTypeID = (int)key;
                }
            }

            edto.DestinationType = (int)nf.@event[0].destinationType;
            edto.DestinationValue = nf.@event[0].destinationValue;
            // The host is found by the endpoint's RMS address, and the Id of the returned record
            // is taken directly.
            edto.ComputerID = computerHostDao.FetchByRmsAddress(ep.Address).Id;

            // Now process all items
            if (nf.@event[0].item != null)
            {
                // Items are applied in order, so with several items of the same kind the last
                // one's values remain; an Object or Image item replaces the Name set above.
                foreach (ItemType item in nf.@event[0].item)
                {
                    // if item is a process, save it as the name
                    if (item.role == ProcessRoleType.Object || item.role == ProcessRoleType.Image)
                    {
                        edto.Name = item.file;
                    }
                    // otherwise, save it as a normal event with all details
                    else
                    {
                        edto.CommandLine = item.commandLine;
                        edto.Role = item.role.ToString();
                        edto.FileName = item.file;
                        edto.FilePath = item.path;
                        edto.FileChecksum = item.checksum;
                        edto.FileVersion = item.version;
                        edto.Desktop = item.desktop;
                        edto.Session = item.session;
                    }
                }
            }

            // Process traffic
            if (nf.@event[0].traffic != null)
            {
                // Ports and protocol arrive as strings and are parsed into integers with
                // Int32.Parse.
                edto.Direction = (int)nf.@event[0].traffic.direction;
                edto.LocalAddress = nf.@event[0].traffic.localAddress;
                edto.RemoteAddress = nf.@event[0].traffic.remoteAddress;
                edto.LocalPort = Int32.Parse(nf.@event[0].traffic.localPort);
                edto.Protocol = Int32.Parse(nf.@event[0].traffic.ipProtocol);
                edto.RemotePort = Int32.Parse(nf.@event[0].traffic.remotePort);
            }

            // Submit for processing
            PersistEvent(edto);
        }


        /// <summary>
        /// Persists event.
        /// </summary>
        /// <param name="edto"></param>
        public void PersistEvent(IEventDto edto)
        {
            // The record is marked as modified before it is handed to the DAO.
            edto.ModifiedFlag = true;
            eventDao.Submit(edto);
        }

        static private DateTime TranslateStringToDateTime(string date)
        {
            // Remove the space
            date = date.Replace(" ", "");
            // The format is YYYYMMDDHHmmSS, try to parse it.
            long dummy;
            // After spaces are removed the value must be exactly 14 characters that parse as a
            // number. Characters 0–3 give the year, then two each for month, day, hour, minute and
            // second. Any other input yields default(DateTime).
            if (date.Length == 14 && long.TryParse(date, out dummy))
            {
                return new DateTime(Int32.Parse(date.Substring(0, 4)),
                                    Int32.Parse(date.Substring(4, 2)),
                                    Int32.Parse(date.Substring(6, 2)),
                                    Int32.Parse(date.Substring(8, 2)),
                                    Int32.Parse(date.Substring(10, 2)),
                                    Int32.Parse(date.Substring(12, 2)));
            }
            // Return an invalid DateTime instance
            return new DateTime();
        }


        static private string MakeUserName(string domain, string userId)
        {
            // A missing user id yields an empty name even when a domain is given.
            if (userId == null || userId.Length == 0)
            {
                return "";
            }
            else if (domain == null || domain.Length == 0)
            {
                return userId;
            }
            else
            {
                return domain + "\\" + userId;
            }

        }

        /// <summary>
        /// Log
        /// </summary>
        static private readonly ILog m_log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

    }
}
