#define CODE_ANALYSIS

using System;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using System.Globalization;
using Evtenia.Management.Protocol.Parser;
using Evtenia.Management.DomainInfrastructure;

namespace Evtenia.Management.Common
{
    /// <summary>
    /// An object updater class for updating <see cref="TranslationData"/> objects.
    /// </summary>
    [CLSCompliant(false)]
    public class TranslationDataObjectUpdater :
        IObjectUpdater<TranslationData, Translations>,
        IObjectUpdater<ITranslationData, Translations>
    {
        /// <summary>
        /// Updates the a translation data object using data from a translations data object.
        /// </summary>
        /// <param name="domainObject">the translation data object.</param>
        /// <param name="data">An instance of translations protocol data object.</param>
        public void UpdateObjectFromData(TranslationData domainObject, Translations data)
        {
            Contract.Requires(domainObject != null);
            Contract.Requires(data != null);

            // cache up the tables
            Dictionary<string, TranslationTable> translationTables = new Dictionary<string, TranslationTable>();

            // A missing array is treated as no translations, so the update clears every table.
            foreach (Evtenia.Management.Protocol.Parser.Translation translation in
                data.trans ?? new Evtenia.Management.Protocol.Parser.Translation[0])
            {
                Contract.Assert(translation != null);
                Contract.Assert(!string.IsNullOrEmpty(translation.name));
                Contract.Assert(!string.IsNullOrEmpty(translation.group));

                // A null wire value becomes an empty string, which keeps the rule that Value is
                // never null.
                ITranslation translationObject = new Common.Translation(
                    translation.name,
                    translation.group,
                    translation.type,
                    translation.Value ?? string.Empty);

                Contract.Assert(!string.IsNullOrEmpty(translation.lang));
                // Cultures are grouped case-insensitively, so "EN-us" and "en-US" entries go into
                // one table named in lower case.
                string cultureName = translation.lang.ToLower(CultureInfo.InvariantCulture);
                if (!translationTables.ContainsKey(cultureName))
                {
                    translationTables.Add(cultureName, new TranslationTable(cultureName));
                }
                TranslationTable translationTable = translationTables[cultureName];
                Contract.Assert(translationTable != null);

                translationTable.AddTranslation(translationObject);
            }

            // Every table is built before the domain object is touched, so an exception while
            // building leaves the existing tables in place.
            domainObject.NameSpace = data.@namespace;

            // now replace the translation tables with the new ones
            domainObject.RemoveAllTranslationTables();
            foreach (TranslationTable translationTable in translationTables.Values)
            {
                // Each table is validated when added; an invalid culture throws here, after the
                // old tables have already been cleared.
                domainObject.AddTranslationTable(translationTable);
            }
        }

        /// <summary>
        /// Updates a translations data object with data from a translation data object.
        /// </summary>
        /// <param name="data">An instance of translations protocol data object.</param>
        /// <param name="domainObject">The translation data object.</param>
        public void UpdateDataFromObject(Evtenia.Management.Protocol.Parser.Translations data, TranslationData domainObject)
        {
            Contract.Requires(data != null);
            Contract.Requires(domainObject != null);

            List<Evtenia.Management.Protocol.Parser.Translation> translationList =
                new List<Evtenia.Management.Protocol.Parser.Translation>();

            // create a new list containing all the translations of the translation data object
            foreach (TranslationTable translationTable in domainObject.TranslationTables)
            {
                Contract.Assert(translationTable != null);

                foreach (ITranslation translation in translationTable.AllTranslations)
                {
                    Contract.Assert(translation != null);

                    Evtenia.Management.Protocol.Parser.Translation parsedTranslation =
                        new Evtenia.Management.Protocol.Parser.Translation();
                    parsedTranslation.group = translation.Group;
                    parsedTranslation.name = translation.Token;
                    // A null Value is written as an empty string, so nulls never appear on the
                    // wire.
                    parsedTranslation.Value = translation.Value ?? string.Empty;
                    parsedTranslation.type = translation.ValueType;
                    // Cultures are written in lower case, the same form the reverse update
                    // produces.
                    parsedTranslation.lang = translationTable.CultureName.ToLower(CultureInfo.InvariantCulture);

                    translationList.Add(parsedTranslation);
                }
            }

            // The whole array is replaced, so any earlier entries in data are dropped.
            data.trans = translationList.ToArray();
            data.@namespace = domainObject.NameSpace;
        }

        /// <summary>
        /// Updates the a translation data object using data from a translations data object.
        /// </summary>
        /// <param name="domainObject">the translation data object.</param>
        /// <param name="data">An instance of translations protocol data object.</param>
        public void UpdateObjectFromData(ITranslationData domainObject, Translations data)
        {
            Contract.Requires(domainObject != null);
            Contract.Requires(data != null);

            TranslationData translationData = domainObject as TranslationData;
            // Only the concrete TranslationData type is supported; any other implementation fails
            // this check.
            Contract.Requires(translationData != null);

            UpdateObjectFromData(translationData, data);
        }

        /// <summary>
        /// Updates a translations data object with data from a translation data object.
        /// </summary>
        /// <param name="data">An instance of translations protocol data object.</param>
        /// <param name="domainObject">The translation data object.</param>
        public void UpdateDataFromObject(Evtenia.Management.Protocol.Parser.Translations data, ITranslationData domainObject)
        {
            Contract.Requires(data != null);
            Contract.Requires(domainObject != null);

            TranslationData translationData = domainObject as TranslationData;
            Contract.Requires(translationData != null);

            UpdateDataFromObject(data, translationData);
        }
    }
}
