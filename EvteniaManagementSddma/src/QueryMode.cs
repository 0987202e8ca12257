using System;
using System.Runtime.InteropServices;

namespace Evtenia.Management.Sddma
{
    /// <summary>Corresponds to the QueryMode enumeration in the back-end code.</summary>
    [Guid("EC4AEF20-F062-4bde-AE91-A0D1D700EBE7")]
    [ComVisible(true)]
    public enum QueryMode
    {
        /// <summary>
        /// Implicit values, so ShowOnlySubscribable is 0 and the default.
        /// </summary>
        ShowOnlySubscribable,
        ShowAll
    }
}
