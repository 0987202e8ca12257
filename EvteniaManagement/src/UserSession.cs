using System;
using log4net;

using Evtenia.Management;
using Evtenia.Management.Dali;
using System.Runtime.InteropServices;


namespace Evtenia.Management
{
    /// <summary>
    /// 
    /// </summary>
    /// <remarks>
    /// <para>
    /// </para>
    /// </remarks>
    [Guid("F2BFE831-D042-4573-A0EB-688DFEC943CC"), ComVisible(true)]
    public class UserSession : IUserSession
    {

        /// <summary>
        /// Constructor
        /// </summary>
        /// <remarks>
        /// <para>
        /// </para>
        /// </remarks>
        /// <history>
        /// </history>
        public UserSession()
        {
        }

        #region IUserSession Interface

        /// <summary>
        /// Property <c>activeSubEstate</c> ...
        /// </summary>
        /// <remarks>
        /// <para>
        /// Sets the node specified as the active node for the current user session
        /// </para>
        /// </remarks>
        /// <history>
        /// </history>
        public int ActiveSubEstate
        {
            get
            {
                // Defaults to zero until it is set; no range check is done here.
                return activeSubEstate;
            }
            set
            {
                activeSubEstate = value;
            }
        }

        /// <summary>
        /// Property <c>SessionId</c> ...
        /// </summary>
        /// <remarks>
        /// <para>
        /// Gets or sets the identifier of this user session
        /// </para>
        /// </remarks>
        /// <history>
        /// </history>
        public string SessionId
        {
            get
            {
                // Null until set; Session only builds audit batches from this value when a
                // UserSession is attached.
                return sessionId;
            }
            set
            {
                sessionId = value;
            }
        }
		#endregion IUserSession Interface

		#region Private Members

        /// <summary>
        /// Variable <c>activeSubEstate</c> ...
        /// </summary>
        private int activeSubEstate;

        /// <summary>
        /// Variable <c>sessionId</c> ...
        /// </summary>
        private string sessionId;

		#endregion // Private Members
	}
}
