using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Xsl;
using Evtenia.Management.DomainInfrastructure;
using Evtenia.Management.Protocol;
using Evtenia.Management.Protocol.Parser;
using Evtenia.Management.Utils;
using Action = Evtenia.Management.Protocol.Parser.Action;

namespace Evtenia.Management.Sddma
{
    /// <summary>
    /// Base implementation class for an SDDMA object
    /// </summary>
    public class Server : DomainObject, IServer
    {
        private string name;
        private int endpointId;
        private string endpointAddress;
        private string identityTag;
        private IServerStatus status;
        private string migrationData;
        private string migrationReport;
        private MigrationStatus migrationStatus;
        private MigrationResult migrationResult;

        /// <summary>
        /// Create a new Server object for the given endpoint address.
        /// </summary>
        public Server(string endpointAddress)
        {
            name = "";
            this.endpointAddress = endpointAddress;
            status = new ServerStatus();
            identityTag = Guid.NewGuid().ToString();
            migrationData = "";
            migrationReport = "";
            migrationStatus = MigrationStatus.NotStarted;
            migrationResult = MigrationResult.NotAvailable;
        }

        private byte[] GetMigrationReportWithEncodingPreamble()
        {
            string report = MigrationReport;
            Encoding encoding = Encoding.Unicode;
            string preambleText = encoding.GetString(encoding.GetPreamble());
            if (!report.StartsWith(preambleText)) report = preambleText + report;
            return encoding.GetBytes(report);
        }

        /// <summary>
        /// The name should not be empty
        /// </summary>
        public string Name
        {
            get
            {
                Contract.Ensures(!string.IsNullOrEmpty(name));
                return name;
            }
            set
            {
                Contract.Requires(!string.IsNullOrEmpty(value));
                name = value;
            }
        }

        /// <summary>
        /// The generic endpoint manager ID
        /// </summary>
        public int EndpointId
        {
            get
            {
                return endpointId;
            }
            set
            {
                endpointId = value;
            }
        }

        /// <summary>
        /// The IP address of the generic endpoint manager
        /// </summary>
        public string EndpointAddress
        {
            get
            {
                Contract.Ensures(!string.IsNullOrEmpty(endpointAddress));
                return endpointAddress;
            }
            set
            {
                Contract.Requires(!string.IsNullOrEmpty(value));
                endpointAddress = value;
            }
        }

        /// <summary>
        /// Gets a value that indicates if the policies in the generic endpoint
        /// manager status (if any) match the reference policies configured in
        /// this object.
        /// </summary>
        /// <returns>The configuration match result</returns>
        public ConfigurationMatchType MatchesConfiguration
        {
            get
            {
                ConfigurationMatchType matchesConfiguration = ConfigurationMatchType.Unknown;

                // The five server policies whose comparison results an update manager reports.
                PolicyType[] monitoredPolicyTypes = 
                {
                    PolicyType.UpdateManagerUpstream,
                    PolicyType.UpdateManagerDownstream,
                    PolicyType.UpdateManagerGeneral,
                    PolicyType.UpdateManagerSubscription,
                    PolicyType.UpdateManagerSchedule
                };
                int matchClaimCount = 0;
                int matchCount = 0;
                int firstMatchCount = 0;
                int mismatchCount = 0;
                int notAvailableCount = 0;

                for (int index = 0; index < monitoredPolicyTypes.Length; index++)
                {
                    PolicyType policyType = monitoredPolicyTypes[index];
                    if (!status.IsPolicyComparisonResultAvailable(policyType))
                    {
                        notAvailableCount++;
                    }
                    else
                    {
                        switch (status.GetPolicyComparisonResult(policyType))
                        {
                            case PolicyComparisonResult.Diff:
                                matchClaimCount++;
                                break;
                            case PolicyComparisonResult.Failure:
                                firstMatchCount++;
                                break;
                            case PolicyComparisonResult.NoRef:
                                mismatchCount++;
                                break;
                            case PolicyComparisonResult.Same:
                                matchCount++;
                                break;
                            default:
                                notAvailableCount++;
                                break;
                        }
                    }                    
                }
                if (notAvailableCount > 0)
                {
                    matchesConfiguration = ConfigurationMatchType.Unknown;
                }
                else if (matchClaimCount > 0)
                {
                    matchesConfiguration = ConfigurationMatchType.ConfigurationDiffers;
                }
                else if (matchCount == monitoredPolicyTypes.Length)
                {
                    matchesConfiguration = ConfigurationMatchType.ConfigurationSame;
                }
                else if (firstMatchCount == 0)
                {
                    matchesConfiguration = ConfigurationMatchType.NoReferenceData;
                }
                else
                {
                    matchesConfiguration = ConfigurationMatchType.Unknown;
                }
                return matchesConfiguration;
            }
        }

