using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Linq;
using System.Reflection;
using Evtenia.Management.Auditing;
using Evtenia.Management.Common;
using Evtenia.Management.DataControl.Dali;
using Evtenia.Management.DynamicData;
using Evtenia.Management.Protocol.DataControl;
using Evtenia.Management.Protocol.DynamicData;
using Evtenia.Management.Protocol.Parser;
using Evtenia.Management.Session;
using log4net;
using Exception = System.Exception;

namespace Evtenia.Management.DataControl
{
	/// <summary>
	/// Represents the root object for the data control business object layer.
	/// </summary>
	public class DataControlService : IDataControlService, ILocalisation, IUserSessionAware
	{
		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="DataControlService"/> class.
		/// </summary>
		/// <param name="daoFactoryHolder"> instance of a <see cref="IDaoFactoryHolder{IDaoFactory}"/> </param>
		/// <param name="dynamicDataService"> instance of a <see cref="Evtenia.Management.DynamicData.IService"/> </param>
        public DataControlService(IDaoFactoryHolder<IDaoFactory> daoFactoryHolder, Evtenia.Management.DynamicData.IService dynamicDataService)
            : this(daoFactoryHolder, dynamicDataService, null)
        {
        }

		/// <summary>
		/// Initializes a new instance of the <see cref="DataControlService"/> class.
		/// </summary>
		/// <param name="daoFactoryHolder"> instance of a <see cref="IDaoFactoryHolder{IDaoFactory}"/> </param>
		/// <param name="dynamicDataService"> instance of a <see cref="Evtenia.Management.DynamicData.IService"/> </param>
		/// <param name="syntaxChecker"> instance of a <see cref="ExpressionCheckerLib.ISyntaxChecker"/> </param>
		/// <exception cref="System.ArgumentNullException"> thrown if any argument is null. </exception>
        public DataControlService(IDaoFactoryHolder<IDaoFactory> daoFactoryHolder, Evtenia.Management.DynamicData.IService dynamicDataService, ExpressionCheckerLib.ISyntaxChecker syntaxChecker)
        {
			// The contract checks run after this log call, so a debug entry is written even when
			// construction then fails on a null argument.
			m_log.Debug("DataControlService");
			Contract.Requires(daoFactoryHolder != null, "parameter daoFactoryHolder must be valid");
			Contract.Requires(dynamicDataService != null, "parameter dynamicDataService must be valid");

            // The factory is read once here; the lazy DAO properties below all draw from this
            // instance, so every DAO shares its persist session.
            m_daoFactory = daoFactoryHolder.DaoFactory;

            // The session is built over the factory's persist session and given a back reference
            // to this service, so objects created through any sub-service land in the same editing
            // session.
            m_session = new Evtenia.Management.Session.Session(m_daoFactory.PersistSession);
            m_session.Service = this;

            m_dynamicDataService = dynamicDataService;
            // A null checker is allowed here; the SyntaxChecker property creates a default one on
            // first use.
            m_syntaxChecker = syntaxChecker;

        }

		#endregion

		#region Members

		/// <summary>
		/// Adds the policy names of every modified object of type T in the session. The dictionary
		/// is used as a sorted set, so a name reached through several objects appears once and the
		/// values stay null.
		/// </summary>
		private void InsertAffectedPolicyNames<T>(SortedDictionary<string, string> policies, GetPolicyNames getPolicyNames)
			where T : class, IPersistentObject
		{
			foreach (T persistentObject in m_session.GetAll<T>())
			{
				if (persistentObject.Modified)
				{
					foreach (string policyName in getPolicyNames(persistentObject))
					{
						policies[policyName] = null;
					}
				}
			}
		}

		internal DynamicDataProxy DynamicData
		{
			get
			{
				if (m_dynamicData == null)
				{
					// The proxy captures the language at first use; setting Language afterwards
					// does not change the proxy already built, so localised names keep the earlier
					// language.
					m_dynamicData = new DynamicDataProxy(m_dynamicDataService, m_language);
				}
				return m_dynamicData;
			}
		}

		internal IContentConditionDao ContentConditionDao
		{
			get
			{
				if (m_contentConditionDao == null)
				{
					m_contentConditionDao = m_daoFactory.ContentConditionDao;
				}
				return m_contentConditionDao;
			}
		}

