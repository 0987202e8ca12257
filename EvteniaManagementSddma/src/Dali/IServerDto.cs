/*
 * Holds one server record: endpoint link, identity tag, configuration match value, software
 * version, update and status timestamps, status XML and migration fields.
 */
using System;
using Evtenia.Management.Dali;

namespace Evtenia.Management.Sddma.Dali
{
    public interface IServerDto : IDtoEx
    {
        int EndpointId { get; set; }

        /// <summary>
        /// Name has only a getter, so code using this interface cannot set it, unlike the other
        /// properties.
        /// </summary>
        string Name { get; }

        string IdentityTag { get; set; }

        int MatchesConfiguration { get; set; }

        string SoftwareVersion { get; set; }

        DateTime LastBinaryUpdateDateTime { get; set; }

        DateTime LastDataUpdateDateTime { get; set; }

        DateTime LastStatusRefreshDateTime { get; set; }

        string LastName { get; set; }

        string StatusXml { get; set; }

        string MigrationData { get; set; }
        string MigrationReport { get; set; }
        int MigrationStatus { get; set; }
        int MigrationResult { get; set; }
        
    }
}
