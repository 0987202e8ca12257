namespace Evtenia.Management.Encryption
{
    // These values will be sent over XML - must not be changed
    public enum KeyBackupMessageType
    {
        /// <summary>
        /// Must not be reordered, since it goes out over XML.
        /// </summary>
        Unknown = 0,
        Backup = 1,
        Acknowledge = 2,
        Complete = 3,
        Get = 4,
        Fail = 5
    }
}