		internal IRuleDao RuleDao
		{
			get
			{
				if (m_ruleDao == null)
				{
					m_ruleDao = m_daoFactory.RuleDao;
				}
				return m_ruleDao;
			}
		}

		internal IRuleCCLDao RuleCcDao
		{
			get
			{
				if (m_ruleCcDao == null)
				{
					m_ruleCcDao = m_daoFactory.RuleCCLDao;
				}
				return m_ruleCcDao;
			}
		}

		internal IDataControlPolicyDao PolicyDao
		{
			get
			{
				if (m_policyDao == null)
				{
					m_policyDao = m_daoFactory.DataControlPolicyDao;
				}
				return m_policyDao;
			}
		}

		#endregion

		#region IDataControlService Members

		/// <summary>
		/// Gets the content condition service.
		/// </summary>
		/// <value>The content condition service.</value>
		public IContentConditionService ContentConditionService
		{
			get
			{
				if (m_contentConditionService == null)
				{
					// Built on first access, and the built-in content conditions are imported from
					// resources at that moment, so the import runs once per service instance. The
					// import comes first, so the service's first load already holds them.
					m_dynamicDataService.ImportContentConditionsFromResource();
					m_contentConditionService = new ContentConditionService(DynamicData, SyntaxChecker, m_session,
					                                                        ContentConditionDao);
				}
				return m_contentConditionService;
			}
		}

		/// <summary>
		/// Gets the rule service.
		/// </summary>
		/// <value>The rule service.</value>
		public IRuleService RuleService
		{
			get
			{
				if (m_ruleService == null)
				{
					// The rule import from resources uses the current Language, so Language should
					// be set before RuleService is first read. The import comes first, so the
					// service's rule list already holds the imported rules.
					m_dynamicDataService.ImportRulesFromResource(Language);
					m_ruleService = new RuleService(DynamicData, m_session, RuleDao, RuleCcDao, ContentConditionDao, SyntaxChecker);
				}
				return m_ruleService;
			}
		}

		/// <summary>
		/// Gets the data control policy service.
		/// </summary>
		/// <value>The data control policy service.</value>
		public IDataControlPolicyService DataControlPolicyService
		{
			get
			{
				if (m_dataControlPolicyService == null)
				{
					m_dataControlPolicyService = new DataControlPolicyService(DynamicData, m_session, PolicyDao, RuleDao,
					                                                          RuleCcDao, ContentConditionDao, SyntaxChecker);
				}
				return m_dataControlPolicyService;
			}
		}

		/// <summary>
		/// Gets the session.
		/// </summary>
		/// <value>The session.</value>
	    public Evtenia.Management.Session.ISession Session
	    {
			get { return m_session; }	    	
	    }

	    /// <summary>
		/// Gets the names of the affected policies.
		/// </summary>
		/// <returns>contains a list of policy names</returns>
		public string[] GetAffectedPolicyNames()
		{
			// Sorted by ordinal-free default string comparison; the returned array is therefore in
			// sorted order with no duplicates, and empty when nothing in the session is modified.
			var policies = new SortedDictionary<string, string>();
			InsertAffectedPolicyNames<PersistentPredefinedContentCondition>(policies,
			                                                                delegate(object o)
			                                                                	{
			                                                                		return
			                                                                			((PersistentPredefinedContentCondition) o).
			                                                                				GetPolicyNames();
			                                                                	});
			InsertAffectedPolicyNames<PersistentCustomContentCondition>(policies,
			                                                            delegate(object o)
			                                                            	{ return ((PersistentCustomContentCondition) o).GetPolicyNames(); });
			InsertAffectedPolicyNames<PersistentContentRule>(policies,
			                                                 delegate(object o) { return ((PersistentContentRule) o).GetPolicyNames(); });
			InsertAffectedPolicyNames<PersistentFileRule>(policies,
			                                              delegate(object o) { return ((PersistentFileRule) o).GetPolicyNames(); });
			// A modified policy counts as affected under its own name, alongside policies reached
			// through modified conditions and rules.
			InsertAffectedPolicyNames<PersistentDataControlPolicy>(policies,
			                                                       delegate(object o)
			                                                       	{ return new string[] {((PersistentDataControlPolicy) o).Name}; });

			return new List<string>(policies.Keys).ToArray();
		}

