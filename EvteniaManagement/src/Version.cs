using System;
using System.Reflection;

namespace Evtenia.Management
{
    /// <summary>
    /// A simple class to compare version numbers.
    /// The class does not follow semantic versioning.
    /// A compatible version can have more digits than three.
    /// </summary>
    public class Version : IVersion, IComparable, IComparable<IVersion>, IEquatable<IVersion>, IHashableObject, ICloneable, IComparable<Version>, IEquatable<Version>
    {
        private int major;
        private int minor;
        private int patch;
        private int build;
        private string freeText;

        /// <summary>
        /// Initializes a new empty instance.
        /// The version number will be set to "0.0.0.0" with
        /// an empty free text description.
        /// </summary>
        public Version ()
            : this (0, 0, 0, 0, "")
        {
        }

        /// <summary>
        /// Initializes a new instance with elements of the provided v3.4 consisting only of numbers.
        /// Valid patterns are:
        /// "1.2.3.4" - A dotted decimal notation with four levels which will be parsed as Major Minor Patch Build.
        /// "1.2.3.4 text" - A dotted decimal notation followed by free text.
        /// The free text starts after the first space was found.
        /// "1.2" - A dotted decimal notation with just two components.
        /// </summary>
        /// <param name="version">A string representing a version.</param>
        public Version (string version)
        {
            // Fields start at -1 so the asserts below catch any component Parse left unset.
            major = -1;
            minor = -1;
            patch = -1;
            build = -1;
            freeText = null;
            Parse (version);

            Contract.Assert (major >= 0);
            Contract.Assert (minor >= 0);
            Contract.Assert (patch >= 0);
            Contract.Assert (build >= 0);
            Contract.Assert (freeText != null);
        }

        /// <summary>
        /// Initializes a new instance with the specified major, minor, patch and build level and free text.
        /// </summary>
        /// <param name="major">Major level of version.</param>
        /// <param name="minor">Minor level of version.</param>
        /// <param name="patch">Patch level of version.</param>
        /// <param name="build">Build level of version.</param>
        /// <param name="freeText">Free text part of version.</param>
        public Version (int major, int minor, int patch, int build, string freeText)
        {
            Contract.Requires (major >= 0);
            Contract.Requires (minor >= 0);
            Contract.Requires (patch >= 0);
            Contract.Requires (build >= 0);
            Contract.Requires (freeText != null);

            this.major = major;
            this.minor = minor;
            this.patch = patch;
            this.build = build;
            this.freeText = freeText;
        }

        /// <summary>
        /// Initializes a new instance with the specified major, minor, patch and build level.
        /// </summary>
        /// <param name="major">Major level of version.</param>
        /// <param name="minor">Minor level of version.</param>
        /// <param name="patch">Patch level of version.</param>
        /// <param name="build">Build level of version.</param>
        public Version (int major, int minor, int patch, int build)
            : this (major, minor, patch, build, "")
        {
        }

        /// <summary>
        /// Initializes a new instance with the specified major, minor and patch level and free text.
        /// </summary>
        /// <param name="major">Major level of version.</param>
        /// <param name="minor">Minor level of version.</param>
        /// <param name="patch">Patch level of version.</param>
        /// <param name="freeText">Free text part of version.</param>
        public Version (int major, int minor, int patch, string freeText)
            : this (major, minor, patch, 0, freeText)
        {
        }

        /// <summary>
        /// Initializes a new instance with the specified major, minor and patch level.
        /// </summary>
        /// <param name="major">Major level of version.</param>
        /// <param name="minor">Minor level of version.</param>
        /// <param name="patch">Patch level of version.</param>
        public Version (int major, int minor, int patch)
            : this (major, minor, patch, 0, "")
        {
        }

        /// <summary>
        /// Initializes a new instance with the specified major, minor level and free text.
        /// </summary>
        /// <param name="major">Major level of version.</param>
        /// <param name="minor">Minor level of version.</param>
        /// <param name="freeText">Free text part of version.</param>
        public Version (int major, int minor, string freeText)
            : this (major, minor, 0, 0, freeText)
        {
        }

        /// <summary>
        /// Initializes a new instance with the specified major and minor level.
        /// </summary>
        /// <param name="major">Major level of version.</param>
        /// <param name="minor">Minor level of version.</param>
        public Version (int major, int minor)
            : this (major, minor, 0, 0, "")
        {
        }

