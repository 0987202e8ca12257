using System;
 using System.Runtime.InteropServices;

namespace Evtenia.Management.Encryption
{
    /// <summary>
    /// Management state of a drive, as shown by its members.
    /// </summary>
    [Guid("E024A6DB-FB1C-4282-A19C-68F9DB0CE0F4")]
    [ComVisible(true)]
    public enum EncryptionState // Or, rather, the Management state of the drive.
    {
        /// <summary>
        /// There are no explicit values, so ordinals start at 0; inserting a member would shift
        /// every later one, which matters because the enum is COM visible.
        /// </summary>
        Unknown,
        /// <summary>
        /// The drive is now encrypted
        /// </summary>
        FullyEncrypted,
        /// <summary>
        /// The drive has no current encryption applied
        /// </summary>
        NotEncrypted,
        /// <summary>
        /// The drive is in the process of being encrypted
        /// </summary>
        PartiallyEncrypted,
        /// <summary>
        /// There has been a request for a drive to be encrypted or not encrypted, but the encryption has not completed its work.  This state is set by the server at the point of setting the policy requested by the administrator
        /// </summary>
        InProgress,
        /// <summary>
        /// Failed is the last value, 5.
        /// </summary>
        Failed,
    }
}
