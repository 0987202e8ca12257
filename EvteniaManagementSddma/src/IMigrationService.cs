/*
 * COM-visible contract to start a migration for a server identity tag, cancel or retry it, and
 * read its progress, recoverable-error state and status.
 */
using System;
using System.Runtime.InteropServices;

namespace Evtenia.Management.Sddma
{
    [ComVisible(true), Guid("485A69BB-1AF2-46bb-81B1-103214CCD9D1")]
    public interface IMigrationService
    {
        IServer Server { get; }
        void Start(string serverIdentityTagArg);
        void Cancel();
        void Retry();
        bool IsInProgress { get; }
        bool IsInRecoverableErrorState { get; }
        MigrationServiceStatus CurrentStatus { get; }
    }
}
