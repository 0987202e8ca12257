using System;
using System.Runtime.InteropServices;

namespace Evtenia.Management.Sddma
{
    /// <summary>
    /// Keys for the bootstrap values describing the server and its overall subscription.
    /// </summary>
    [ComVisible(true)]
    [Guid("D8FBF8DC-4A5B-4def-AFFE-883144E8EC76")]
    public enum BootstrapDataKey
    {
        /// <summary>
        /// unique identifier of the server
        /// </summary>
        ServerIdentityTag,
        /// <summary>
        /// identifier of the overall subscription
        /// </summary>
        SubscriptionIdentifier,
        /// <summary>
        /// target site for the overall subscription
        /// </summary>
        TargetSiteAddress,
        /// <summary>
        /// site from which to distribute for the overall subscription
        /// </summary>
        DistributionSiteAddress,
        /// <summary>
        /// last update result on the overall subscription
        /// </summary>
        LastDeliveryResult,
        /// <summary>
        /// identifies the primary product
        /// </summary>
        ProductLine,
        /// <summary>
        /// identifies the version of the primary product
        /// </summary>
        ProductVersion
    }
}
