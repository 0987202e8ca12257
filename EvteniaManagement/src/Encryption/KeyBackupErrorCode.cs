using System;
using System.Runtime.InteropServices;

namespace Evtenia.Management.Encryption
{
    /// <summary>
    /// COM visible error codes for key backup.
    /// </summary>
    [Guid("880B5120-21C1-4327-BC0C-271B71B446D2")]
    [ComVisible(true)]
    public enum KeyBackupErrorCode
    {
        /// <summary>
        /// unchecked is required because these values are above int.MaxValue and so are negative as
        /// ints.
        /// </summary>
        Unknown = unchecked((int)0x80040317),
        /// <summary>
        /// The codes follow one after another, from 0x80040317 to 0x80040326.
        /// </summary>
        KeyBackupMessageInvalid = unchecked((int)0x80040318),
        FailedToSaveKeyBackup = unchecked((int)0x80040319),
        FailedToSendAcknowledge = unchecked((int)0x80040320),
        BlankGlobalSettings = unchecked((int)0x80040321),
        FailedToSendBackup = unchecked((int)0x80040322),
       	/// <summary>
       	/// This code is the one used when an acknowledgement is not received.
       	/// </summary>
       	FailedToReceiveAcknowledge = unchecked((int)0x80040323),
        FailedToSendComplete = unchecked((int)0x80040324),
        FailedToSendGet=unchecked((int)0x80040325),
        TooManyConsecutiveSessionsHaveFailed = unchecked((int)0x80040326),
        /// <summary>
        /// The endpoint's backup held no key data.
        /// </summary>
        NoBackupData = unchecked((int)0x80040327),
        /// <summary>
        /// The endpoint sent a backup that no session asked for.
        /// </summary>
        UnsolicitedBackup = unchecked((int)0x80040328)
    }
}
