/*
 * Read-only view of a file type category and its file types.
 */
using System.Collections.Generic;

namespace Evtenia.Management.DynamicData
{
    public interface IFileTypeCategory : INamedEntity
    {
        ICollection<IFileType> FileTypes { get; }
    }
}
