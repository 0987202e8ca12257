using System;
using System.Runtime.InteropServices;

namespace Evtenia.Management.Sddma
{
    [ComVisible(true)]
    [Guid("1602A200-FE54-42c7-A8CF-CD3C65621F28")]
    public interface IBootstrapDataProvider
    {
        /// <summary>
        /// Provides data as a string.
        /// </summary>
        /// <returns>The data as a live string</returns>
        string GetData();
    }
}
