using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Evtenia.Management.Common
{
    /// <summary>
    /// A class which represents a settings registry.
    /// </summary>
    public class SettingsRegistry : DomainObject, ISettingsRegistry
    {
        /// <summary>
        /// Gets the data source name prefix.
        /// </summary>
        /// <value>The data source name prefix.</value>
        public const string DataSourceNamePrefix = "Settings/";

        /// <summary>
        /// Set by the constructor and the Name setter, both of which reject null and empty.
        /// </summary>
        private string name;

        private Evtenia.Management.Collections.IStringDictionary dictionary;

        private IVersion version;

        /// <summary>
        /// Creates a <see cref="SettingsRegistry"/> with the given name.
        /// </summary>
        /// <param name="name"></param>
        public SettingsRegistry(string name)
        {
            // An empty name is rejected here and by the Name setter, so Name never returns null or
            // empty after construction.
            Contract.Requires(!string.IsNullOrEmpty(name));

            this.name = name;
            // A new registry starts with an empty dictionary rather than null, so callers can add
            // entries without a null check.
            this.dictionary = new Evtenia.Management.Collections.StringDictionary();
            // New registries start at version 1.0; the Version setter rejects null, so the getter
            // never returns null.
            this.version = new Management.Version(1, 0);
        }

        /// <summary>
        /// Gets the name of this <see cref="SettingsRegistry"/>.
        /// </summary>
        public string Name
        {
            get
            {
                Contract.Ensures(!string.IsNullOrEmpty(name));

                return name;
            }

            set
            {
                Contract.Requires(!string.IsNullOrEmpty(value));

                name = value;
            }
        }

        /// <summary>
        /// Gets the dictionary of this <see cref="SettingsRegistry"/>.
        /// </summary>
        public Evtenia.Management.Collections.IStringDictionary Dictionary
        {
            get
            {
                Contract.Ensures(dictionary != null);

                return dictionary;
            }

            set
            {
                Contract.Requires(value != null);

                dictionary = value;
            }
        }

        /// <summary>
        /// Gets the version of this <see cref="SettingsRegistry"/>.
        /// </summary>
        public IVersion Version
        {
            get
            {
                Contract.Ensures(version != null);

                return version;
            }

            set
            {
                Contract.Requires(value != null);

                version = value;
            }
        }

        /// <summary>
        /// See <see cref="ValueObject.GetObjectHash"/>.
        /// </summary>
        /// <returns></returns>
        public override Evtenia.Management.Hash GetObjectHash()
        {
            // The hash covers name, dictionary and version, so changing any of the three gives a
            // different object hash.
            return Evtenia.Management.Hasher.Create()
                .With(name)
                .With(dictionary)
                .With(version)
                .Digest();
        }
    }
}
