/*
 * COM-visible contract for choosing a server. Callers can read or set an override endpoint
 * address, get the chosen server or its identity tag, and list the candidate identity tags.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

namespace Evtenia.Management.Sddma
{
    [ComVisible(true)]
    [Guid("B213188A-3D21-404c-8C65-33793AFC5E85")]
    public interface IAuthoritativeServerSelector
    {
        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
        string GetOverride();

        /// <summary>
        /// Takes the same kind of endpoint address string that GetOverride returns.
        /// </summary>
        void SetOverride(string authoritativeServerEndpointAddressArg);

        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
        IServer GetServer();

        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
        string GetServerIdentityTag();

        /// <summary>
        /// Returns an array of identity tags, the same kind of value that GetServerIdentityTag
        /// returns singly.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
        string[] GetCandidateServerIdentityTags();
    }
}
