using System;
using System.Runtime.InteropServices;

namespace Evtenia.Management
{
    /// <summary>
    /// Interface describing objects that are user session aware.
    /// Ensures that objects that implement this interface have access
    /// to UserSession..
    /// </summary>
    [Guid("C236F806-F174-43bd-862D-F77674D9943C")]
    [ComVisible(true)]
    public interface IUserSessionAware
    {
        /// <summary>
        /// Gets or sets the UserSession for this object.
        /// If the object has user context then this  property
        /// MUST be set to a the user session for the user by an external 
        /// user session aware factory.
        /// It uses username to identify other properties, like subestate, belonging to the user.  
        /// </summary>
        IUserSession UserSession { get; set; }
    }
}
