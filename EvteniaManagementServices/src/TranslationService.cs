using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using log4net;
using Spring.Context;
using Spring.Context.Support;

using Evtenia.Management.Collections;
using Evtenia.Management.Common;
using Evtenia.Management.BusinessRules;
using Evtenia.Management.DomainInfrastructure;

namespace Evtenia.Management.Services
{
	/// -----------------------------------------------------------------------
	/// <summary>
	/// class TranslationService
	/// </summary>
	///
	/// ----------------------------------------------------------------------- 	
	internal class TranslationService : ITranslationService
	{
		#region Constructors

		/// <summary>
		/// class constructor
		/// </summary>
		///
		/// ====================================================================
		public TranslationService()
		{
		}

		#endregion

		#region Properties

		/// <summary>
		/// Set from outside the class; CreateUnitOfWork expects its PersistSession to be non-null
		/// before any translation lookup runs.
		/// </summary>
		internal DatabaseSessionHolder DatabaseSessionHolder
		{
			get { return databaseSessionHolder; }
			set { databaseSessionHolder = value; }			
		}

		/// <summary>
		/// Must be assigned before EnsurePrerequisites is called, which Initialize and
		/// InitializeDefault always do.
		/// </summary>
		internal TranslationDataImporter TranslationDataImporter
		{
			get { return translationDataImporter; }
			set { translationDataImporter = value; }
		}

		public IClockTicker ClockTicker
		{
			get { return clockTicker; } 
			set { clockTicker = value; }
		}
		#endregion

		/// ---------------------------------------------------------------------
		/// <summary>
		/// Validates the name of the culture that has been provided to the
		/// service to ensure that the culture can be instantiated.
		/// </summary>
		/// 
		/// <param name="cultureName">the name of the culture being validated</param>
		/// <returns>true if the name is a valid culture</returns>
		///
		/// ---------------------------------------------------------------------	
		bool IsCultureNameValid(string cultureName)
		{
			// The rule reads the culture name through the delegate, so it sees the captured
			// argument rather than a copy made here.
			var rule = new CultureNameMustBeValid(
				"cultureName",
				this,
				delegate() { return cultureName; });

			// The function returns true when the rule is NOT broken.
			return !rule.IsBroken;
		}

		/// --------------------------------------------------------------------
		/// <summary>
		/// Ensures that the rows necessary for the correct functioning of the
		/// translation service exist in the database. If they don't exist,
		/// they get added.
		/// </summary>
		/// 
		/// --------------------------------------------------------------------	
		internal virtual void EnsurePrerequisites()
		{
			log.Debug("Ensuring initial translation data exists in the database.");
			TranslationDataImporter.EnsureInitialTranslationDataExists();
		}

		/// ---------------------------------------------------------------------
		/// <summary>
		/// Returns a list of translation tables, one for each available culture.
		/// </summary>
		/// 
		/// <returns>the list of translation tables</returns>
		///
		/// ---------------------------------------------------------------------	
		internal virtual List<ITranslationTable> GetAllTranslationTables()
		{
			// The unit of work is only read from and is discarded at the end, so nothing loaded
			// here is ever saved.
			var unitOfWork = CreateUnitOfWork();
			var dataRepository = CreateTranslationDataRepository(unitOfWork);

			// Get a list of translationTables no matter where they come from.
			var tables = new Dictionary<string, ITranslationTable>();
			// Several data sources can hold tables for the same culture; they are merged into the
			// first table seen for that name, so later sources extend it instead of replacing it.
			foreach (var data in dataRepository.GetAll())
			{
				Contract.Assert(data != null);
				// Empty data sources add no tables and are skipped.
				if (data.IsEmpty)
				{
					continue;
				}

				foreach (ITranslationTable translationTable in data.TranslationTables)
				{
					Contract.Assert(translationTable != null);

					// Keys are compared case-sensitively here, so "en" and "EN" stay separate
					// entries; the case-insensitive matching happens later in
					// InitializeForCulture.
					if (tables.ContainsKey(translationTable.CultureName))
					{
						tables[translationTable.CultureName].AddTranslationTable(translationTable);
					}
					else
					{
						tables.Add(translationTable.CultureName, translationTable);
					}
				}
			}
			unitOfWork.Discard();
			// The result is a new list, so callers can change it without touching the dictionary.
			var tablesCopy = new ITranslationTable[tables.Values.Count];
			tables.Values.CopyTo(tablesCopy, 0);
			return new List<ITranslationTable>(tablesCopy);
		}

