/*
 * Event data that pairs a timestamp with a path string, both fixed at construction and exposed
 * read-only; SupplementalDataHandler builds one per new timestamp and passes it to its
 * OnUpdateNotification subscribers.
 */
using System;

namespace Evtenia.Management.Services
{
    /// <summary>
    /// Carries the timestamp and location of newly received supplemental data.
    /// </summary>
    internal class SelfUpdateNotificationEventArgs : EventArgs
    {
        /// <summary>
        /// No checks are made, so a null path is stored and returned as given.
        /// </summary>
        public SelfUpdateNotificationEventArgs(DateTime timestamp, string path)
        {
            this.timestamp = timestamp;
            this.path = path;
        }

        public DateTime Timestamp
        {
            get
            {
                return timestamp;
            }
        }

        public string Path
        {
            get
            {
                return path;
            }
        }

        private DateTime timestamp;
        private string path;
    }
}
