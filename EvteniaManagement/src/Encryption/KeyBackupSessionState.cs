/*
 * Lists the states of a key backup session, with Unknown as the default value.
 */
namespace Evtenia.Management.Encryption
{
    public enum KeyBackupSessionState
    {
        Unknown,
        BackupReceived,
        AcknowledgeSent,
        Failed,
        Completed,
        RequestSent
    }
}
