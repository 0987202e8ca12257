using System;
using System.Collections.Generic;

using Evtenia.Management.Sddma;


namespace Evtenia.Management.Services.Sddma
{
    /// <summary>
    /// Comparer for product releases.
    /// </summary>
    sealed class ReleaseComparer: IEqualityComparer<IProductRelease>
    {
        /// <summary>
        /// Compares two releases.
        /// </summary>
        public bool Equals(IProductRelease x, IProductRelease y)
        {
            // Equality is delegated, but GetHashCode must still stay consistent with it.
            return ProductRelease.AreEquivalentSubscriptions(x, y);
        }


        /// <summary>
        /// Provides a hash code for a release.
        /// </summary>
        public int GetHashCode(IProductRelease obj)
        {
            return obj.Line.GetHashCode() ^
                   obj.Type.GetHashCode() ^
                   ((obj.BaseVersion == null) ? string.Empty.GetHashCode() : obj.BaseVersion.GetHashCode()) ^
                   obj.Version.GetHashCode();
        }
    }
}