        /// <summary>
        /// Get the version of generic endpoint manager recorded in the status.
        /// </summary>
        public string SoftwareVersion
        {
            get { return status.SoftwareVersion; }
        }

        /// <summary>
        /// Gets a value indicating whether the last update check time
        /// information (as reflected in LastUpdateCheckTime) is available.
        /// Being unavailable simply means that the information has not been
        /// recorded, which would be the case when no update check has ever been
        /// carried out.
        /// </summary>
        public bool IsLastUpdateCheckTimeAvailable
        {
            get
            {
                return LastUpdateCheckTime > DateTime.MinValue;
            }
        }

        /// <summary>
        /// Get the last update check time of the generic endpoint manager
        /// recorded in the status.
        /// Note that ProgramsUpdateFinishedTime and SupplementsUpdateFinishedTime
        /// are returned in Universal time format, but could be rendered in
        /// local time.
        /// </summary>
        public DateTime LastUpdateCheckTime
        {
            get
            {
                return (status.SupplementsUpdateFinishedTime > status.ProgramsUpdateFinishedTime) ?
                    status.SupplementsUpdateFinishedTime :
                    status.ProgramsUpdateFinishedTime;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the last update received time
        /// information (as reflected in LastUpdateReceivedTime) is available.
        /// Being unavailable simply means that the information has not been
        /// recorded, which would be the case when no update has ever been
        /// received.
        /// </summary>
        public bool IsLastUpdateReceivedTimeAvailable
        {
            get
            {
                return LastUpdateReceivedTime > DateTime.MinValue;
            }
        }

        /// <summary>
        /// Get the LastUpdateReceivedTime of the generic endpoint manager
        /// recorded in the status.
        /// Note that this will be the timestamp as recorded in UTC.
        /// </summary>
        public DateTime LastUpdateReceivedTime
        {
            get
            {
                return (status.SupplementsDataDeliveredTime >
                        status.ProgramsDataDeliveredTime) ?
                    status.SupplementsDataDeliveredTime :
                    status.ProgramsDataDeliveredTime;

            }
        }

        /// <summary>
        /// Details of the status of the generic endpoint manager
        /// </summary>
        public IServerStatus Status
        {
            get
            {
                Contract.Ensures(status != null);
                return status;
            }
            set
            {
                Contract.Requires(value != null);
                status = value;
            }
        }

        public string LastName { get; set; }

        /// <summary>
        /// Get or set the identity tag of the object
        /// </summary>
        public string IdentityTag
        {
            get
            {
                Contract.Ensures(!string.IsNullOrEmpty(identityTag));
                return identityTag;
            }
            set
            {
                Contract.Requires(!string.IsNullOrEmpty(value));
                identityTag = value;
            }
        }

        /// <summary>
        /// Return whether or not this server is the local machine
        /// </summary>
        public bool IsLocal
        {
            get
            {
                char[] split = new char[] { '.' };
                string localHost = Environment.MachineName.ToLower(CultureInfo.InvariantCulture).Split(split)[0];
                string host = this.Name.ToLower(CultureInfo.InvariantCulture).Split(split)[0];

                return host == localHost;
            }
        }
        
        /// <summary>
        /// Migration data of the migration report
        /// </summary>
        public string MigrationData
        {
            get
            {
                Contract.Ensures(migrationData != null);
                return migrationData;
            }
            set
            {
                Contract.Ensures(value != null);
                migrationData = value;
            }
        }

        /// <summary>
        /// An XML doc representing the migration report from an RMS
        /// standalone to a generic endpoint manager
        /// </summary>
        public string MigrationReport
        {
            get
            {
                Contract.Ensures(migrationReport != null);
                return migrationReport;
            }
            set
            {
                Contract.Ensures(value != null);
                migrationReport = value;
            }
        }

        /// <summary>
        /// Renders the migration report using the particular culture.
        /// </summary>
        /// <param name="cultureNameArg">culture name to use for rendering</param>
        /// <returns>rendered migration report as a string object</returns>
        public string RenderMigrationReport(string cultureNameArg)
        {
            Contract.Requires(!string.IsNullOrEmpty(cultureNameArg));
            XslCompiledTransform transform = Management.Protocol.XmlResources.Transforms.GetMigrationReportTransform(cultureNameArg);
            Contract.Assert(transform != null);
            StringWriter output = new StringWriter(CultureInfo.InvariantCulture);
            using(MemoryStream ms = new MemoryStream(GetMigrationReportWithEncodingPreamble()))
            {
                transform.Transform(XmlReader.Create(ms), new XsltArgumentList(), output);
            }
            return output.ToString();
        }
        
        /// <summary>
        /// Status of the migration
        /// </summary>
        public MigrationStatus MigrationStatus
        {
            set
            {
                migrationStatus = value;
            }
            get
            {
                return migrationStatus;
            }
        }

        /// <summary>
        /// Result of the migration
        /// </summary>
        public MigrationResult MigrationResult
        {
            set
            {
                migrationResult = value;
            }
            get
            {
                return migrationResult;
            }
        }

        /// <summary>
        /// Renders the details from the migration report based on the view requested.
        /// </summary>
        /// <param name="migrationReportDetailArg">Detail requested</param>
        /// <returns>rendered migration report detail</returns>
        public string GetMigrationReportDetail(MigrationReportDetail migrationReportDetailArg)
        {
            using(MemoryStream ms = new MemoryStream(GetMigrationReportWithEncodingPreamble()))
            {
                StringWriter output = new StringWriter(CultureInfo.InvariantCulture);
                string outputStr = "";
                XslCompiledTransform transform = null;
                if(migrationReportDetailArg == MigrationReportDetail.MigratedLegacyUpdatingPolicies)
                {
                    transform = Management.Protocol.XmlResources.Transforms.MigratedLegacyUpdatingPoliciesReport;
                }
                else if(migrationReportDetailArg == MigrationReportDetail.LegacyUpdatingPoliciesWhichFailedMigration)
                {
                    transform = Management.Protocol.XmlResources.Transforms.LegacyUpdatingPoliciesThatFailedMigrationReport;
                }
                else if(migrationReportDetailArg == MigrationReportDetail.MigratedCids)
                {
                    transform = Management.Protocol.XmlResources.Transforms.MigratedCidsReport;
                }
                else if(migrationReportDetailArg == MigrationReportDetail.MigratedSchedule)
                {
                    transform = Management.Protocol.XmlResources.Transforms.MigratedScheduleReport;
                }
                else if(migrationReportDetailArg == MigrationReportDetail.MigratedUpstreamSource)
                {
                    transform = Management.Protocol.XmlResources.Transforms.MigratedUpstreamSource;
                }
                else if(migrationReportDetailArg == MigrationReportDetail.MigrationCompletedTime)
                {
                    transform = Management.Protocol.XmlResources.Transforms.MigrationCompletedTimeReport;
                }
                else if(migrationReportDetailArg == MigrationReportDetail.MigratedGroups)
                {
                    transform = Management.Protocol.XmlResources.Transforms.MigratedGroupsReport;
                }
                else if(migrationReportDetailArg == MigrationReportDetail.GroupsNotMigrated)
                {
                    transform = Management.Protocol.XmlResources.Transforms.GroupsNotMigratedReport;
                }
                else if(migrationReportDetailArg == MigrationReportDetail.PublishedPackagesWithoutCids)
                {
                    transform = Management.Protocol.XmlResources.Transforms.PublishedPackagesWithoutCids;
                }

                Contract.Assert(transform != null);
                transform.Transform(XmlReader.Create(ms), new XsltArgumentList(), output);
                outputStr = output.ToString();

                return outputStr.Trim(Environment.NewLine.ToCharArray());
            }
        }

        /// <summary>
        /// Sets the specified migration report detail based on the view requested.
        /// </summary>
        /// <param name="migrationReportDetailArg">Detail requested</param>
        /// <param name="detailValueArg">Detail value</param>
        public void SetMigrationReportDetail(MigrationReportDetail migrationReportDetailArg, string detailValueArg)
        {
            Contract.Requires(
                migrationReportDetailArg == MigrationReportDetail.MigratedGroups ||
                migrationReportDetailArg == MigrationReportDetail.GroupsNotMigrated,
                string.Format(
                CultureInfo.InvariantCulture,
                "Setting the detail {0} of the of the migration report is not currently supported.",
                migrationReportDetailArg.ToString("G")));
            Contract.Requires(detailValueArg != null);

            if(migrationReport.Length == 0) throw new InvalidOperationException("Cannot set details in an empty migration report.");

            SddmaScribe<MigrationReport> migrationReportScribe = new SddmaScribe<MigrationReport>(Encoding.Unicode);
            MigrationReport migrationReportArg = migrationReportScribe.FromXml(migrationReport);
            
            if(migrationReportArg.actions == null) migrationReportArg.actions = new Actions();
            if(migrationReportArg.actions.Items == null) migrationReportArg.actions.Items = new Action[0];
            List<Action> actions = new List<Action>(migrationReportArg.actions.Items);

            if(migrationReportArg.warnings == null) migrationReportArg.warnings = new Warnings();
            if(migrationReportArg.warnings.Items == null) migrationReportArg.warnings.Items = new Warning[0];
            List<Warning> warnings = new List<Warning>(migrationReportArg.warnings.Items);

            char[] lineSep = Environment.NewLine.ToCharArray();
            char[] itemSep = "\t".ToCharArray();
            foreach(string rawData in detailValueArg.Trim(lineSep).Split(lineSep))
            {
                string[] data = rawData.Trim(itemSep).Split(itemSep);
                if(data.Length != 2) continue;
                string groupName = data[0];
                string legacyUpdatingPolicyFileName = data[1];
                if(groupName.Length == 0 || legacyUpdatingPolicyFileName.Length == 0) continue;

                if(migrationReportDetailArg == MigrationReportDetail.MigratedGroups)
                {
                    actions.RemoveAll(match => match is AppliedUpdatingPolicyToGroup && (match as AppliedUpdatingPolicyToGroup).group == groupName);
                    AppliedUpdatingPolicyToGroup action = new AppliedUpdatingPolicyToGroup();
                    action.group = groupName;
                    action.updatingPolicy = legacyUpdatingPolicyFileName;
                    action.at = DateTime.UtcNow;
                    actions.Add(action);
                    migrationReportArg.duration.end = DateTime.UtcNow;
                }
                else if(migrationReportDetailArg == MigrationReportDetail.GroupsNotMigrated)
                {
                    warnings.RemoveAll(match => match is DidNotApplyUpdatingPolicyToGroup && (match as DidNotApplyUpdatingPolicyToGroup).group == groupName);
                    DidNotApplyUpdatingPolicyToGroup warning = new DidNotApplyUpdatingPolicyToGroup();
                    warning.group = groupName;
                    warning.legacyUpdatingPolicy = legacyUpdatingPolicyFileName;
                    warning.at = DateTime.UtcNow;
                    warnings.Add(warning);
                    migrationReportArg.duration.end = DateTime.UtcNow;
                }
                else
                {
                    Contract.Assert(false, "Unexpected code execution.");
                }
            }

            migrationReportArg.actions.Items = actions.ToArray();
            migrationReportArg.warnings.Items = warnings.ToArray();
            migrationReport = migrationReportScribe.ToXml(migrationReportArg);
            migrationReportScribe = null;
        }

        /// <summary>
        /// Get the DefaultShare credentials used by the Generic Endpoint
        /// Manager. Note that only the "Username" and "Password" properties are
        /// relevant.
        /// </summary>
        public ICredentials DefaultShareCredentials
        {
            get
            {
                return status.LastReceivedDefaultShareCredentials;
            }
        }

        /// <summary>
        /// Gets the hash of the object
        /// </summary>
        /// <returns>A Hash value of the data in the object</returns>
        public override Hash GetObjectHash()
        {
            Hasher hasher = Hasher.Create();
            hasher.With(name)
                  .With(endpointId)
                  .With(endpointAddress)
                  .With(identityTag)
                  .With(status)
                  .With(LastName)
                  .With(migrationData)
                  .With(migrationReport)
                  .With((int)migrationStatus)
                  .With((int)migrationResult);
            return hasher.Digest();
        }

        /// <summary>
        /// Indicates whether the two host names are same.
        /// </summary>
        /// <param name="hostName1">First host name</param>
        /// <param name="hostName2">Second host name</param>
        /// <returns>If same, then returns true, otherwise returns false.</returns>
        public static bool AreSameHostName(string hostName1, string hostName2)
        {
            Contract.Requires(!String.IsNullOrEmpty(hostName1), "firstHost cannot be null or empty.");
            Contract.Requires(!String.IsNullOrEmpty(hostName2), "secondHost cannot be null or empty.");

            return (0 == String.Compare(hostName1, hostName2, true, CultureInfo.InvariantCulture));
        }
    }
}
