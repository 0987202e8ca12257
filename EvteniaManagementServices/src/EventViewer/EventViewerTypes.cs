/*
 * Defines COM-visible subtype and scan-type codes for firewall, tamper protection and threat scan
 * events, each enum under its own GUID. Most start their unknown member at zero, so a default or
 * uninitialised value reads as unknown.
 */
using System;

namespace Evtenia.Management.Services.EventViewer
{
    #region FirewallSubType

    [System.Runtime.InteropServices.GuidAttribute("1D9A206B-9036-428c-9B18-96E6FC9448F6")]
    [System.Runtime.InteropServices.ComVisible(true)]
    public enum FirewallSubType
    {
        /// <summary>
        /// Zero, the default value of the enum, maps to this unknown subtype.
        /// </summary>
        UnknownScfSubType,
        NewApp,
        ModifiedApp,
        HiddenProcess,
        EventMemory,
        EventRawsocket,
        AppRule,
        GlobalRule
    };

    #endregion

    #region TamperProtectionSubType

    [System.Runtime.InteropServices.GuidAttribute("084AF75C-398B-4a7f-890D-8F6EDF70E264")]
    [System.Runtime.InteropServices.ComVisible(true)]
    public enum TamperProtectionSubType
    {
        Unknown,
        Authentication,
        TamperAttempt
    };

    #endregion

    #region TamperAttemptType

    [System.Runtime.InteropServices.GuidAttribute("E784A4C2-3697-4005-B5D5-99E7BB7F7752")]
    [System.Runtime.InteropServices.ComVisible(true)]
    public enum TamperAttemptType
    {
        /// <summary>
        /// Only uninstallation is named, so every other attempt kind reads as Unknown here.
        /// </summary>
        Unknown,
        Uninstallation
    };

    #endregion

    #region ThreatScanType

    [System.Runtime.InteropServices.GuidAttribute("0FB8993C-9B9A-4c60-A9E7-EDA0A475AAF4")]
    [System.Runtime.InteropServices.ComVisible(true)]
    public enum ThreatScanType
    {
        /// <summary>
        /// Values are explicit and start at 200, so 0 is not a member; 202 and 204 are skipped and
        /// cast to unnamed values.
        /// </summary>
        Unknown = 200,
        OnAccess = 201,
        OnDemand = 203,
        Scheduled = 205,
        Memory = 206,
        WebBrowser = 207
    };

    #endregion
}
