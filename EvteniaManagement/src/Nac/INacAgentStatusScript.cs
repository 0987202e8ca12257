using System;
using System.Runtime.InteropServices;

namespace Evtenia.Management.Nac
{
    /// <summary>
    /// NAC Status Values - keep in synch with SAVNAC values.
    /// </summary>
    [Guid("165997A7-215D-4311-AB6F-B2C92A908C18")]
    [ComVisible(true)]
    public enum NacStatus
    {
        /// <summary>
        /// NAC Agent Not Connected
        /// </summary>
        AgentNotConnected,

        /// <summary>
        /// Compliance status is unknown.
        /// </summary>
        Unknown,

        /// <summary>
        /// Compliance assessment failed.
        /// </summary>
        AssessmentFailure,

        /// <summary>
        /// Computer is compliant.
        /// </summary>
        Compliant,

        /// <summary>
        /// Computer is partially compliant.
        /// </summary>
        PartiallyCompliant,

        /// <summary>
        /// Computer is non-compliant.
        /// </summary>
        NonCompliant
    }

    /// <summary>
    /// NAC Status Script Callback class
    /// </summary>
    [Guid("788CF3A3-12CE-4d24-8C55-523CFD218C3A")]
    [ComVisible(true)]
    public interface INacAgentStatusScript
    {
        /// <summary>
        /// Set NAC State
        /// </summary>
        /// <param name="rmsAddressArg">The RMS Address</param>
        /// <param name="statusArg">The NAC Status</param>
        /// <param name="versionArg">The NAC Version</param>
        void SetState(string rmsAddressArg, NacStatus statusArg, string versionArg);

        /// <summary>
        /// NAC Not Installed
        /// </summary>
        /// <param name="rmsAddressArg">The RMS Address</param>
        void NotInstalled(string rmsAddressArg);
    }
}
