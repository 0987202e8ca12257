/*
 * COM-visible cloneable value object describing a product release by id, line, version, base
 * version and type.
 */
using System;
using System.Runtime.InteropServices;

namespace Evtenia.Management.Sddma
{
    [ComVisible(true), Guid("6A8B8F5E-FFEC-4327-9DE7-5DDEE40D6BD1")]
    public interface IProductRelease : IValueObject, ICloneable
    {
        string ProductReleaseId { get; }

        string Line { get; }

        string Version { get; }

        string BaseVersion { get; }

        ProductReleaseType Type { get; }

        string ToString();

        /// <summary>
        /// Hides ICloneable.Clone behind a typed return, so callers need no cast from object.
        /// </summary>
        new IProductRelease Clone();
    }
}
