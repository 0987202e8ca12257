using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Evtenia.Management.BusinessRules;
using Evtenia.Management.Collections;
using log4net;

namespace Evtenia.Management.Common
{
    /// <summary>
    /// A class for representing translation tables.
    /// </summary>
    public class TranslationTable : ValueObject, ITranslationTable
    {
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Gets the default value type.
        /// </summary>
        /// <value>The default value type.</value>
        public const string DefaultValueType = "none";

        private string cultureName;

        private List<ITranslation> translations;

        // data members
        private readonly List<IBusinessRule> businessRules;

        /// <summary>
        /// Creates a <see cref="TranslationTable"/>.
        /// </summary>
        public TranslationTable()
        {
            translations = new List<ITranslation>();

            // initialize business rules
            businessRules = new List<IBusinessRule>();
            // The rule reads the field through a delegate, so it checks the culture name current
            // at validation time, including after the setter changes it.
            businessRules.Add(new CultureNameMustBeValid("cultureName", this,
                delegate() { return cultureName; }));
        }

        /// <summary>
        /// Creates a <see cref="TranslationTable"/> for the given culture.
        /// </summary>
        /// <param name="cultureName">Name of the culture.</param>
        public TranslationTable(string cultureName)
            : this()
        {
            Contract.Requires(!string.IsNullOrEmpty(cultureName));

            this.cultureName = cultureName;
        }

        /// <summary>
        /// Gets the culture name.
        /// </summary>
        public string CultureName
        {
            get
            {
                Contract.Ensures(!string.IsNullOrEmpty(cultureName));

                return cultureName;
            }

            set
            {
                Contract.Requires(!string.IsNullOrEmpty(value));

                cultureName = value;
            }
        }

        /// <summary>
        /// Adds a translation to the table.
        /// </summary>
        /// <param name="translationArg">The translation being added.</param>
        public void AddTranslation(ITranslation translationArg)
        {
            Contract.Requires(translationArg != null);

            // Duplicates are not rejected; a lookup returns the first match in insertion order.
            translations.Add(translationArg);
        }

        /// <summary>
        /// Removes a translation from the table.
        /// </summary>
        /// <param name="translationArg">The translation being removed.</param>
        public void RemoveTranslation(ITranslation translationArg)
        {
            Contract.Requires(translationArg != null);

            // Only the first equal entry is removed.
            translations.Remove(translationArg);
        }

        /// <summary>
        /// Adds translations from another translation table.
        /// </summary>
        /// <param name="anotherArg">Another translation table for same culture.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods")]
        public void AddTranslationTable(ITranslationTable anotherArg)
        {
            Contract.Requires(anotherArg != null);

            // Cultures are not compared, so translations from a table for a different culture are
            // merged as well.
            foreach (ITranslation translation in anotherArg.AllTranslations)
            {
                Contract.Assert(translation != null);
                AddTranslation(translation);
            }
        }

        /// <summary>
        /// Gets all translations. 
        /// </summary>
        public System.Collections.IEnumerable AllTranslations
        {
            get
            {
                foreach (ITranslation translation in translations)
                {
                    yield return translation;
                }
            }
        }

        /// <summary>
        /// Gets all translations in given group with given value type.
        /// </summary>
        /// <param name="group">Name of the specified group.</param>
        /// <param name="valueType">The specified value type.</param>
        /// <returns>A collection of all translations in given group with given value type.</returns>
        [SuppressMessage("Microsoft.Naming", "CA1725:ParameterNamesShouldMatchBaseDeclaration")]
        public System.Collections.IEnumerable GetTranslations(string group, string valueType)
        {
            Contract.Requires(!string.IsNullOrEmpty(group));
            Contract.Requires(!string.IsNullOrEmpty(valueType));

            foreach (ITranslation translation in translations)
            {
                Contract.Assert(translation != null);
                Contract.Assert(!string.IsNullOrEmpty(translation.Group));
                Contract.Assert(!string.IsNullOrEmpty(translation.ValueType));

                // we do not allow wildcards currently, so check explicitly
                if (translation.Group == group && translation.ValueType == valueType)
                {
                    yield return translation;
                }
            }
        }

        /// <summary>
        /// Gets all translation tokens for translations in given group matching
        /// given value type.
        /// </summary>
        /// <param name="group">Name of the specified group.</param>
        /// <param name="valueType">The specified value type.</param>
        /// <returns>A collection of translation tokens.</returns>
        [SuppressMessage("Microsoft.Naming", "CA1725:ParameterNamesShouldMatchBaseDeclaration")]
        public IStringCollection GetTranslationTokens(string group, string valueType)
        {
            IStringCollection result = new StringCollection();
            foreach (ITranslation translation in GetTranslations(group, valueType))
            {
                Contract.Assert(translation != null);
                Contract.Assert(!string.IsNullOrEmpty(translation.Token));

                result.Add(translation.Token);
            }
            return result;
        }

        /// <summary>
        /// Gets the translation value for the named token.
        /// </summary>
        /// <param name="token">Name of the specified token.</param>
        /// <param name="group">Name of the specified group.</param>
        /// <param name="valueType">The specified value type.</param>
        /// <returns>The translation if found, or empty string otherwise.</returns>
        [SuppressMessage("Microsoft.Naming", "CA1725:ParameterNamesShouldMatchBaseDeclaration")]
        public string GetTranslationValue(string token, string group, string valueType)
        {
            // Group and value type are checked by GetTranslations, which runs only when the loop
            // starts enumerating.
            Contract.Requires(!string.IsNullOrEmpty(token));

            // first try to find the translation for the requested valuetype
            foreach (ITranslation translation in GetTranslations(group, valueType))
            {
                Contract.Assert(translation != null);
                Contract.Assert(!string.IsNullOrEmpty(translation.Token));
                Contract.Assert(translation.Value != null);

                if (translation.Token == token)
                {
                    return translation.Value;
                }
            }

            log.Warn(
                "Translation not found for token '" + token + "' in group '"
                + group + "' and of value type '" + valueType + "'.");

            // if we're looking for a none value, return an empty string
            return valueType == DefaultValueType ?
                string.Empty :
                // otherwise return the none value type translation
                GetTranslationValue(token, group, DefaultValueType);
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
                return translations.Count == 0;
            }
        }

        /// <summary>
        /// See <see cref="ValueObject.GetObjectHash"/>.
        /// </summary>
        /// <returns></returns>
        public override Hash GetObjectHash()
        {
            Hasher result = Hasher.Create().With(cultureName);

            // Translations are hashed in insertion order, so the same entries added in a different
            // order give a different hash.
            for (int i = 0; i < translations.Count; ++i)
            {
                result.With(translations[i]);
            }

            return result.Digest();
        }

        /// <summary>
        /// Gets the <see cref="IList{IBusinessRule}"/> contained in this object.
        /// </summary>
        public override IList<IBusinessRule> BusinessRules
        {
            get
            {
                Contract.Ensures(businessRules != null);

                return businessRules;
            }
        }
    }
}
