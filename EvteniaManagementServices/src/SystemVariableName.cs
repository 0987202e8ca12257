namespace Evtenia.Management.Services
{
    /// <summary>
    /// Lists all system variable entries.
    /// </summary>
    public enum SystemVariableName
    {
        /// <summary>
        /// Members carry implicit values 0 to 3, so inserting or reordering changes any stored
        /// numeric value.
        /// </summary>
        IsSmallBusinessInstallation,
        IsUpgradedFromSccWithFirewall,
        LocalServerMigrationStatus,
        AuthoritativeServer,
    }
}
