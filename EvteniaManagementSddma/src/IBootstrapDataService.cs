/*
 * Exposes one COM-visible operation, RefreshData, taking no arguments and returning nothing.
 */
using System;
using System.Runtime.InteropServices;

namespace Evtenia.Management.Sddma
{
    [Guid("DAA48CCF-E5B9-44ed-8268-F5A4153D78D0")]
    [ComVisible(true)]
    public interface IBootstrapDataService
    {
        void RefreshData();
    }
}
