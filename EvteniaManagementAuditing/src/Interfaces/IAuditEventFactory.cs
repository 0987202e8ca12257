namespace Evtenia.Management.Auditing.Interfaces
{
    /// <summary>
    /// Creates audit events. The object graph hands one out under the name "IAuditEventFactory".
    /// </summary>
    public interface IAuditEventFactory
    {
        /// <summary>
        /// Creates the audit event of one operation.
        /// </summary>
        /// <param name="sessionId">Session of the user who does the operation.</param>
        /// <param name="action">What is done.</param>
        /// <param name="targetType">The kind of object it is done to.</param>
        /// <param name="targetName">The name of that object.</param>
        /// <param name="parameterType">What <paramref name="parameterValue"/> holds.</param>
        /// <param name="parameterValue">The parameter of the operation, such as a new name.</param>
        /// <param name="targetSubType">A sub-type of the target, such as a policy type; 0 if none.</param>
        /// <param name="configData">Configuration data of the target, such as policy content.</param>
        IAuditEvent Create(string sessionId, AuditAction action, AuditTargetType targetType, string targetName,
                           AuditParameterType parameterType, string parameterValue, int targetSubType,
                           string configData);

        /// <summary>
        /// Creates one audit event that covers every entry of <paramref name="eventBatch"/>, all
        /// with the batch's session id.
        /// </summary>
        IAuditEvent Create(AuditEventBatch eventBatch);
    }
}
