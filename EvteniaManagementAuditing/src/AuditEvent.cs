using System;
using System.Collections.Generic;
using Evtenia.Management.Auditing.Interfaces;

namespace Evtenia.Management.Auditing
{
    /// <summary>
    /// The audit event that <see cref="AuditEventFactory"/> hands out: the ids of the rows it has
    /// already written, which <see cref="SetSucceeded"/> marks as succeeded.
    /// </summary>
    internal sealed class AuditEvent : IAuditEvent
    {
        #region Constructors

        internal AuditEvent(AuditEventFactory factory, IList<long> eventIds)
        {
            this.factory = factory;
            this.eventIds = eventIds;
        }

        #endregion

        #region IAuditEvent methods

        /// <summary>
        /// Marks every row of this event as succeeded.
        /// </summary>
        public void SetSucceeded(string details)
        {
            if (disposed)
            {
                throw new ObjectDisposedException("Evtenia.Management.Auditing.AuditEvent");
            }

            factory.SetSucceeded(eventIds, details);
        }

        /// <summary>
        /// Ends the event. The rows are already written, so an event that was not marked as
        /// succeeded stays recorded as failed.
        /// </summary>
        public void Dispose()
        {
            disposed = true;
        }

        #endregion

        #region Private fields

        private readonly AuditEventFactory factory;
        private readonly IList<long> eventIds;
        private bool disposed;

        #endregion
    }
}
