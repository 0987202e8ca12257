using Evtenia.Management.Auditing.Interfaces;

namespace Evtenia.Management.Services.DomainInfrastructure
{
    /// <summary>
    /// Satisfies IAuditEventFactory without producing events. Both Create overloads ignore every
    /// argument and return null for any input, so callers using this factory must accept a null
    /// audit event.
    /// </summary>
    internal class DummyAuditEventFactory : IAuditEventFactory
    {
        /// <summary>
        ///     Returns null 
        /// </summary>
        public IAuditEvent Create(string sessionId, AuditAction action, AuditTargetType targetType, string targetName,
                                  AuditParameterType parameterType, string parameterValue, int targetSubType,
                                  string configData)
        {
            return null;
        }

        /// <summary>
        ///     Returns null
        /// </summary>
        public IAuditEvent Create(AuditEventBatch eventBatch)
        {
            return null;
        }
    }
}
