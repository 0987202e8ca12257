using System;
using System.Runtime.InteropServices;

namespace Evtenia.Management.Sddma
{
    /// <summary>
    /// Represents one bootstrapper to be used for deploying software to the targets described by this SourceLocation.
    /// </summary>
    [Guid("8F441DC1-D2A8-4bfa-AC14-419973A9E929")]
    [ComVisible(true)]
    public interface IBootstrapCommand : IValueObject
    {
        /// <summary>
        /// The targets that are addressed by this BootstrapCommand.
        /// </summary>
        ILocation SourceLocation { get; }
        /// <summary>
        /// Share from which the installer files are taken, as UNC or file address.
        /// </summary>
        string DistributionSiteAddress { get; }
        /// <summary>
        /// Address of the bootstrapper executable itself.
        /// </summary>
        string BootstrapperAddress { get; }
        string FileName { get; }
        /// <summary>
        /// Never null. An empty string means no arguments.
        /// </summary>
        string CommandLineArguments { get; }
        /// <summary>
        /// May be null or empty. Hidden groups are filtered out of VisibleCommands.
        /// </summary>
        string SubscriptionGroup { get; }
        IProductInstance ProductInstance { get; }
    }
}