		/// <summary>
		/// Deserializes the specified content conditions.
		/// </summary>
		/// <param name="xmlArg">The XML document.</param>
		/// <returns>
		/// contains a <see cref="ICustomContentConditionCollection"/>
		/// </returns>
		/// <exception cref="System.ArgumentNullException">thrown if argument is null</exception>
		public ICustomContentConditionCollection ImportContentCondition(string xmlArg)
		{
			try
			{
				var scribe = new ContentConditionScribe();
				contentConditions xmlContentConditions = scribe.FromXml(xmlArg);
				return
					Assembler.CreateContentConditions(xmlContentConditions.contentCondition, DynamicData,
					                                  SyntaxChecker);
			}
			catch (Exception ex)
			{
				// Every public entry point logs and rethrows unchanged, so callers still see the
				// original exception type.
				m_log.Warn("Caught exception at method " + MethodBase.GetCurrentMethod().Name, ex);
				throw;
			}
		}

		/// <summary>
		/// This method assumes a surrogate custom content condition inside the current ISession, ready for serialization. 
		/// The surrogate is queried for a name match with a persistent content condition inside the current session. 
		/// If there is a name match, depending on the option value the either the matching content condition is 
		/// overwritten with the surrogate or an exception is thrown.
		/// Otherwise a new persistent custom content condition is added to the session and the surrogte content condition
		/// is copied into it. The new persitent object, which may be the existing content condition that matches name 
		/// or a new content condition is returned to caller.
		/// </summary>
		/// <param name="ccSurrogateArg"> is a surrogate <see cref="ICustomContentCondition"/>, not in a session, which is to be copied into the current session</param>
		/// <param name="optionArg"> is a <see cref="ImportOption"/> that specifies how to import in the case of a name match.</param>
		/// <returns>is the resulting <see cref="ICustomContentCondition"/> which is in the current session </returns>
		/// <exception cref="DuplicateNameException">thrown if name match and option value ImportOption.NoOverwrite</exception>
		public ICustomContentCondition ImportContentConditionToSession(ICustomContentCondition ccSurrogateArg, ImportOption optionArg)
		{
            try
            {
                if (ccSurrogateArg == null)
                {
                    throw new ArgumentNullException("ccSurrogateArg");
                }

                try
                {
                    // A name miss is signalled by UnknownNameException, which sends control to the
                    // create branch below; a hit falls through to the overwrite or duplicate
                    // checks.
                    IContentCondition contentCondition = ContentConditionService.GetContentCondition(ccSurrogateArg.Name);
                    var ccCustom = contentCondition as ICustomContentCondition;
                    // A predefined condition with the same name is never overwritten, whatever the
                    // option.
                    if (ccCustom == null)
                    {
                        throw new DuplicateNameException("Predefined content condition with name, " + ccSurrogateArg.Name + " , already exists.");
                    }

                    if (optionArg == ImportOption.Overwrite)
                    {
                        ccCustom.Set(ccSurrogateArg);
                        return ccCustom;
                    }
                    // Reached for a custom condition match when the option is not Overwrite.
                    throw new DuplicateNameException("Content condition with name, " + ccSurrogateArg.Name + ", already exists.");
                }
                catch (UnknownNameException)
                {
                    // The new condition is created inside the session before the surrogate is
                    // copied into it.
                    ICustomContentCondition persistentCc = ContentConditionService.CreateContentCondition();
                    persistentCc.Set(ccSurrogateArg);
                    return persistentCc;
                }

            }
            catch (Exception ex)
            {
                m_log.Warn("Caught exception at method " + MethodBase.GetCurrentMethod().Name, ex);
                throw;
            }
        }

		/// <summary>
		/// Deserializes the specified rules.
		/// </summary>
		/// <param name="xmlArg">The XML document.</param>
		/// <returns>is a <see cref="IImportRuleResult"/>.</returns>
		/// <exception cref="System.ArgumentNullException">thrown if argument is null</exception>
		public IImportRuleResult ImportRule(string xmlArg)
		{
			try
			{
				var scribe = new RuleScribe();
				rules xmlRules = scribe.FromXml(xmlArg);

				IRuleCollection ruleCollection = Assembler.CreateRules(DynamicData, xmlRules, SyntaxChecker);
				// Assumes the XML has a contentConditions element; when it is absent this
				// dereference throws and the exception is logged and rethrown.
				var ccs = Assembler.CreateContentConditions(xmlRules.contentConditions.contentCondition, DynamicData,
				                                            SyntaxChecker);
				return new ImportRuleResult(ruleCollection, ccs);
			}
			catch (Exception ex)
			{
				m_log.Warn("Caught exception at method " + MethodBase.GetCurrentMethod().Name, ex);
				throw;
			}
		}


