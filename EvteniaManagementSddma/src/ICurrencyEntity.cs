/*
 * Read-only identifiable domain record tying a server to a product line, versions, a checksum and
 * a rollout time.
 */
using System;

namespace Evtenia.Management.Sddma
{
    public interface ICurrencyEntity : IDomainObject, IIdentifiable
    {
        IServer Server { get; }

        string Line { get; }

        string Version { get; }

        string EngineVersion { get; }

        string VirusDataVersion { get; }

        string IdeChecksum { get; }

        DateTime Rollout { get; }
    }
}
