using System;

namespace Evtenia.Management.Auditing.Interfaces
{
    /// <summary>
    /// An audited operation that is under way. It is recorded as not succeeded when it is
    /// created; the caller calls <see cref="SetSucceeded"/> once the operation has succeeded and
    /// disposes the event in every case.
    /// </summary>
    public interface IAuditEvent : IDisposable
    {
        /// <summary>
        /// Records that the operation succeeded.
        /// </summary>
        /// <param name="details">Text stored with the result; callers pass an empty string.</param>
        void SetSucceeded(string details);
    }
}