		/// ---------------------------------------------------------------------
		/// <summary>
		/// Initializes the translation service to the specified culture. 
		/// </summary>
		/// 
		/// <param name="cultureName">the name of the culture</param>
		///
		/// ---------------------------------------------------------------------	
		void InitializeForCulture(string cultureName)
		{
			// Callers must hold locker; this replaces the shared translationTable field.
			Contract.Requires(!string.IsNullOrEmpty(cultureName));

			translationTable = new TranslationTable(cultureName);
			// English is always loaded alongside the requested culture so it can stand in when the
			// requested one has no rows.
			TranslationTable defaultTable = new TranslationTable("en"); // fallback table for English

			// Populate the table with the translation records
			foreach (ITranslationTable table in GetAllTranslationTables())
			{
				Contract.Assert(table != null);
				// Matching ignores case, so tables stored as "FR" and "fr" are both merged into a
				// request for "fr".
				if (string.Compare(table.CultureName, cultureName, /*ignoreCase*/ true, System.Globalization.CultureInfo.InvariantCulture) == 0)
				{
					translationTable.AddTranslationTable(table);
				}
				// Not an else branch: when the requested culture is "en", the same table feeds
				// both the requested and the fallback table.
				if (string.Compare(table.CultureName, defaultTable.CultureName, /*ignoreCase*/ true, System.Globalization.CultureInfo.InvariantCulture) == 0)
				{
					defaultTable.AddTranslationTable(table);
				}
			}

			// The fallback is applied only when the requested culture has no rows at all, never
			// for a single missing token.
			if (translationTable.IsEmpty)
			{
				log.WarnFormat("Failed to initialize translations for culture {0}. Falling back to {1}.", cultureName, defaultTable.CultureName);
				translationTable = defaultTable;
			}

			// After the fallback this can only still be empty if English also has no rows, so an
			// exception is the only outcome left.
			if (translationTable.IsEmpty)
			{
				throw new GeneralException(String.Format("Failed to initialise the requested culture {0} AND the fallback culture {1}.", cultureName, defaultTable.CultureName));
			}
			// Set only after a non-empty table is in place, so InitializeLazily never treats a
			// failed load as initialised.
			initialised = true;
		}

		/// ---------------------------------------------------------------------
		/// <summary>
		/// Initializes the translation service to the default culture if it is
		/// not already initialized. 
		/// </summary>
		///
		/// ---------------------------------------------------------------------	
		void InitializeLazily()
		{
			// Takes locker before checking the flag, so concurrent first callers run the default
			// initialisation only once.
			lock (locker)
			{
				if (!initialised)
				{
					InitializeDefault();
				}
			}
			Contract.Assert(initialised);
		}

		/// ---------------------------------------------------------------------
		/// <summary>
		/// Initializes the translation service to the specified culture.
		/// </summary>
		/// 
		/// <param name="cultureName">the name of the culture</param>
		/// 
		/// ---------------------------------------------------------------------	
		public void Initialize(string cultureName)
		{			
			Contract.Requires(!string.IsNullOrEmpty(cultureName));			

			// The culture name is validated before the lock is taken, so a bad name never replaces
			// the current table.
			if (!IsCultureNameValid(cultureName))
			{
				var exceptionMessage = string.Format("The string {0} is not a valid culture name.", cultureName);
				log.Error(exceptionMessage);
				throw new GeneralException(exceptionMessage);
			}

			log.DebugFormat("Initializing the translation service for the culture '{0}'.", cultureName);

			lock (locker)
			{
				// EnsurePrerequisites runs first so the translation rows exist in the database
				// before tables are loaded for the culture.
				EnsurePrerequisites();
				InitializeForCulture(cultureName);
			}
			Contract.Ensures(translationTable != null);
			Contract.Ensures(!translationTable.IsEmpty);
		}

		/// ---------------------------------------------------------------------
		/// <summary>
		/// Initializes the translation service to the default culture.
		/// </summary>
		///
		/// ---------------------------------------------------------------------	
		public void InitializeDefault()
		{
			log.Debug("Initializing the translation service for the default culture.");
					
			lock (locker)
			{
				EnsurePrerequisites();

				// DefaultCultureName calls SupportedCultures, which takes locker again; this works
				// because a monitor in .NET is re-entrant for the same thread.
				InitializeForCulture(DefaultCultureName);
			}
			Contract.Ensures(translationTable != null);
			Contract.Ensures(!translationTable.IsEmpty);
		}

