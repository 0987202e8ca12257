namespace Evtenia.Management.Services.Com
{
	using System;
    using Evtenia.Management.Utils;
    using EventAction = Evtenia.Management.Services.EventViewer.EventAction;

	/// <summary>
	/// COM wrapper class that provides methods that
	/// can be called from COM to persist events directly to
	/// database via SAVAdmin.
	/// </summary>
    internal class EventNotification: IEventNotification
	{
        /// <summary>
        /// Reuses the handler's event DAO and PersistEvent, so events saved through COM are flagged
        /// and submitted the same way.
        /// </summary>
        private NotificationEventHandler notificationEventHandler;
        
        // IMP: Don't remove this constructor.
        public EventNotification(NotificationEventHandler notificationEventHandler)
        {
            this.notificationEventHandler = notificationEventHandler;
        }

        /// <summary>
        /// persist controlled application events to the database
        /// </summary>
        /// <param name="computerId">the computer id</param>
        /// <param name="eventTime">time of event</param>
        /// <param name="userName">user name</param>
        /// <param name="threatName">name of threat</param>
        /// <param name="eventId">event id</param>
        /// <param name="eventIdSource">event id source</param>
        /// <param name="scanType">scan type</param>
        /// <param name="subType">sub type of application control</param>
        /// <param name="action">action</param>
		public void SaveControlledApplicationEvent(int computerId, 
                                                   DateTime eventTime, 
                                                   string userName, 
                                                   string threatName, 
                                                   string eventId, 
                                                   string eventIdSource, 
                                                   int scanType, 
                                                   int subType, 
                                                   int action)
		{
            // No computer lookup happens here; the caller supplies the computer id.
            Evtenia.Management.Common.Dali.IEventDto newEvent = this.notificationEventHandler.EventDao.CreateNew();
            newEvent.EventType = (int)EventType.ApplicationControl;
            newEvent.ComputerID = computerId;
			newEvent.EventTime = eventTime;
			newEvent.UserName = userName;
			newEvent.Name = threatName;
			newEvent.MessageId = eventId;
			newEvent.MessageIdSource = eventIdSource;
			newEvent.ScanType = scanType;
			newEvent.SubType = subType;
			newEvent.Action = action;

            this.notificationEventHandler.PersistEvent(newEvent);
		}

        /// <summary>
        /// persist firewall events to the database
        /// </summary>
        /// <param name="computerId">the computer id</param>
        /// <param name="eventTime">time of event</param>
        /// <param name="userName">user name</param>
        /// <param name="eventId">event id</param>
        /// <param name="eventIdSource">event id source</param>
        /// <param name="fileName">name of program</param>
        /// <param name="filePath">path of program</param>
        /// <param name="fileVersion">firewall program version</param>
        /// <param name="fileChecksum">checksum of program</param>
        /// <param name="subType">sub type of firewall event</param>
		public void SaveFirewallEvent(int computerId, 
                                      DateTime eventTime,
                                      string userName,
                                      string eventId,
                                      string eventIdSource,
                                      string fileName,
                                      string filePath,
                                      string fileVersion,
                                      string fileChecksum,
                                      int subType)
		{
            // Action is always Blocked for firewall events saved this way; the caller cannot pass
            // it in.
            Evtenia.Management.Common.Dali.IEventDto newEvent = this.notificationEventHandler.EventDao.CreateNew();
            newEvent.EventType = (int)EventType.Firewall;
            newEvent.ComputerID = computerId;
			newEvent.EventTime = eventTime;
			newEvent.UserName =	userName;
			newEvent.MessageId = eventId;
			newEvent.MessageIdSource = eventIdSource;
			newEvent.FileName =	fileName;
			newEvent.FilePath = filePath;
			newEvent.FileVersion = fileVersion;
			newEvent.FileChecksum = fileChecksum;
			newEvent.SubType = subType;
            newEvent.Action = (int)EventAction.Blocked;

            this.notificationEventHandler.PersistEvent(newEvent);
		}

    }
}
