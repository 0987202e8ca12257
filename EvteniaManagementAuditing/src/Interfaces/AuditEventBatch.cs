using System;
using System.Collections.Generic;

namespace Evtenia.Management.Auditing.Interfaces
{
    /// <summary>
    /// The audit entries that one unit of change collects before it is committed. The batch is
    /// handed to <see cref="IAuditEventFactory.Create(AuditEventBatch)"/>, which records every
    /// entry with the batch's session id.
    /// </summary>
    [Serializable]
    public class AuditEventBatch
    {
        #region Constructors

        /// <summary>
        /// A batch without a session id; it is set later through <see cref="SessionId"/>.
        /// </summary>
        public AuditEventBatch()
        {
        }

        public AuditEventBatch(string sessionId)
        {
            this.sessionId = sessionId;
        }

        #endregion

        #region Public members

        /// <summary>
        /// Session of the user whose changes the batch records.
        /// </summary>
        public string SessionId
        {
            get { return sessionId; }
            set { sessionId = value; }
        }

        /// <summary>
        /// Adds an entry without target sub-type or configuration data.
        /// </summary>
        public void Add(AuditAction action, AuditTargetType targetType, string targetName,
                        AuditParameterType parameterType, string parameterValue)
        {
            Add(action, targetType, targetName, parameterType, parameterValue, 0, string.Empty);
        }

        /// <summary>
        /// Adds an entry.
        /// </summary>
        public void Add(AuditAction action, AuditTargetType targetType, string targetName,
                        AuditParameterType parameterType, string parameterValue, int targetSubType,
                        string configData)
        {
            entries.Add(new AuditEventEntry(action, targetType, targetName, parameterType, parameterValue,
                                            targetSubType, configData));
        }

        /// <summary>
        /// Removes every entry; the session id stays.
        /// </summary>
        public void Clear()
        {
            entries.Clear();
        }

        #endregion

        #region Internal members

        /// <summary>
        /// The entries in the order they were added.
        /// </summary>
        internal IList<AuditEventEntry> Entries
        {
            get { return entries; }
        }

        #endregion

        #region Private fields

        private string sessionId;
        private readonly List<AuditEventEntry> entries = new List<AuditEventEntry>();

        #endregion
    }

    /// <summary>
    /// One entry of an <see cref="AuditEventBatch"/>.
    /// </summary>
    [Serializable]
    internal sealed class AuditEventEntry
    {
        internal AuditEventEntry(AuditAction action, AuditTargetType targetType, string targetName,
                                 AuditParameterType parameterType, string parameterValue, int targetSubType,
                                 string configData)
        {
            Action = action;
            TargetType = targetType;
            TargetName = targetName;
            ParameterType = parameterType;
            ParameterValue = parameterValue;
            TargetSubType = targetSubType;
            ConfigData = configData;
        }

        internal AuditAction Action { get; private set; }
        internal AuditTargetType TargetType { get; private set; }
        internal string TargetName { get; private set; }
        internal AuditParameterType ParameterType { get; private set; }
        internal string ParameterValue { get; private set; }
        internal int TargetSubType { get; private set; }
        internal string ConfigData { get; private set; }
    }
}