		/// ---------------------------------------------------------------------
		/// <summary>
		/// Reloads the translation service using the current culture.
		/// </summary>
		/// 
		/// ---------------------------------------------------------------------	
		public void Reinitialize()
		{
			// CultureName initialises lazily, so calling this before any initialisation loads the
			// default culture and then reloads it.
			SwitchCulture(this.CultureName);
		}

		/// ---------------------------------------------------------------------
		/// <summary>
		/// Switches how translations are done to use the translation table for
		/// the specified culture (if it can be found).
		/// </summary>
		/// 
		/// <param name="cultureName">the name of the culture</param>
		///
		/// ---------------------------------------------------------------------	
		public void SwitchCulture(string cultureName)
		{
			Contract.Requires(!String.IsNullOrEmpty(cultureName));

			if (!IsCultureNameValid(cultureName))
			{
				var exceptionMessage = string.Format("Error attempting to switch to an invalid culture {0}.", cultureName);
				log.Error(exceptionMessage);
				throw new GeneralException(exceptionMessage);
			}

			// This comparison is case-sensitive, so "FR" against a loaded "fr" is logged as a
			// switch even though the same tables are loaded.
			if (this.CultureName == cultureName)
			{
				log.InfoFormat("Reloading culture {0}.", this.CultureName);
			}
			else
			{
				log.InfoFormat("Switching culture from {0} to {1}.", this.CultureName, cultureName);
			}

			lock (locker)
			{
				translationTable = null;
				InitializeForCulture(cultureName);
			}
			Contract.Ensures(translationTable != null);
			Contract.Ensures(!translationTable.IsEmpty);
		}

		/// ---------------------------------------------------------------------
		/// <summary>
		/// Gets a list of all the locales supported by the translation service.
		/// </summary>
		/// 
		/// <returns>a StringCollection object containing the list of supported locales</returns>
		///
		/// ---------------------------------------------------------------------	
		public IStringCollection SupportedCultures
		{
			get
			{
				IStringCollection returnValue = null;
				lock (locker)
				{
					List<ITranslationTable> allTranslationTables = GetAllTranslationTables();
					List<string> locales = new List<string>();
					// Names are lower-cased and de-duplicated, so "en-US" and "EN-us" appear once
					// as "en-us".
					foreach (string locale in allTranslationTables.ConvertAll<string>
						(
							delegate(ITranslationTable match) { return match.CultureName.ToLower(); }
						))
					{
						if (!locales.Contains(locale)) locales.Add(locale);
					}
					returnValue = new StringCollection(locales);
				}
				return returnValue;
			}
		}

		/// ---------------------------------------------------------------------
		/// <summary>
		/// Gets the name of the culture currently being used by the translation
		/// service.
		/// </summary>
		/// 
		/// ---------------------------------------------------------------------	
		public string CultureName
		{
			get
			{
				InitializeLazily();
				var returnValue = translationTable.CultureName;
				Contract.Ensures(!string.IsNullOrEmpty(returnValue));
				return returnValue;
			}
		}

		/// ---------------------------------------------------------------------
		/// <summary>
		/// Identifies the default culture based upon the current culture. If
		/// that culture isn't supported by the translation service, only its
		/// primary language subtag is used.
		/// </summary>
		///
		/// ---------------------------------------------------------------------	
		virtual public string DefaultCultureName
		{
			get
			{
				// Default culture is the customer local as named in the SMC.
				var returnValue = System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag.ToLower(System.Globalization.CultureInfo.InvariantCulture);

				// If not supported, drop the region subtag (e.g. fr-FR  =>  fr )
				if (!SupportedCultures.Contains(returnValue))
				{
					// Keeps only the primary language subtag, e.g. "pt-br" becomes "pt"; the
					// result is not checked again against SupportedCultures.
					returnValue = returnValue.Split(new char[] { '-' })[0];
				}
				// The invariant culture (Mono's under the C locale) has no tag: the fallback culture
				// of InitializeForCulture stands in.
				if (returnValue.Length == 0)
				{
					returnValue = "en";
				}
				Contract.Ensures(!string.IsNullOrEmpty(returnValue));
				return returnValue;
			}
		}

