namespace Evtenia.Management.Patch
{
    /// <summary>
    /// The state of the Windows Update Agent on an endpoint, as stored in the database's WUAStatus
    /// column (0 when no status was sent).
    /// </summary>
    public enum WuaStatusType
    {
        /// <summary>Not installed, and the endpoint cannot install it.</summary>
        NotInstalledIncompatible = 0,

        /// <summary>Not installed.</summary>
        NotInstalledCompatible = 1,

        /// <summary>Installed but out of date.</summary>
        InstalledIncompatible = 2,

        /// <summary>Installed and OK.</summary>
        InstalledAndCompatible = 3,
    }
}
