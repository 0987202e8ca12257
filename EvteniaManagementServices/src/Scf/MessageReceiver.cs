/*
 * Forwards each received event to the notification handler assigned through the property; an unset
 * handler makes EventReceived fail.
 */
using System.IO;

namespace Evtenia.Management.Services.Scf
{
    internal sealed class MessageReceiver : Messaging.MessageReceiverBase
    {
        private NotificationEventHandler notificationEventHandler;
        internal NotificationEventHandler NotificationEventHandler
        {
            get { return this.notificationEventHandler; }
            set { this.notificationEventHandler = value; }
        }

        public override void EventReceived(Endpoint endpoint, Stream eventData)
        {
            // The session holder is refreshed on each call, before processing.
            this.notificationEventHandler.DatabaseSessionHolder = DatabaseSessionHolder;
            this.notificationEventHandler.ProcessEvent(endpoint, eventData);
        }
    }
}
