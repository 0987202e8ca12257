namespace Evtenia.Management.Auditing.Interfaces
{
    /// <summary>
    /// What was done to the audited target. The value is stored in the Action column of
    /// dbo.AuditEvents, so existing values must not change.
    /// </summary>
    public enum AuditAction
    {
        Create = 1,
        Insert = 2,
        Update = 3,
        Modify = 4,
        Edit = 5,
        Delete = 6,
        Rename = 7,
        Clone = 8,
        Duplicate = 9,
        Assign = 10,
        UpdateType = 11,
        DeleteType = 12,
        RenameType = 13,
        AddedAction = 14,
        Updated = 15,
        Deleted = 16,
        ApplyAllPolicies = 17,
        UpdateNow = 18
    }
}