		/// <summary>
		/// A placeholder is "%%" for a literal percent, "%" followed by digits such as "%12", or a
		/// braced name such as "%{host}"; a braced name cannot contain "}".
		/// </summary>
		static Regex RenderingRegex = new Regex(
			@"(?:%(?:(?<EscapedDelimiter>%)|(?<NumericKey>[0-9]+)|\{(?<BraceDelimitedKey>[^\}]+)\}))",
			RegexOptions.Multiline | RegexOptions.CultureInvariant);

		/// ---------------------------------------------------------------------
		/// <summary>
		/// Gets a translation from the translationTable that corresponds to the
		/// specified token and group.
		/// </summary>
		/// 
		/// <param name="token">the token to look up</param>
		/// <param name="group">the group to look up</param>
		/// <returns>the translation matching both the specified token and group</returns>
		/// 
		/// ---------------------------------------------------------------------	
		public string Translate(string token, string group, string valueType)
		{
			Contract.Requires(!String.IsNullOrEmpty(token), "Token empty.");
			Contract.Requires(!String.IsNullOrEmpty(group), "Group empty.");
			InitializeLazily();
			// A null or empty value type is looked up as "none".
			if (String.IsNullOrEmpty(valueType)) valueType = "none";
			string returnValue;
			lock (locker)
			{
				Contract.Assert(translationTable != null);
				returnValue = translationTable.GetTranslationValue(token, group, valueType);
				Contract.Ensures(returnValue != null);
				return returnValue;
			}
		}

		/// ---------------------------------------------------------------------
		/// <summary>
		/// Gets a collection of all translations that correspond to the specified
		/// group.
		/// </summary>
		/// 
		/// <param name="group">the group to look up</param>
		/// <returns>a dictionary of all the tokens and translations that correspond to the specified group</returns>
		/// 
		/// ---------------------------------------------------------------------	
		public IStringDictionary TranslateGroup(string group, string valueType)
		{
			Contract.Requires(!String.IsNullOrEmpty(group));

			InitializeLazily();
			if (String.IsNullOrEmpty(valueType)) valueType = "none";
			var tokens = new List<string>();
			string token;
			string translation;
			lock (locker)
			{
				Contract.Assert(translationTable != null);
				// Tokens are copied inside the lock and translated afterwards, so each Translate
				// call takes locker again on its own.
				foreach (string item in (System.Collections.IEnumerable) translationTable.GetTranslationTokens(group, valueType))
				{
					token = (string) item;
					Contract.Assert(!String.IsNullOrEmpty(token));
					tokens.Add(token);
				}
			}

			var returnValue = new StringDictionary();

			Contract.Assert(tokens != null);
			foreach (string tok in tokens)
			{
				token = tok;
				translation = Translate(token, group, valueType);
				Contract.Assert(translation != null);
				returnValue.Add(token, translation);
			}
			Contract.Ensures(returnValue != null);

			return returnValue;
		}

		/// ---------------------------------------------------------------------
		/// <summary>
		/// Renders the message identified by the token and group, using the
		/// serialized inserts.
		/// </summary>
		/// <param name="token">the token to look up</param>
		/// <param name="group">the group to look up</param>
		/// <param name="valueType">the value type of the translation</param>
		/// <param name="serializedInsertsDictionary">the serialized inserts</param>
		/// <returns>the rendered message</returns>
		/// 
		/// ---------------------------------------------------------------------	
		public string RenderMessage(string token, string group, string valueType, string serializedInsertsDictionary)
		{
			Contract.Requires(!String.IsNullOrEmpty(token));
			Contract.Requires(!String.IsNullOrEmpty(group));
			Contract.Requires(!String.IsNullOrEmpty(serializedInsertsDictionary));

			InitializeLazily();

			TranslatableEntity translatable = new TranslatableEntity(token, group);
			// Inserts are read from the serialized string before rendering; the required non-empty
			// string means a message without inserts cannot come through this method.
			translatable.Inserts.Deserialize(serializedInsertsDictionary);

			return Render(translatable, valueType);
		}