		/// <summary>
		/// This method assumes a surrogate rule inside the current ISession, ready for serialization. The surrogate is 
		/// queried for a name match with a persistent rule (content rule or file rule) inside the current session. If 
		/// there is a name match, depending on the option value the either the matching rule is overwritten with the 
		/// surrogate or an exception is thrown. Otherwise a new persistent rule of either type content rule or file
		/// rule is added to the session and the surrogte rule is copied into it. The new persitent object, which may be
		/// the existing rule that matches name or a new rule is returned to caller.
		/// </summary>
		/// <param name="ruleSurrogateArg"> is a surrogate <see cref="IRule"/>, not in a session, which is to be copied into the current session</param>
		/// <param name="optionArg"> is a <see cref="ImportOption"/> that specifies how to import in the case of a name match.</param>
		/// <returns>is the resulting persistent <see cref="IRule"/> which is in the current session </returns>
		/// <exception cref="DuplicateNameException">thrown if name match and option value ImportOption.NoOverwrite</exception>
		public IRule ImportRuleToSession(IRule ruleSurrogateArg, ImportOption optionArg)
		{
            try
            {
                var ruleSurrogate = ruleSurrogateArg as IContentRule;
                if (ruleSurrogate != null)
                {
                    return ImportContentRuleToSession(ruleSurrogate, optionArg);
                }
                var fileRuleSurrogate = ruleSurrogateArg as IFileRule;
                if(fileRuleSurrogate != null)
                {
                    return ImportFileRuleToSession(fileRuleSurrogate, optionArg);                    
                }
                // A surrogate that is neither a content rule nor a file rule imports nothing and
                // yields null rather than an exception.
                return null;
            }
            catch (Exception ex)
            {
                m_log.Warn("Caught exception at method " + MethodBase.GetCurrentMethod().Name, ex);
                throw;
            }
        }

		/// <summary>
		/// Serializes the specified content condition.
		/// </summary>
		/// <param name="contentConditionToExportArg">The content condition.</param>
		/// <returns>The XML string.</returns>
		/// <exception cref="System.ArgumentNullException">thrown if argument is null </exception>
		public string ExportContentCondition(ICustomContentCondition contentConditionToExportArg)
		{
			try
			{
				if (contentConditionToExportArg == null)
				{
					throw new ArgumentNullException("contentConditionToExportArg");
				}
				return contentConditionToExportArg.ToXml();
			}
			catch (Exception ex)
			{
				m_log.Warn("Caught exception at method " + MethodBase.GetCurrentMethod().Name, ex);
				throw;
			}
		}

		/// <summary>
		/// Serializes the specified rule.
		/// </summary>
		/// <param name="ruleToExportArg">The rule.</param>
		/// <returns>is the XML string</returns>
		/// <exception cref="System.ArgumentNullException">thrown if argument is null </exception>
		public string ExportRule(IRule ruleToExportArg)
		{
			try
			{
				if (ruleToExportArg == null)
				{
					throw new ArgumentNullException("ruleToExportArg");
				}
				var collection = new RuleCollection();
				collection.Add(ruleToExportArg);

				if (m_rulesScribe == null)
				{
					m_rulesScribe = new RuleScribe();
				}
				// A modified rule gets a fresh identifier before export, so its XML is not
				// confused with the version already saved under the old one. A rule that is not a
				// persistent object (a surrogate, an imported rule) keeps its identifier.
				var persistentRule = ruleToExportArg as IPersistentObject;
				if (persistentRule != null && persistentRule.Modified)
				{
					ruleToExportArg.NewGuid();
				}
				// Predefined conditions are left out of the export; only custom conditions travel
				// with the rule.
				return m_rulesScribe.ToXml(Assembler.CreateRulesDto(collection, TagsExport.Include, PredefinedContentConditionsExport.Exclude));
			}
			catch (Exception ex)
			{
				m_log.Warn("Caught exception at method " + MethodBase.GetCurrentMethod().Name, ex);
				throw;
			}
		}

