using System;
using System.Runtime.InteropServices;

namespace Evtenia.Management.Sddma
{
    [ComVisible(true)]
    [Guid("1B06B4D5-9B77-4076-95FB-01BEA079CC54")]
    public interface IServerDataMonitor
    {
        /// <summary>
        /// Refreshes the stored data for the given server.
        /// </summary>
        void UpdateData(IServer serverArg);
        
        /// <summary>
        /// Given a list of identityTags provide the maximum data related to these products currently in the warehouse
        /// </summary>
        string GetData(string[] identityTagsArg);
    }
}
