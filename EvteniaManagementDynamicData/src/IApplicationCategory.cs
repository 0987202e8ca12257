/*
 * Read-only view of an application category that exposes its visibility flag and its applications.
 */
using System.Collections.Generic;

namespace Evtenia.Management.DynamicData
{
    public interface IApplicationCategory : INamedEntity
    {
        bool VisibleForDataControl { get; }

        ICollection<IApplication> Applications { get; }
    }
}
