namespace Evtenia.Management.Auditing.Interfaces
{
    /// <summary>
    /// What the parameter value of an audit event holds. The value is stored in the ParameterType
    /// column of dbo.AuditEvents, so existing values must not change.
    /// </summary>
    public enum AuditParameterType
    {
        Undefined = 0,
        None = 1,
        NotApplicable = 2,
        Unknown = 3,
        String = 4,
        Name = 5,
        NewName = 6,
        OtherPolicyName = 7,
        AssignedUsers = 8,
        AssignedRights = 9,
        ComputerTarget = 10
    }
}