        /// <summary>
        /// Gets a new instance of the Version class that is the same as the product version of SEC.
        /// </summary>
        /// <returns>Product version of SEC is returned.</returns>
        public static Version ProductVersion
        {
            get
            {
                // Currently the product version is always the version of the version of the executing assembly of the UI.
                Assembly thisAssembly = Assembly.GetExecutingAssembly ();
                AssemblyName assemblyName = thisAssembly.GetName ();
                int major = assemblyName.Version.Major;
                int minor = assemblyName.Version.Minor;
                int patch = assemblyName.Version.Build;
                int build = assemblyName.Version.Revision;
                return new Version (major, minor, patch, build);
            }
        }

        /// <summary>
        /// Major part of dotted decimal notation.
        /// </summary>
        public int Major
        {
            get
            {
                Contract.Ensures (major >= 0);
                return major;
            }

            set
            {
                Contract.Requires (value >= 0);
                major = value;
            }
        }

        /// <summary>
        /// Minor part of dotted decimal notation.
        /// </summary>
        public int Minor
        {
            get
            {
                Contract.Ensures (minor >= 0);
                return minor;
            }

            set
            {
                Contract.Requires (value >= 0);
                minor = value;
            }
        }

        /// <summary>
        /// Patch part of dotted decimal notation.
        /// </summary>
        public int Patch
        {
            get
            {
                Contract.Ensures (patch >= 0);
                return patch;
            }

            set
            {
                Contract.Requires (value >= 0);
                patch = value;
            }
        }

        /// <summary>
        /// Build part of dotted decimal notation.
        /// </summary>
        public int Build
        {
            get
            {
                Contract.Ensures (build >= 0);
                return build;
            }

            set
            {
                Contract.Requires (value >= 0);
                build = value;
            }
        }

        /// <summary>
        /// Free text about this version.
        /// </summary>
        public string FreeText
        {
            get
            {
                Contract.Ensures (freeText != null);
                return freeText;
            }

            set
            {
                Contract.Requires (value != null);
                freeText = value;
            }
        }

        /// <summary>
        /// Parses a string representing a version into its elements.
        /// Valid patterns are:
        /// "1.2.3.4" - A dotted decimal notation with four levels which will be parsed as Major Minor Patch Build.
        /// "1.2.3.4 text" - A dotted decimal notation followed by free text.
        /// The free text starts after the first space was found.
        /// "1.2" - A dotted decimal notation with just two components.
        /// </summary>
        /// <param name="version">A string representing a version.</param>
        public void Parse (string version)
        {
            Contract.Requires (!String.IsNullOrEmpty (version));

            // Splits on single spaces only; "1.2  x" gives an empty middle segment, so free text
            // becomes " x".
            string [] segments = version.Split (new char [] { ' ' });

            Contract.Assert (segments.Length > 0);
            freeText = "";
            // With more than two segments everything after the first is rejoined with single
            // spaces, so "1.2.3 a b" keeps "a b" as free text.
            if (segments.Length > 2)
            {
                freeText = String.Join (" ", segments, 1, segments.Length - 1);
            }
            else if (segments.Length == 2)
            {
                freeText = segments [1];
            }

            // Only two to four dotted numbers are accepted; "1" or "1.2.3.4.5" throw
            // FormatException.
            string [] elements = segments [0].Split (new char [] { '.' });
            if ((elements.Length < 2) || (elements.Length > 4))
            {
                throw new FormatException ("Invalid version format.");
            }
            // A negative number passes TryParse, so the sign check is needed to keep every
            // component at zero or above.
            if (!int.TryParse (elements [0], out major) || major < 0)
            {
                throw new FormatException ("Invalid major version specified in string.");
            }
            if (!int.TryParse (elements [1], out minor) || minor < 0)
            {
                throw new FormatException ("Invalid minor version specified in string.");
            }
            patch = 0;
            build = 0;
            if (elements.Length >= 3)
            {
                if (!int.TryParse (elements [2], out patch) || patch < 0)
                {
                    throw new FormatException ("Invalid patch version specified in string.");
                }
            }
            if (elements.Length == 4)
            {
                if (!int.TryParse (elements [3], out build) || build < 0)
                {
                    throw new FormatException ("Invalid build version specified in string.");
                }
            }
        }

