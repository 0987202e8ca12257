using System;
using System.Runtime.InteropServices;

namespace Evtenia.Management
{
    /// <summary>
    /// Enumeration providing a list of valid/supported send mode types.
    /// For example, of use when sending policy to an endpoint/computer.
    /// </summary>
    [Guid("37BAED60-DD2C-4807-9BA4-5E5A7875E4F3")]
    [ComVisible(true)]
    public enum SendMode : int
    {
        /// <summary>
        /// Policy is sent down to the endpoint as normal including if the policy 
        /// is the default policy.
        /// </summary>
        IncludeDefaultPolicy = 0,
        /// <summary>
        /// Policy is not sent down to the endpoint if it is default policy.
        /// </summary>
        DoNotIncludeDefaultPolicy = 1
    }
}
