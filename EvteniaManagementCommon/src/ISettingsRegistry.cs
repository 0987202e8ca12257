using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

namespace Evtenia.Management.Common
{
    /// <summary>
    /// Represents a settings registry.
    /// </summary>
    [ComVisible(true)]
    [Guid("72d56f5e-7ab3-4a81-97ab-a1a887182d06")]
    public interface ISettingsRegistry : IDomainObject
    {
        /// <summary>
        /// Gets the id of the setting registry.
        /// </summary>
        int Id
        {
            // The id is not set by SettingsRegistry itself and must come from the DomainObject
            // base.
            get;
        }

        /// <summary>
        /// Gets the name of the setting registry.
        /// </summary>
        string Name
        {
            // The interface exposes only a getter, so only the concrete class allows renaming.
            get;
        }

        /// <summary>
        /// Gets the dictionary of the settings registry. Values are sections.
        /// </summary>
        Evtenia.Management.Collections.IStringDictionary Dictionary
        {
            // Keys name the sections; the registry's hash covers the whole dictionary.
            get;
        }

        /// <summary>
        /// Gets the schema version of the settings system.
        /// </summary>
        Evtenia.Management.IVersion Version
        {
            get;
        }
    }
}
