namespace Evtenia.Management.Auditing.Interfaces
{
    /// <summary>
    /// The kind of object an audit event is about. The value is stored in the TargetType column
    /// of dbo.AuditEvents, so existing values must not change.
    /// </summary>
    public enum AuditTargetType
    {
        /// <summary>Used by the role DAO when a role is created, deleted or cloned.</summary>
        SAU = 1,
        /// <summary>Used when the users, rights or name of a role change.</summary>
        RbacRole = 2,
        Policy = 3,
        DataProtectionPolicy = 4,
        DataControlPolicy = 5,
        DeviceControlPolicy = 6,
        SddmaPolicy = 7,
        Server = 8
    }
}
