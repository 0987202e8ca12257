using System;
using System.Runtime.InteropServices;

namespace Evtenia.Management
{
    /// <summary>
    /// Describes the interface for a general user session object.
    /// </summary>
    [Guid("DB8BE0DD-C40A-412D-A2C6-CC3004691025")]
    [ComVisible(true)]
    public interface IUserSession
    {
        /// <summary>
        /// It is used to retrieve an object of type ActiveSubEstate which represents the subestate 
        /// selected for the current user session.
        /// </summary>
        int ActiveSubEstate { get; set; }

        /// <summary>
        /// String to uniquely identify the current user session.
        /// </summary>
        /// <value>SessionId</value>
        string SessionId { get; set; }
    }
}
