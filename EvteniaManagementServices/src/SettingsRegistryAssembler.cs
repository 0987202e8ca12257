/*
 * Converts between a SettingsRegistry and the data-source entry that stores it. The entry name is
 * the registry name behind the prefix "Settings/", the entry data is the serialized string
 * dictionary, and the entry version is the registry version as text. CreateDomainObject strips the
 * prefix, copies the id, then reuses UpdateDomainObject to fill the dictionary and version, while
 * UpdateDataTransferObject goes the other way. Serialization failures in either direction are
 * rethrown as GeneralException with the original as inner exception.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using log4net;

using Evtenia.Management.Collections;
using Evtenia.Management.Common;
using Evtenia.Management.DomainInfrastructure;
using Evtenia.Management.Utils;
using Evtenia.Management.Common.Dali;

namespace Evtenia.Management.Services
{
    /// <summary>
    /// A domain object assembler.
    /// </summary>
    internal class SettingsRegistryAssembler : 
        ISettingsRegistryAssembler
    {
        /// <summary>
        /// Create a domain object using this DTO.
        /// </summary>
        /// <returns>A new domain object.</returns>
        public SettingsRegistry CreateDomainObject(IDataSourceEntryDto dto)
        {
            Contract.Requires(dto != null);
            Contract.Requires(!string.IsNullOrEmpty(dto.DataSourceName));
            Contract.Requires(dto.DataSourceName.StartsWith(SETTINGS_REGISTRY_PREFIX));
            Contract.Requires(!string.IsNullOrEmpty(dto.Data));

            // Example: "Settings/SupplementalDataFileManifest" gives the registry name
            // "SupplementalDataFileManifest"; the prefix precondition above ensures there is a
            // prefix to strip.
            SettingsRegistry registry = new SettingsRegistry(dto.DataSourceName.Substring(SETTINGS_REGISTRY_PREFIX.Length));
            // The id must be copied before UpdateDomainObject runs, because its precondition
            // requires dto.Id to equal registry.Id.
            DomainObjectHelper.SetObjectId(registry, dto.Id);
            UpdateDomainObject(dto, registry);

            Contract.Ensures(registry != null);
            return registry;
        }

        /// <summary>
        /// Create a DTO object using the information in this domain object.
        /// </summary>
        public void UpdateDataTransferObject(SettingsRegistry registry, IDataSourceEntryDto dto)
        {
            Contract.Requires(dto != null);
            Contract.Requires(registry != null);

            string text;
            
            try
            {
                text = registry.Dictionary.Serialize();
            }
            catch (SerializationException ex)
            {
                throw new GeneralException(
                    "Error attempting to convert a SettingsRegistry object to a DataSourceEntryDto", ex);
            }

            Contract.Assert(! string.IsNullOrEmpty(text));
            // The prefix is added back, mirroring the Substring in CreateDomainObject, so a round
            // trip keeps the same entry name.
            dto.DataSourceName = SETTINGS_REGISTRY_PREFIX + registry.Name;
            dto.Data = text;
            // Stored as text; UpdateDomainObject reads it back into the registry with
            // Version.Parse.
            dto.Version = registry.Version.ToString();

        }

        /// <summary>
        /// Update a domain object with information from the DTO.
        /// </summary>
        public void UpdateDomainObject(IDataSourceEntryDto dto, SettingsRegistry registry)
        {
            Contract.Requires(dto != null);
            Contract.Requires(registry != null);
            Contract.Requires(dto.Id == registry.Id);
            Contract.Requires(dto.DataSourceName == SETTINGS_REGISTRY_PREFIX + registry.Name);
            Contract.Requires(!string.IsNullOrEmpty(dto.Data));

            // A fresh dictionary replaces the registry's dictionary as a whole, so keys absent
            // from the stored data do not remain.
            StringDictionary dictionary = new StringDictionary();

            try
            {
                dictionary.Deserialize(dto.Data);
            }
            catch (SerializationException ex)
            {
                throw new GeneralException(
                    "Error converting a DataSourceEntryDto to a SettingsRegistry object.", ex);
            }

            Contract.Assert(dictionary != null);
            // Assigned only after deserialization succeeded, so a failure leaves the registry's
            // previous dictionary in place.
            registry.Dictionary = dictionary;
            registry.Version.Parse(dto.Version);
        }

        // Tracing.
        private static readonly ILog log =
            LogManager.GetLogger(typeof(SettingsRegistryAssembler));

        /// <summary>
        /// The persister and repository spell the same prefix as a literal "Settings/", so the two
        /// must stay identical.
        /// </summary>
        private const string SETTINGS_REGISTRY_PREFIX = "Settings/";
    }
}
