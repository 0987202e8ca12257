using System.Runtime.InteropServices;
using Evtenia.Management.Collections;

namespace Evtenia.Management.DataControl
{
    /// <summary>
    /// File rule derived description class.
    /// </summary>
    [ComVisible(true)]
    [Guid("4B860B5B-83DF-4be4-819C-7EB04EE4CF9A")]
    public interface IFileRule : IRule, IRuleDescription
    {
        #region Properties

        /// <summary>
        /// List of file name conditions
        /// </summary>
        IMarkedStringCollection FileNameConditions
        {
            // Each file name condition is matched by name, separately from the file type
            // conditions.
            get;
        }

        /// <summary>
        /// List of file type conditions
        /// </summary>
        IFileTypeCollection FileTypeConditions
        {
            get;
        }

        #endregion
    }
}