		/// ---------------------------------------------------------------------
		/// <summary>
		/// Translates the translatable and replaces its insert placeholders
		/// with the insert values.
		/// </summary>
		/// <param name="translatable">the translatable to render</param>
		/// <param name="valueType">the value type of the translation</param>
		/// <returns>the rendered text</returns>
		/// 
		/// ---------------------------------------------------------------------	
		public string Render(ITranslatable translatable, string valueType)
		{
			Contract.Requires(translatable != null);

			log.DebugFormat("Rendering: {0} {1} {2}", translatable.Token, translatable.Group, valueType ?? "(null)");
			InitializeLazily();

			string translated = Translate(translatable.Token, translatable.Group, valueType);
			Contract.Assert(translated != null);

			// Since the renderer copes with an empty translation string, short-cut the processing
			if (0 == translated.Length)
			{
				return string.Empty;
			}

			Contract.Requires(translatable.Inserts != null);
			Contract.Requires(translatable.Inserts.Keys != null);
			string returnValue = translated;
			// With no inserts the text is returned unchanged, including any "%%" sequences,
			// because they are unescaped only inside the replacement below.
			if (translatable.Inserts.Count > 0)
			{
				returnValue = RenderingRegex.Replace(
					returnValue,
					delegate(Match match)
					{
						Contract.Assert(match != null);
						// A placeholder whose key has no insert is left in the output as written,
						// e.g. "%3" stays "%3".
						string replacement = match.Value;
						// Group 0 is the whole match and has no name of its own, so the loop moves
						// on to the named groups.
						for (int groupNumber = 0; groupNumber < match.Groups.Count; groupNumber++)
						{
							var matchGroup = match.Groups[groupNumber];
							if (matchGroup.Success)
							{
								string groupName = RenderingRegex.GroupNameFromNumber(groupNumber);
								if (groupName == "EscapedDelimiter")
								{
									replacement = "%";
									break;
								}
								if (groupName == "NumericKey" || groupName == "BraceDelimitedKey")
								{
									string translatableKey = matchGroup.Value;
									if (translatable.Inserts.ContainsKey(translatableKey))
									{
										replacement = translatable.Inserts.ItemAt(translatableKey);
										// translate the value if it is a valid TranslatableEntity, otherwise leave the value unchanged
										TranslatableEntity translatableEntity;
										// An insert value that parses as a translatable entity is
										// translated in turn, but only one level deep;
										// placeholders in that translation are not expanded.
										if (TranslatableEntity.TryParse(replacement, out translatableEntity))
										{
											replacement = this.Translate(translatableEntity.Token, translatableEntity.Group, valueType);
										}
									}
									break;
								}
							}
						}
						Contract.Ensures(replacement != null);
						return replacement;
					});
				Contract.Ensures(!String.IsNullOrEmpty(returnValue));
			}
			return returnValue;
		}

		/// ---------------------------------------------------------------------
		/// <summary>
		/// Creates a unit of work.
		/// </summary>
		/// 
		/// <returns>A unit of work</returns>
		/// 
		/// ---------------------------------------------------------------------	
		public IUnitOfWork CreateUnitOfWork()
		{
			Contract.Assert(DatabaseSessionHolder.PersistSession != null);
			return new Evtenia.Management.Services.DomainInfrastructure.UnitOfWork(this.DatabaseSessionHolder);
		}

		/// ---------------------------------------------------------------------
		/// <summary>
		/// Creates a translation data repository.
		/// </summary>
		/// 
		/// <param name="unitOfWork">The unit of work</param>
		/// <returns>A translation data repository</returns>
		/// 
		/// ---------------------------------------------------------------------	
		public ITranslationDataRepository CreateTranslationDataRepository(IUnitOfWork unitOfWork)
		{
			Contract.Requires(unitOfWork != null);
			return new TranslationDataRepository(unitOfWork, this);
		}

		#region Private attributes

		/// <summary>
		/// A boolean flag that indicates whether the translationTable has been initialised from the
		/// database.
		/// </summary>
		private readonly object locker = new object();
		bool initialised = false;
		TranslationTable translationTable = null;
		/// <summary>
		/// A static instance of the logging mechanism.
		/// </summary>
		static ILog log = LogManager.GetLogger(typeof(TranslationService));
		private DatabaseSessionHolder databaseSessionHolder;
		private TranslationDataImporter translationDataImporter;
		private IClockTicker clockTicker;

		#endregion
	}
}
