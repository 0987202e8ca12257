using Evtenia.Management.Common;
using System.Runtime.InteropServices;

namespace Evtenia.Management.Sddma
{
    /// <summary>
    /// Encompasses all the configuration details required for updating, such as update location, logging information and schedule.
    /// </summary>
    [Guid("622018BD-E9D4-46e8-8AF3-21876106591B")]
    [ComVisible ( true )]
    public interface IUpdatingPolicy : IPolicy
    {
        /// <summary>
        /// The policy's unique ID.
        /// </summary>
        new int Id { get; }

        /// <summary>
        /// The policy's unique name.
        /// </summary>
        new string Name { get; }

        /// <summary>
        /// The policy's identity tag.
        /// </summary>
        new string IdentityTag { get; }

        /// <summary>
        /// The subscription policy.
        /// </summary>
        ISubscriptionPolicy SubscriptionPolicy { get; set; }

        /// <summary>
        /// The list of locations from which the server should update updates.
        /// </summary>
        IUpdateLocations UpdateLocations { get; set; }

        /// <summary>
        /// Whether logging is enabled.
        /// </summary>
        bool LoggingEnabled { get; set; }

        /// <summary>
        /// The maximum size of the log in megabytes.
        /// </summary>
        int LogMaxSize { get; set; }

        /// <summary>
        /// The logging level to be processed.
        /// </summary>
        LogLevel PolicyLogLevel { get; set; }

        /// <summary>
        /// The number of days the log should be kept.
        /// </summary>
        int NumberOfDaysToKeepLog { get; set; }

        /// <summary>
        /// Whether the server should automatically update. Otherwise it will update only when requested by user.
        /// </summary>
        bool UpdateAutomatically { get; set; }

        /// <summary>
        /// The frequency with which the server will update automatically.
        /// </summary>
        int UpdateFrequency { get; set; }

        /// <summary>
        /// Whether the product should check with the publisher site for updates to the program (i.e. PSCT.exe) when the product is running in a dial-up environment. If set to <see langword="true" />, the program (PSCT.exe) check is done during a scheduled update or a user initiated update. If set to <see langword="false" />, no check (online or offline) for updates to the program occurs.
        /// </summary>
        bool CheckForProductUpdatesOnDialUp { get; set; }

        /// <summary>
        /// Whether to use the primary install source as a fall-back in protocol specific updating.
        /// </summary>
        bool UsePrimaryInstallSource { get; set; }

        /// <summary>
        /// The path of an alternative install source when the primary install source is a protocol-specific path.
        /// </summary>
        /// <value>The path of an alternative install source.</value>
        string AlternativeInstallPath { get; set; }

        bool UseIntelligentUpdating { get; set; }
    }
}