        public Hash GetObjectHash ()
        {
            // Free text takes part in the object hash, so versions that differ only in text hash
            // differently.
            return Hasher.Create ().With (major).With (minor).With (patch).With (build).With (freeText).Digest ();
        }

        public override bool Equals (object obj)
        {
            return (obj is IVersion) && Equals ((IVersion)obj);
        }

        public override int GetHashCode ()
        {
            // XOR of components is order-insensitive, e.g. 1.2 and 2.1 share a hash code; equal
            // versions still always match.
            int hash = major ^ minor;
            if (patch > 0)
                hash ^= patch;
            if (build > 0)
                hash ^= build;
            if (!string.IsNullOrEmpty (freeText))
                hash ^= freeText.GetHashCode ();

            return hash;
        }

        public override string ToString ()
        {
            return major.ToString () + "." + minor.ToString () + "." + patch.ToString () + "." + build.ToString () + (freeText.Length > 0 ? " " + freeText : "");
        }

        /// <summary>
        /// The operators other than == and != call CompareTo on the first operand, so a null left side throws instead of
        /// comparing.
        /// </summary>
        public static bool operator == (Version first, Version second)
        {
            if (ReferenceEquals (first, null) || ReferenceEquals (second, null))
                return ReferenceEquals (first, second);
            return (first.CompareTo (second) == 0);
        }

        public static bool operator != (Version first, Version second)
        {
            return !(first == second);
        }

        public static bool operator <= (Version first, Version second)
        {
            return (first.CompareTo (second) <= 0);
        }

        public static bool operator >= (Version first, Version second)
        {
            return (first.CompareTo (second) >= 0);
        }

        public static bool operator > (Version first, Version second)
        {
            return (first.CompareTo (second) > 0);
        }

        public static bool operator < (Version first, Version second)
        {
            return (first.CompareTo (second) < 0);
        }

        /// <summary>
        /// Compares two version strings element by element, numbers by their value and anything else
        /// ordinally, so "10" follows "9".
        /// </summary>
        public static int Compare (string first, string second)
        {
            if (first == null || second == null)
                return string.CompareOrdinal (first, second);
            string [] firstElements = first.Split ('.');
            string [] secondElements = second.Split ('.');
            for (int i = 0; i < firstElements.Length && i < secondElements.Length; i++)
            {
                int firstNumber, secondNumber;
                int result = int.TryParse (firstElements [i], out firstNumber) && int.TryParse (secondElements [i], out secondNumber)
                    ? firstNumber.CompareTo (secondNumber) : string.CompareOrdinal (firstElements [i], secondElements [i]);
                if (result != 0)
                    return result;
            }
            return firstElements.Length.CompareTo (secondElements.Length);
        }


        #region IVersion Members

        public object Clone ()
        {
            // Cloning goes through ToString and Parse, which keeps all four components and the
            // free text.
            return new Version (this.ToString ());
        }

        public int CompareTo (object obj)
        {
            return CompareTo (obj as IVersion);
        }

        /// <summary>
        /// Free text only affects equality: versions with the same numbers but different text fall
        /// through every test and still return 0.
        /// </summary>
        public int CompareTo (IVersion other)
        {
            Contract.Requires (other != null);

            if (Equals (other))
            {
                return 0;
            }
            // Check parts as a chain, so just
            // skip the parts as soon as one test succeeded.

            if (Major > other.Major) return 1;
            if (Major < other.Major) return -1;
            if (Minor > other.Minor) return 1;
            if (Minor < other.Minor) return -1;
            if (Patch > other.Patch) return 1;
            if (Patch < other.Patch) return -1;
            if (Build > other.Build) return 1;
            if (Build < other.Build) return -1;

            return 0;
        }

        public int CompareTo (Version other)
        {
            return CompareTo ((IVersion)other);
        }

        /// <summary>
        /// Free text is compared with ordinal string equality, so case differences make versions
        /// unequal.
        /// </summary>
        public bool Equals (IVersion other)
        {
            Contract.Requires (other != null);

            if ((Major != other.Major) ||
                (Minor != other.Minor) ||
                (Patch != other.Patch) ||
                (Build != other.Build) ||
                (FreeText != other.FreeText))
            {
                return false;
            }
            return true;
        }

        public bool Equals (Version other)
        {
            return Equals ((IVersion)other);
        }

        #endregion
    }
}