		private ExpressionCheckerLib.ISyntaxChecker SyntaxChecker
		{
			get
			{
				if (m_syntaxChecker == null)
				{
					m_syntaxChecker = new ExpressionCheckerLib.SyntaxCheckerClass();
				}
				return m_syntaxChecker;
			}
		}

		private IContentRule ImportContentRuleToSession(IContentRule ruleSurrogateArg, ImportOption optionArg)
		{
			try
			{
				// GetRule throws UnknownNameException when the name is free; a non-null result of
				// the wrong rule type is rejected because rule names are unique across both types.
				IContentRule contentRule = RuleService.GetRule(ruleSurrogateArg.Name) as IContentRule;
				if (contentRule == null)
				{
					throw new ArgumentException("Rule with name " + ruleSurrogateArg.Name
				                            	+ " exists but not content rule, rule name must be unique across different rule types.");
				}

				if (optionArg == ImportOption.Overwrite)
				{
					SetPersistentContentRuleWithSurrogateContentRule(contentRule, ruleSurrogateArg);
					return contentRule;
				}
				throw new DuplicateNameException("Content rule with name " + ruleSurrogateArg.Name + " already exists");
			}
			catch (UnknownNameException)
			{
				IContentRule persistentRule = RuleService.CreateContentRule();
				SetPersistentContentRuleWithSurrogateContentRule(persistentRule, ruleSurrogateArg);
				return persistentRule;
			}
		}

		private IRule ImportFileRuleToSession(IFileRule ruleSurrogateArg, ImportOption optionArg)
		{
			try
			{
				IFileRule fileRule = RuleService.GetRule(ruleSurrogateArg.Name) as IFileRule;
				if (fileRule == null)
				{
					throw new ArgumentException("Rule with name " + ruleSurrogateArg.Name
				                            	+ " exists but not file rule, rule name must be unique across different rule types.");
				}

				if (optionArg == ImportOption.Overwrite)
				{
					fileRule.Set(ruleSurrogateArg);
					return fileRule;
				}
				throw new DuplicateNameException("File rule with name " + ruleSurrogateArg.Name + " already exists");
			}
			catch (UnknownNameException)
			{
				IFileRule persistentFileRule = RuleService.CreateFileRule();
				persistentFileRule.Set(ruleSurrogateArg);
				return persistentFileRule;
			}
		}


		private IContentCondition GetContentConditionForContentRuleImportToSession(IContentCondition ccSurrogateArg)
		{
			try
			{
				return ContentConditionService.GetContentCondition(ccSurrogateArg.Name);
			}
			catch (UnknownNameException)
			{
				string errString = "Content condition, " + ccSurrogateArg.Name + ", which is referenced by a content rule is missing.";
				m_log.Warn(errString);
				// A missing referenced condition aborts the whole rule import with
				// CCLMissingException; the rule may already have had its own fields set.
				throw new CCLMissingException(errString);
			}
		}

		/// <summary>
		/// The rule's condition list is rebuilt from scratch, and each surrogate condition is
		/// resolved by name to the condition already in the session, so the import must have
		/// brought referenced custom conditions in first.
		/// </summary>
		private void SetPersistentContentRuleWithSurrogateContentRule(IContentRule persistentContentRule, IContentRule surrogateContentRule)
		{
			persistentContentRule.Set(surrogateContentRule);

			persistentContentRule.ContentConditions.Clear();

			foreach (DictionaryEntry de in surrogateContentRule.ContentConditions)
			{
				IContentCondition surrogateContentCondition = (IContentCondition) de.Key;
				IContentCondition persistentContentCondition = GetContentConditionForContentRuleImportToSession(surrogateContentCondition);

				var predefined = persistentContentCondition as IPredefinedContentCondition;
				if (predefined != null)
				{
					//predefined content condition
					if (predefined.ParameterInfo != null)
					{
						// Only predefined conditions with parameters carry a quantity from the
						// surrogate's entry; others are added without one.
						persistentContentRule.ContentConditions.AddWithQuantity(predefined, (int) de.Value);
					}
					else
					{
						persistentContentRule.ContentConditions.Add(predefined);
					}
				}
				else
				{
					// custom content condition
					var customContentCondition = persistentContentCondition as ICustomContentCondition;
					if(customContentCondition != null)
					{
						persistentContentRule.ContentConditions.Add(customContentCondition);
					}
				}
			}


		}


