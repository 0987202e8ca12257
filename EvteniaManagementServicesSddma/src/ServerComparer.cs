using System.Collections.Generic;

using Evtenia.Management.Sddma;


namespace Evtenia.Management.Services.Sddma
{
    /// <summary>
    /// Comparer for servers.
    /// </summary>
    sealed class ServerComparer : IEqualityComparer<IServer>
    {
        /// <summary>
        /// Compares two servers.
        /// </summary>
        public bool Equals(IServer x, IServer y)
        {
            // Servers are identified only by IdentityTag; other fields are ignored.
            return x.IdentityTag == y.IdentityTag;
        }


        /// <summary>
        /// Provides a hash code for a server.
        /// </summary>
        public int GetHashCode(IServer obj)
        {
            // Throws if IdentityTag is null.
            return obj.IdentityTag.GetHashCode();
        }
    }
}
