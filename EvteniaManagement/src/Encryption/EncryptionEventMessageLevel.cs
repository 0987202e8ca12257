/*
 * Ranks encryption event messages by severity, from Unknown at zero up to Error.
 */
namespace Evtenia.Management.Encryption
{
    public enum EncryptionEventMessageLevel
    {
        Unknown = 0,
        Information = 1,
        Warning = 2,
        Error = 3
    }
}
