using System;
using System.Runtime.InteropServices;

namespace Evtenia.Management
{
    /// <summary>
    /// The IVersion interface is implemented by those objects that support
    /// version checking.
    /// </summary>
    [Guid("92c2f923-a006-466a-a6f6-6eb8b22ddf88")]
    [ComVisible(true)]
    public interface IVersion : IComparable, IComparable<IVersion>, IEquatable<IVersion>, IHashableObject
    {
        /// <summary>
        /// Gets or sets the major.
        /// </summary>
        int Major { get; set; }

        /// <summary>
        /// Gets or sets the minor.
        /// </summary>
        int Minor { get; set; }

        /// <summary>
        /// Gets or sets the patch.
        /// </summary>
        int Patch { get; set; }

        /// <summary>
        /// Gets or sets the build.
        /// </summary>
        int Build { get; set; }

        /// <summary>
        /// Gets or sets the free text.
        /// </summary>
        string FreeText { get; set; }

        /// <summary>
        /// Parses the specified version arg.
        /// </summary>
        /// <param name="versionArg">The version arg.</param>
        void Parse(string versionArg);

        /// <summary>
        /// Compares to.
        /// </summary>
        /// <param name="otherArg">The other arg.</param>
        /// <returns></returns>
        int CompareTo(IVersion otherArg);
    }
}