		/// <summary>
		/// imports predefined content conditions if newer
		/// </summary>
		/// <param name="xmlArg">The XML document.</param>
		/// <param name="version">is the current version</param>
		/// <exception cref="System.ArgumentNullException">
		/// thrown if argument is null
		/// </exception>
		public void ImportPredefinedContentConditionsToSessionIfNewer(string xmlArg, ref string version)
		{
			try
			{
				var scribe = new PredefinedContentConditionsScribe();
				predefinedContentConditions xmlPredefContentConditions = scribe.FromXml(xmlArg);

				// The ref parameter is overwritten with the incoming version before the
				// comparison, so the caller sees the new version even when nothing is imported.
				string oldVersion = version;
				version = xmlPredefContentConditions.version;

				// A null stored version or the value "reset" on either side forces the import;
				// otherwise the versions are compared by their numbers, so "10" follows "9".
				if (oldVersion != null && oldVersion != "reset" && version != "reset")
				{
					if(Evtenia.Management.Version.Compare(version, oldVersion) <= 0)
					{
						return;
					}
				}

				var xmlScribe = new NonValidatingPredefinedContentConditionsScribe();
				var newDoc = new predefinedContentConditions();
				// A one-element wrapper document is reused for each condition, so every
				// condition's Configuration holds XML containing only that condition.
				newDoc.predefinedContentCondition = new Protocol.Parser.PredefinedContentCondition[1];
				if (xmlPredefContentConditions.predefinedContentCondition != null)
				{
					foreach (Protocol.Parser.PredefinedContentCondition xmlPredefinedContentCondition in
						xmlPredefContentConditions.predefinedContentCondition)
					{
						PredefinedContentCondition pcc = Assembler.CreatePredefinedContentCondition(DynamicData,
						                                                                            xmlPredefinedContentCondition) as
						                                 PredefinedContentCondition;
						newDoc.predefinedContentCondition[0] = xmlPredefinedContentCondition;
						pcc.Configuration = xmlScribe.ToXml(newDoc);


						try
						{
							IContentCondition cc = ContentConditionService.GetContentCondition(pcc.Name);
							// An existing condition of the same name is updated in place instead
							// of being replaced.
							cc.Set(pcc);
						}
						catch (UnknownNameException)
						{
							// predefined content condition does not exist yet, create it
							if (pcc != null)
							{
								var persPcc = new PersistentPredefinedContentCondition(DynamicData, m_session, ContentConditionDao);
								persPcc.Set(pcc);
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				m_log.Warn("Caught exception at method " + MethodBase.GetCurrentMethod().Name, ex);
				throw;
			}
		}

		/// <summary>
		/// Gets or sets the language.
		/// </summary>
		/// <value>The language.</value>
		public string Language
		{
			get { return m_language; }
			set { m_language = value; }
		}
		#endregion

		#region Private fields

		private delegate string[] GetPolicyNames(object o);

		private static readonly ILog m_log =
			LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Default language used until the caller sets Language.
		/// </summary>
		private string m_language = "en";
		private readonly Evtenia.Management.Session.Session m_session;
		private readonly IDaoFactory m_daoFactory;
		private readonly Evtenia.Management.DynamicData.IService m_dynamicDataService;

		private DynamicDataProxy m_dynamicData;
		private ExpressionCheckerLib.ISyntaxChecker m_syntaxChecker;
		private IContentConditionDao m_contentConditionDao;
		private IRuleDao m_ruleDao;
		private IRuleCCLDao m_ruleCcDao;
		private IDataControlPolicyDao m_policyDao;
		private IContentConditionService m_contentConditionService;
		private IDataControlPolicyService m_dataControlPolicyService;
		private RuleService m_ruleService;
		private RuleScribe m_rulesScribe;

		#endregion



		#region IDataControlService Members


		/// <summary>
		/// Gets the user session.
		/// </summary>
		/// <value>The user session.</value>
		public IUserSession UserSession
		{
			set
			{
				m_session.UserSession = value;
			}
			get 
			{
				return m_session.UserSession;
			}
		}
		#endregion
	}
}
