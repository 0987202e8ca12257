namespace Evtenia.Management.Auditing.Interfaces
{
    /// <summary>
    /// Values for the target sub-type of an audit event that are not a sub-type of their own but
    /// describe how the event's data is to be read. They are plain ints because the sub-type
    /// argument of <see cref="AuditEventBatch.Add(AuditAction, AuditTargetType, string, AuditParameterType, string, int, string)"/>
    /// is an int.
    /// </summary>
    public static class AuditParameterFlags
    {
        /// <summary>
        /// The configuration data is a secondary parameter of the event (device control policies
        /// pass their policy content this way).
        /// </summary>
        public const int SecondaryParameter = 1;
    }
}
