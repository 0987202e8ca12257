/*
 * COM-visible identifiable server record. Id, name, endpoint id and address, identity tag and
 * software version are read-only, while status, last name, and migration data, report, status and
 * result can be set. Migration report details are read and written one key at a time, and the
 * report can be rendered for a given culture name.
 */
using System;
using System.Runtime.InteropServices;

namespace Evtenia.Management.Sddma
{
    [ComVisible(true), Guid("0a068ae5-114c-460d-8857-6b460f61f195")]
    public interface IServer : IDomainObject, IIdentifiable
    {
        int Id { get; }

        string Name { get; }

        int EndpointId { get; }

        string EndpointAddress { get; }

        IServerStatus Status { get; set; }

        string LastName { get; set; }

        string IdentityTag { get; }

        ConfigurationMatchType MatchesConfiguration { get; }
        
        string SoftwareVersion { get; }

        /// <summary>
        /// Paired with LastUpdateCheckTime below; DateTime cannot be null, so availability needs
        /// its own flag, and the received time follows the same pattern.
        /// </summary>
        bool IsLastUpdateCheckTimeAvailable { get; }

        DateTime LastUpdateCheckTime { get; }

        bool IsLastUpdateReceivedTimeAvailable { get; }

        DateTime LastUpdateReceivedTime { get; }

        bool IsLocal { get; }
        
        string MigrationData { get; set; }
        
        string MigrationReport { get; set; }
        
        string RenderMigrationReport(string cultureNameArg);  
        
        string GetMigrationReportDetail(MigrationReportDetail migrationReportDetailArg);
        
        void SetMigrationReportDetail(MigrationReportDetail migrationReportDetailArg, string detailValueArg);
        
        MigrationStatus MigrationStatus { get; set; }

        MigrationResult MigrationResult { get; set; }

        ICredentials DefaultShareCredentials { get; }
    }
}
