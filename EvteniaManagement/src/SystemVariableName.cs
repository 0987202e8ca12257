using System;

namespace Evtenia.Management
{
    /// <summary>
    /// The names of the system variables.
    /// </summary>
    public enum SystemVariableName : int
    {
        // Miscellaneous Group
        FeedbackUrl                                            = 26,

        // System Variables Group

        /// Flag indicating that a Small Business installation is in progress ( Registry )
        IsSmallBusinessInstallation                            = 0,

        /// Flag indicating that an upgrade from SCC 2.0 with Firewall is in progress
        /// and there is a need to restore the old firewall after the database upgrade ( Registry )
        UpgradeFromSccWithFirewallIndicator                    = 1,

        /// Variable indicating the progress of a local server migration ( Registry )
        LocalServerMigrationStatus                             = 2,

        /// Authoritative server for the local server migration ( Registry )
        AuthoritativeServer                                    = 3,

        /// Database connection string ( Registry )
        DatabaseConnectionString                               = 4,

        /// ADO Command Execution Timeout ( in seconds ) ( Registry )
        ADOCommandExecutionTimeout                             = 5,

        /// Number of retries when transient error ( Registry )
        NumberOfRetriesOnTransientError                        = 6,

        /// Number of Milliseconds before retrying when transient error ( Registry )
        NumberOfMillisecondsToWaitBeforeRetryingOnTransientError = 7,

        // Web Service Group

        /// Web-service default port                               
        WebServiceDefaultPort = 8,

        /// Web-service backup/fallback port
        WebServiceFallbackPort = 9,

        /// Web-service port ( Database )
        WebServicePort = 10,


        // Static System Variables Group

        /// Array of active IMC Servers with their URLs, certificates and user credentials ( Database )
        ImcServerDetails = 11,

        /// Identity of the 'Evtenia Full Administrators' role ( Database )
        EvteniaFullAdministratorsRole = 12,

        // Policies Database System Variable
        

        /// If true then the downstream poll has been received from a remote computer and
        /// communication with a web service client could be documented and certified 
        WebServiceEverRegistered = 13,
        /// <summary>
        /// Values 13 to 23 are stored identifiers; inserting a member in the middle would shift
        /// every later one and break lookups of variables already saved.
        /// </summary>
        EnableMigration = 14,

        /// Starting tag prefix for the new subscriptions
        SubscriptionShortTagPrefix = 15,

        /// Counter from which subscription tags will be generated in the form
        /// 'prefix counter' i.e. S3.00 will be prefix 'S' and counter '300'
        SubscriptionShortTagCounter = 16,

        /// Indicating whether the estate should accept exchange rate data from the authoritative server
        AcceptCurrencyDataOnlyFromAuthoritativeServer = 17,

        /// In Enforced Mode, Indicating which values should be displayed for encryption and compliance status - encryption/management states
        UseExternalEnumerationDecodingValues = 18,
        /// <summary>
        /// Polling interval for checking predefined subscriptions; its unit is not given by the
        /// name, unlike the key backup values below.
        /// </summary>
        PredefinedSubscriptionsCheckPollingInterval = 19,

        /// <summary>
        /// Delay before the first run of the key backup job, in seconds as the name states, e.g. 60
        /// means one minute after startup.
        /// </summary>
        EncryptionKeyBackupScheduledJobStartupDelayInSeconds = 20,
        /// <summary>
        /// Interval between key backup job runs, in seconds; 3600 would run it hourly.
        /// </summary>
        EncryptionKeyBackupScheduledJobPeriodInSeconds = 21,
        /// <summary>
        /// Key backup session lifetime is in minutes, not seconds like the two values above, so 30
        /// means half an hour.
        /// </summary>
        EncryptionKeyBackupSessionExpiryPeriodInMinutes = 22,
        /// <summary>
        /// Retry limit after a failed key backup; compare with
        /// KeyBackupErrorCode.TooManyConsecutiveSessionsHaveFailed.
        /// </summary>
        EncryptionKeyBackupMaxRetriesAfterFailure = 23,
        LegacySBESettingsFA = 24,
        MigrationInProgress = 25
    }
}
