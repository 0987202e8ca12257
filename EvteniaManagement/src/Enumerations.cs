using System;

namespace Evtenia.Management
{
    /// <summary>
    /// Enumerations used in the v3.4 UI.
    /// </summary>
    public enum Enumerations
    {
        /// <summary>
        /// Unknown
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// Event subtype from Web Control Event Subtype enumeration in event_db.h
        /// </summary>
        WebControlEventSubtype = 51,
        /// <summary>
        /// Event subtype from Web Control Event Action enumeration in event_db.h
        /// </summary>
        WebControlEventAction = 52,
        /// <summary>
        /// Event Reason enumeration in event_db.h
        /// </summary>
        WebControlEventReason = 53
    }
}
