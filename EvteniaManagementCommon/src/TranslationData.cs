using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using log4net;

namespace Evtenia.Management.Common
{
    /// <summary>
    /// An implementation of <see cref="ITranslationData"/>.
    /// </summary>
    public class TranslationData : DomainObject, ITranslationData
    {
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Gets the data source name prefix.
        /// </summary>
        /// <value>The data source name prefix.</value>
        public const string DataSourceNamePrefix = "TranslationData/";

        private string name;

        private string nameSpace;

        // table for culture name / table
        private SortedDictionary<string, ITranslationTable> translationTables;

        /// <summary>
        /// Creates a TranslationData object with the given name.
        /// </summary>
        public TranslationData(string name)
        {
            Contract.Requires(!string.IsNullOrEmpty(name));

            this.name = name;
            // The namespace may be empty but never null, because the setter rejects null.
            this.nameSpace = string.Empty; // default namespace
            this.translationTables = new SortedDictionary<string, ITranslationTable>();
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name
        {
            get
            {
                Contract.Ensures(!string.IsNullOrEmpty(name));

                return name;
            }
        }

        /// <summary>
        /// Gets or sets the name space.
        /// </summary>
        /// <value>The name space.</value>
        public string NameSpace
        {
            get
            {
                Contract.Ensures(nameSpace != null);

                return nameSpace;
            }

            set
            {
                Contract.Requires(value != null);

                nameSpace = value;
            }
        }

        /// <summary>
        /// Gets the translation table for the give culture.
        /// </summary>
        /// <param name="cultureNameArg">Name of the culture.</param>
        /// <returns>
        /// Returns an <see cref="ITranslationTable"/> for the give culture,
        /// or throws an exception if not found.
        /// </returns>
        public ITranslationTable GetTranslationTable(string cultureNameArg)
        {
            Contract.Requires(!string.IsNullOrEmpty(cultureNameArg));

            ITranslationTable result = null;

            // Keys are stored in lower case, so lookup is case-insensitive; for example "EN-US"
            // finds the table added as "en-US".
            if (translationTables.TryGetValue(
                cultureNameArg.ToLower(CultureInfo.InvariantCulture), out result))
            {
                Contract.Ensures(result != null);

                return result;
            }
            else
            {
                // A missing culture throws rather than returning null; call IsCultureAvailable
                // first to avoid the exception.
                GeneralException generalException = new GeneralException(
                    "Could not find translation table for " + cultureNameArg + ".");

                log.Error("Throwing exception.", generalException);

                throw generalException;
            }
        }

        /// <summary>
        /// Adds an <see cref="ITranslationTable"/> for the given culture.
        /// </summary>
        /// <param name="translationTableArg">The translation table being added.</param>
        /// <exception cref="ArgumentNullException">Thrown if argument is null.</exception>
        /// <exception cref="ArgumentException">Thrown if the given translation already exists.</exception>
        public void AddTranslationTable(ITranslationTable translationTableArg)
        {
            Contract.Requires(translationTableArg != null);
            Contract.Requires(!translationTables.ContainsValue(translationTableArg),
                "Cannot add the same translation table twice.");

            List<IBusinessRule> businessRules = new List<IBusinessRule>();
            // The business rules check the culture name before insertion, so a table with an
            // invalid culture is never stored.
            if (!translationTableArg.IsValid(businessRules))
            {
                GeneralException generalException = new GeneralException(
                    "Invalid translation table passed in.");

                log.Error("Throwing exception.", generalException);

                throw generalException;
            }

            Contract.Assert(!string.IsNullOrEmpty(translationTableArg.CultureName));
            // Adding a second table whose culture differs only in case makes Dictionary.Add throw
            // ArgumentException, even when the table object is different.
            translationTables.Add(translationTableArg.CultureName.ToLower(CultureInfo.InvariantCulture),
                translationTableArg);

            Contract.Ensures(translationTables.ContainsValue(translationTableArg));
        }

        /// <summary>
        /// Removes an <see cref="ITranslationTable"/> from the set of available translation tables related to this translation data.
        /// </summary>
        /// <param name="translationTableArg">The translation table to remove.</param>
        public void RemoveTranslationTable(ITranslationTable translationTableArg)
        {
            Contract.Requires(translationTableArg != null);
            Contract.Requires(!string.IsNullOrEmpty(translationTableArg.CultureName));
            Contract.Requires(
                translationTables.ContainsValue(translationTableArg),
                "Attempting to remove unknown translation table");

            // Removal is by the lower-cased culture name of the argument, so the table's culture
            // name must not change after it is added.
            translationTables.Remove(translationTableArg.CultureName.ToLower(CultureInfo.InvariantCulture));
            Contract.Ensures(!translationTables.ContainsValue(translationTableArg));
        }

        /// <summary>
        /// Removes all translation tables.
        /// </summary>
        public void RemoveAllTranslationTables()
        {
            Contract.Assert(translationTables != null);

            translationTables.Clear();
            Contract.Ensures(translationTables.Count == 0);
        }

        /// <summary>
        /// Gets an enumerable that allows iterating over all added translation tables.
        /// </summary>
        /// <returns>An enumerable which gives access to all the added translation tables.</returns>
        public System.Collections.IEnumerable TranslationTables
        {
            get
            {
                Contract.Assert(translationTables != null);

                foreach (ITranslationTable translationTable in translationTables.Values)
                {
                    yield return translationTable;
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is empty.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is empty; otherwise, <c>false</c>.
        /// </value>
        public bool IsEmpty
        {
            get
            {
                // An instance with no tables, or with only empty tables, counts as empty.
                foreach (ITranslationTable translationTable in translationTables.Values)
                {
                    if (!translationTable.IsEmpty)
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// Determines whether a <see cref="CultureInfo"/> is available.<br/>
        /// <br/>
        /// A culture is available if it is listed in the underlying
        /// set of translation tables and if the translation table for
        /// the culture is not <i>empty</i>.
        /// </summary>
        /// <param name="cultureNameArg">The case-insensitive culture name.</param>
        /// <returns><c>true</c> if yes, <c>false</c> otherwise.</returns>
        public bool IsCultureAvailable(string cultureNameArg)
        {
            Contract.Requires(!string.IsNullOrEmpty(cultureNameArg));

            // an empty translation table cannot be available
            if (!translationTables.ContainsKey(cultureNameArg.ToLower(CultureInfo.InvariantCulture)))
            {
                return false;
            }

            return !translationTables[cultureNameArg.ToLower(CultureInfo.InvariantCulture)].IsEmpty;
        }

        /// <summary>
        /// See <see cref="ValueObject.GetObjectHash"/>.
        /// </summary>
        /// <returns></returns>
        public override Management.Hash GetObjectHash()
        {
            // The sorted key order asserted here is what makes the hash below repeatable.
            Contract.Assert(translationTables is SortedDictionary<string, ITranslationTable>);

            Management.Hasher result = Management.Hasher.Create()
                .With(name)
                .With(nameSpace);

            // we need to include the culture name before each translation table in the hasher
            foreach (string cultureName in translationTables.Keys)
            {
                // The culture name, the null hash and the table hash are joined into one entry, so
                // the same table under two different cultures gives different hashes.
                result.With(
                        Hasher.GetHash(cultureName).ToString()
                        + Hash.NullHash.ToString()
                        + Hasher.GetHash(translationTables[cultureName]).ToString());
            }

            return result.Digest();
        }
    }
}
