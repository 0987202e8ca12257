/*
 * Declares COM-visible contracts for translation data: a named, namespaced domain object holding
 * translation tables found by culture name, a repository that stores and finds these objects, and
 * a service with a current and a default culture that turns a token, group and value type into
 * text. The service also creates a unit of work and a repository that takes one. Only signatures
 * are given here, so callers depend on these shapes and not on any one implementation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Evtenia.Management;
using Evtenia.Management.DomainInfrastructure;
using Evtenia.Management.Collections;

namespace Evtenia.Management.Common {
    /// <summary>
    /// Interface for the TranslationData domain object
    /// </summary>
    [Guid("E39DD4FD-E8D6-463f-BD28-A9FA1CAD28EE")]
    [ComVisible(true)]
	public interface ITranslationData : IDomainObject {
		string Name {
			get;
		}
		string NameSpace {
			get;
		}
		/// <summary>
		/// Tables are looked up by a culture name string, not by position or identifier.
		/// </summary>
		ITranslationTable GetTranslationTable(string cultureNameArg);
		void AddTranslationTable(ITranslationTable translationTableArg);
		void RemoveTranslationTable(ITranslationTable translationTableArg);
		void RemoveAllTranslationTables();
		IEnumerable TranslationTables {
			get;
		}
		bool IsEmpty {
			get;
		}
		bool IsCultureAvailable(string cultureNameArg);
	}
	
    /// <summary>
    /// Interface for the Translation project repository.
    /// </summary>
    [Guid("9F965AE5-600A-4120-AD2E-42B782C1BF2B")]
    [ComVisible(true)]
	public interface ITranslationDataRepository : IRepository<ITranslationData>, IBulkRepository<ITranslationData> {
		void Add(ITranslationData objArg);
		void Delete(ITranslationData objArg);
		void Discard(ITranslationData objArg);
		ITranslationData GetById(int idArg);
		/// <summary>
		/// Finds an object by its name string, as an alternative to the integer identifier that
		/// GetById takes.
		/// </summary>
		ITranslationData GetTranslationData(string nameArg);
	}
	
    /// <summary>
    /// Interface for the TranslationService component.
    /// </summary>
    [Guid("B31F6183-05A5-40b9-BB97-FAB7AC04D9B7")]
    [ComVisible(true)]
	public interface ITranslationService {
		void Initialize(string cultureNameArg);
		void InitializeDefault();
		void Reinitialize();
		void SwitchCulture(string cultureNameArg);
		string CultureName {
			get;
		}
		string DefaultCultureName {
			get;
		}
		IStringCollection SupportedCultures {
			get;
		}

        string Translate(string tokenArg, string groupArg, string valueTypeArg);
        IStringDictionary TranslateGroup(string groupArg, string valueTypeArg);
        /// <summary>
        /// The inserts arrive as one serialized string standing for a dictionary, not as a
        /// collection object.
        /// </summary>
        string RenderMessage(string tokenArg, string groupArg, string valueTypeArg, string serializedInsertsDictionaryArg);
        string Render(ITranslatable translatableArg, string valueTypeArg);
       
        IUnitOfWork CreateUnitOfWork();
		/// <summary>
		/// Needs a unit of work, such as one from CreateUnitOfWork, so that call has to come first.
		/// </summary>
		ITranslationDataRepository CreateTranslationDataRepository(IUnitOfWork unitOfWorkArg);
		IClockTicker ClockTicker {
			get;
		}
	}
	
    /// <summary>
    /// Interface for the TranslationTable domain object. 
    /// </summary>
    [Guid("DF4B7FB7-1D5D-4c3a-A49E-0517C7C76E12")]
    [ComVisible(true)]
	public interface ITranslationTable : IValueObject {
		string CultureName {
			set; 
			get;
		}
		void AddTranslation(ITranslation translationArg);
		void RemoveTranslation(ITranslation translationArg);
		/// <summary>
		/// Takes a whole other table, where AddTranslation takes a single entry.
		/// </summary>
		void AddTranslationTable(ITranslationTable anotherArg);
		IEnumerable AllTranslations {
			get;
		}
		/// <summary>
		/// Filters by both group and value type, the same pair that the service's Translate and
		/// TranslateGroup take.
		/// </summary>
		IEnumerable GetTranslations(string groupArg, string valueTypeArg);
		IStringCollection GetTranslationTokens(string groupArg, string valueTypeArg);
		string GetTranslationValue(string tokenArg, string groupArg, string valueTypeArg);
		bool IsEmpty {
			get;
		}
	}

}
