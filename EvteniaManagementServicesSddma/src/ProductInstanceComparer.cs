using System;
using System.Collections.Generic;

using Evtenia.Management.Sddma;


namespace Evtenia.Management.Services.Sddma
{
    /// <summary>
    /// Comparer for product instances.
    /// </summary>
    sealed class ProductInstanceComparer : IEqualityComparer<IProductInstance>
    {
        /// <summary>
        /// Compares two product instances.
        /// </summary>
        public bool Equals(IProductInstance x, IProductInstance y)
        {
            // Instances are equal when both line and version match; null arguments are not
            // handled.
            return x.Line == y.Line && x.Version == y.Version;
        }


        /// <summary>
        /// Provides a hash code for a product instance.
        /// </summary>
        public int GetHashCode(IProductInstance obj)
        {
            // Hashes only the two fields used by Equals, so equal instances hash alike.
            return obj.Line.GetHashCode() ^
                   obj.Version.GetHashCode();
        }
    }
}
