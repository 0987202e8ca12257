/*
 * COM-visible per-server policy for logging: how long log records live and an optional limit on
 * log disk usage, alongside the owning id, name, identity tag and server.
 */
using System;
using System.Runtime.InteropServices;

namespace Evtenia.Management.Sddma
{
    [ComVisible(true), Guid("EE405BC9-EF41-4e2d-AFC2-DE84701E6415")]
    public interface IGeneralPolicy : IServerPolicy
    {
        int Id { get; }

        string Name { get; }

        string IdentityTag { get; }

        IServer Server { get; }

        int LogRecordTimeToLive { get; set; }
        
        bool IsLogDiskUsageLimitEnabled { get; set; }

        int LogDiskUsageLimit { get; set; }
    }
}
