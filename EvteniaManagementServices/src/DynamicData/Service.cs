/*
 * Keeps four kinds of reference data (device types, file types, applications and tag categories),
 * each in a DataProvider, and imports predefined content conditions and rules into the data
 * control store. Three providers are fed when the supplemental data handler reports a changed MSDC
 * file. Content conditions and rules are parsed into an edit session of a data control service and
 * then saved or cancelled as one unit; a successful import is marked by a data source record,
 * which stops later resource imports from running again. Public entry points are synchronized on
 * the instance, and the m_importingData flag makes a load that starts while another is running
 * return at once. After newer content conditions are saved, the names of affected data control
 * policies go to the IPolicies object to be sent out.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using log4net;
using Evtenia.Management.Collections;
using Evtenia.Management.Common;
using Evtenia.Management.Common.Dali;
using Evtenia.Management.DataControl;
using Evtenia.Management.DynamicData;
using Evtenia.Management.Protocol.DynamicData;
using Evtenia.Management.Protocol.Parser;
using Evtenia.Management.Utils;

using IApplicationCategory = Evtenia.Management.DynamicData.IApplicationCategory;
using ITagCategory = Evtenia.Management.DynamicData.ITagCategory;
using Exception = System.Exception;

namespace Evtenia.Management.Services.DynamicData
{
    internal class Service : IService
    {
        private static readonly ILog m_log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Data source record whose existence means predefined content conditions were already
        /// saved; its version holds the version of the last saved content conditions.
        /// </summary>
        private const string m_contentConditionsDataSourceName = "DynamicData.ContentConditionsSaved";
        /// <summary>
        /// Data source record written after a successful rules import; ImportRulesFromResource
        /// skips its work when this record exists.
        /// </summary>
        private const string m_rulesDataSourceName = "DynamicData.RulesSaved";
        /// <summary>
        /// Value stored in both marker records; this class checks only whether the records exist.
        /// </summary>
        private const string m_savedValue = "true";

        private readonly DataProvider<DeviceTypesScribe, deviceTypes, IDeviceTypeCategory> m_deviceCategoriesProvider;
        private readonly DataProvider<FileTypesScribe, fileTypes, IFileTypeCategory> m_fileCategoriesProvider;
        private readonly DataProvider<ApplicationsScribe, applications, IApplicationCategory> m_applicationCategoriesProvider;
        /// <summary>
        /// Unlike the other three providers, this one is not registered with the supplemental data
        /// handler; LoadPredefinedContentConditions passes it the XML that it reads.
        /// </summary>
        private readonly DataProvider<PredefinedContentConditionsScribe, predefinedContentConditions, ITagCategory> m_tagCategoriesProvider;

        /// <summary>
        /// Optional injected service, set through DataControlService; while it is null,
        /// GetDataControlService builds a new service on each call.
        /// </summary>
        private IDataControlService m_dataControlService;
        private readonly IDaoFactoryHolder<IDaoFactory<IDataSourceDao>> m_daoFactoryHolder;

        /// <summary>
        /// Prefix for embedded resource names: the executing assembly's simple name followed by
        /// ".DynamicData.", so for an assembly named A the rules resource is
        /// A.DynamicData.Rules.xml.
        /// </summary>
        private static string resourceBaseName
            = new AssemblyName(Assembly.GetExecutingAssembly().FullName).Name + ".DynamicData.";

        /// <summary>
        /// Set through Policies; when it is null, affected policies are logged and not sent.
        /// </summary>
        private IPolicies m_policies;

        /// <summary>
        /// True while a content conditions or rules load is running; every load and resource import
        /// checks it and returns early, and each load clears it in its finally block.
        /// </summary>
        private bool m_importingData = false;

        /// <summary>
        /// Returns the injected service when one is set. Otherwise it builds a new
        /// DataControlService over the persist session of the DAO factory holder and passes this
        /// service in, so no state from one such instance carries over to the next call.
        /// </summary>
        private IDataControlService GetDataControlService()
        {
            return m_dataControlService
                   ?? new DataControlService(new DataControlDaoFactoryHolder(m_daoFactoryHolder.PersistSession),
                                             this);
        }

        /// <summary>
        /// Handler registered for PredefinedContentControlLists.xml; its signature matches the file
        /// change callback, and fileInfo is not used. It first imports the embedded content
        /// conditions, which does nothing once they have been saved, then loads the changed file,
        /// so the file's version is compared against stored data.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        internal void LoadPredefinedContentConditions(FileInfo fileInfo, Stream fileStream)
        {
            ImportContentConditionsFromResource();
            LoadPredefinedContentConditions(fileStream);
        }

        /// <summary>
        /// Reads the XML, passes it to the tag categories provider, then imports it into a data
        /// control session. The session is saved only when the import reports a version newer than
        /// the stored one; a save also records the new version and sends out the affected data
        /// control policies.
        /// </summary>
        private void LoadPredefinedContentConditions(Stream fileStream)
        {
            m_log.Debug("LoadPredefinedContentConditions()");
            if (m_importingData)
            {
                m_log.Debug("skipping loading of content conditions since import already in progress");
                return;
            }
            m_importingData = true;

            // Rewinding is needed because a stream such as the MemoryStream built by
            // FileDispatcher.FileReader is left at its end after writing, and ReadToEnd would
            // otherwise return an empty string. Disposing the reader also closes the stream.
            fileStream.Position = 0;

            string xmlData;
            using (var reader = new StreamReader(fileStream))
            {
                xmlData = reader.ReadToEnd();
            }

            // The tag provider receives the XML before the empty check and before any version
            // comparison, so it is updated even when the session import is skipped.
            m_tagCategoriesProvider.DataFileChanged(xmlData);

            try
            {
                if (string.IsNullOrEmpty(xmlData))
                {
                    m_log.Warn("predefined content conditions XML empty - ignoring data");
                    return;
                }

                var dataControlService = GetDataControlService();

                string loadedVersion;
                // Reads the version stored with the marker record into loadedVersion, which the
                // import is then compared against.
                DataSourceAccessor.Load(m_contentConditionsDataSourceName, out loadedVersion, m_daoFactoryHolder.DaoFactory);

                // Changes made by the import stay in this edit session until the Save or Cancel
                // below.
                dataControlService.Session.BeginEdit();
                var newVersion = loadedVersion;

                try
                {
                    // The import can change newVersion through ref; the comparison after it
                    // decides between Save and Cancel.
                    dataControlService.ImportPredefinedContentConditionsToSessionIfNewer(xmlData, ref newVersion);
                }
                catch (InvalidOperationException ex)
                {
                    m_log.Warn("error loading predefined content conditions - ignoring data", ex);
                    dataControlService.Session.Cancel();
                    return;
                }
                catch (Exception)
                {
                    dataControlService.Session.Cancel();
                    throw;
                }

                // Versions are compared by their numbers, so "10" follows "9". Only a strictly
                // greater version is saved.
                if (Version.Compare(newVersion, loadedVersion) > 0)
                {
                    // Copied into a new list before the session is saved, so removing the default
                    // policy name below does not change the service's own collection.
                    var affectedPolicies = new List<string>(dataControlService.GetAffectedPolicyNames());

                    dataControlService.Session.Save();
                    // The marker record is written after the session save, so if that save throws,
                    // the stored version stays unchanged.
                    DataSourceAccessor.Save(m_contentConditionsDataSourceName, m_savedValue, newVersion, m_daoFactoryHolder.DaoFactory);

                    m_log.Info(
                        "predefined content conditions loaded about to send out affected data control policies");

                    if (m_policies == null)
                    {
                        m_log.Warn(
                            "Policies object is null, affected policies could not be sent out to computers.");
                    }
                    else
                    {
                        if (affectedPolicies.Count == 0)
                        {
                            m_log.Warn("There are no affected policies, no policies are sent.");
                        }
                        else
                        {
                            var nameForDefaultPolicy = dataControlService.DataControlPolicyService.GetDefaultPolicy().Name;

                            // The default policy is not sent by name; it is taken out of the list
                            // and requested through the send mode instead. Example: affected {"A",
                            // "Default"} sends {"A"} with IncludeDefaultPolicy, while {"A"} alone
                            // sends {"A"} with DoNotIncludeDefaultPolicy.
                            if (affectedPolicies.Contains(nameForDefaultPolicy))
                            {
                                affectedPolicies.Remove(nameForDefaultPolicy);
                                m_policies.SendOutPolicies(PolicyType.DataControl,
                                                           new StringCollection(affectedPolicies), SendMode.IncludeDefaultPolicy);
                                m_log.Info("Affected data control policies including default policy sent.");
                            }
                            else
                            {
                                m_policies.SendOutPolicies(PolicyType.DataControl,
                                                           new StringCollection(affectedPolicies), SendMode.DoNotIncludeDefaultPolicy);
                                m_log.Info("Affected data control policies excluding default policy sent.");
                            }
                        }
                    }
                }
                else
                {
                    // An equal or older version leaves the stored data untouched.
                    dataControlService.Session.Cancel();
                    m_log.Info("predefined content conditions not loaded because version not newer");
                }
            }
            catch (Exception exception)
            {
                m_log.Warn("Caught exception in method " + MethodBase.GetCurrentMethod().Name, exception);
                throw;
            }
            finally
            {
                // Clears the guard on every exit from the try, including the early return for
                // empty XML.
                m_importingData = false;
            }
        }

        /// <summary>
        /// Parses the rules XML and sets the service language when the service supports
        /// ILocalisation. It imports the custom content conditions that come with the rules, then
        /// the rules, overwriting same-named entries, and saves the session. The five listed
        /// exception types discard the session and leave the rules marker unwritten; any other
        /// exception discards the session and is rethrown.
        /// </summary>
        private void LoadRules(Stream fileStream, string languageCode)
        {
            m_log.Debug("LoadRules()");
            if (m_importingData)
            {
                m_log.Debug("skipping loading of rules since import already in progress");
                return;
            }
            m_importingData = true;

            string xmlData;
            using (var reader = new StreamReader(fileStream))
            {
                xmlData = reader.ReadToEnd();
            }

            var dataControlService = GetDataControlService();

            // The language is set before ImportRule runs, so the import sees languageCode.
            var localisedService = dataControlService as ILocalisation;
            if (localisedService != null)
            {
                localisedService.Language = languageCode;
            }

            try
            {
                dataControlService.Session.BeginEdit();

                var importRuleResult = dataControlService.ImportRule(xmlData);

                // Content conditions go into the session before the rules that come with them.
                foreach (ICustomContentCondition customContentCondition in importRuleResult.ContentConditionCollection)
                {
                    dataControlService.ImportContentConditionToSession(customContentCondition,
                                                                       ImportOption.Overwrite);
                }

                foreach (IRule rule in importRuleResult.RuleCollection)
                {
                    dataControlService.ImportRuleToSession(rule, ImportOption.Overwrite);
                }

                dataControlService.Session.Save();
            }
            catch (InvalidExpressionException ex)
            {
                m_log.Warn("error loading rules - ignoring data", ex);
                dataControlService.Session.Cancel();

                return;
            }
            catch (DuplicateNameException ex)
            {
                m_log.Warn("error loading rules - ignoring data", ex);
                dataControlService.Session.Cancel();

                return;
            }
            catch (CCLMissingException ex)
            {
                m_log.Warn("error loading rules - ignoring data", ex);
                dataControlService.Session.Cancel();

                return;
            }
            catch (InvalidOperationException ex)
            {
                m_log.Warn("error loading rules - ignoring data", ex);
                dataControlService.Session.Cancel();

                return;
            }
            catch (ArgumentException ex)
            {
                m_log.Warn("error loading rules - ignoring data", ex);
                dataControlService.Session.Cancel();

                return;
            }
            catch (Exception exception)
            {
                m_log.Warn("Caught exception in method " + MethodBase.GetCurrentMethod().Name, exception);
                dataControlService.Session.Cancel();
                throw;
            }
            finally
            {
                m_importingData = false;
            }

            // Reached only after a successful save, because each catch either returns or rethrows;
            // writes the marker that makes ImportRulesFromResource skip later calls.
            DataSourceAccessor.Save(m_rulesDataSourceName, m_savedValue, String.Empty, m_daoFactoryHolder.DaoFactory);

            m_log.Info("loaded rules");
        }

        /// <summary>
        /// Builds one provider per reference file and registers the provider's DataFileChanged with
        /// the supplemental data handler under its MSDC relative path. Predefined content control
        /// lists go to LoadPredefinedContentConditions instead. The tag provider is created last,
        /// over the embedded resource with the same name.
        /// </summary>
        public Service(ISupplementalDataHandler supplementalDataHandler,
                       IDaoFactoryHolder<IDaoFactory<IDataSourceDao>> dynamicDataDaoFactoryHolder)
        {
            m_log.Debug(
                "creating device categories and types data provider and registering its file change event handler");
            m_daoFactoryHolder = dynamicDataDaoFactoryHolder;

            m_deviceCategoriesProvider =
                new DataProvider<DeviceTypesScribe, deviceTypes, IDeviceTypeCategory>(
                    dynamicDataDaoFactoryHolder.DaoFactory, "DynamicData.DeviceTypes",
                    "device categories and types",
                    DeviceTypesAssembler.Assemble,
                    resourceBaseName + "DeviceTypes.xml");

            supplementalDataHandler.RegisterInterestInFile("MSDC/DeviceTypes.xml",
                                                           m_deviceCategoriesProvider.DataFileChanged);


            m_log.Debug(
                "creating file categories and types data provider and registering its file change event handler");
            m_fileCategoriesProvider =
                new DataProvider<FileTypesScribe, fileTypes, IFileTypeCategory>(
                    dynamicDataDaoFactoryHolder.DaoFactory, "DynamicData.FileTypes",
                    "file categories and types",
                    FileTypesAssembler.Assemble,
                    resourceBaseName + "FileTypes.xml");

            supplementalDataHandler.RegisterInterestInFile("MSDC/FileTypes.xml", m_fileCategoriesProvider.DataFileChanged);


            m_log.Debug(
                "creating applications and categories data provider and registering its file change event handler");
            m_applicationCategoriesProvider =
                new DataProvider<ApplicationsScribe, applications, IApplicationCategory>(
                    dynamicDataDaoFactoryHolder.DaoFactory, "DynamicData.Applications",
                    "applications and categories",
                    ApplicationsAssembler.Assemble,
                    resourceBaseName + "Applications.xml");

            supplementalDataHandler.RegisterInterestInFile("MSDC/Applications.xml",
                                                           m_applicationCategoriesProvider.DataFileChanged);

            supplementalDataHandler.RegisterInterestInFile("MSDC/PredefinedContentControlLists.xml",
                                                           LoadPredefinedContentConditions);

            m_tagCategoriesProvider =
                new DataProvider<PredefinedContentConditionsScribe, predefinedContentConditions, ITagCategory>(
                    dynamicDataDaoFactoryHolder.DaoFactory, "DynamicData.TagCategories",
                    "tag categories and values",
                    TagCategoriesAssembler.Assemble,
                    resourceBaseName + "PredefinedContentControlLists.xml");
        }

        /// <summary>
        /// Write-only; while it is null (the default), GetDataControlService creates a service per
        /// call.
        /// </summary>
        public IDataControlService DataControlService
        {
            set { m_dataControlService = value; }
        }

        public ICollection<IDeviceTypeCategory> DeviceTypeCategories
        {
            get { return m_deviceCategoriesProvider.Data; }
        }

        /// <summary>
        /// Imports the embedded predefined content conditions once. The import is skipped while a
        /// load is running or when the content conditions marker exists. A missing resource is
        /// logged when the lookup throws, and ignored when GetManifestResourceStream returns null.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void ImportContentConditionsFromResource()
        {
            m_log.Debug("ImportContentConditionsFromResource()");
            if (m_importingData)
            {
                m_log.Debug(
                    "skipping importing of content conditions from resource since import already in progress");
                return;
            }

            if (DataSourceAccessor.Exists(m_contentConditionsDataSourceName, m_daoFactoryHolder.DaoFactory))
            {
                m_log.Info(
                    "skipping importing of content conditions from resource since content conditions already loaded");
                return;
            }

            Stream resourceStream;
            try
            {
                resourceStream =
                    Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceBaseName +
                                                                              "PredefinedContentControlLists.xml");
            }
            catch (FileNotFoundException)
            {
                m_log.Error("content conditions resource not found");
                return;
            }

            if (resourceStream != null)
            {
                LoadPredefinedContentConditions(resourceStream);
            }
        }

        /// <summary>
        /// Imports the embedded rules once, skipping the import while a load is running or when the
        /// rules marker exists. The embedded content conditions are imported first, then the rules
        /// in the given language.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void ImportRulesFromResource(string languageCodeArg)
        {
            m_log.Debug("ImportRulesFromResource()");
            if (m_importingData)
            {
                m_log.Debug("skipping importing of rules from resource since import already in progress");
                return;
            }

            if (DataSourceAccessor.Exists(m_rulesDataSourceName, m_daoFactoryHolder.DaoFactory))
            {
                m_log.Info("skipping importing of rules from resource since rules already loaded");
                return;
            }

            Stream resourceStream;
            try
            {
                resourceStream =
                    Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceBaseName + "Rules.xml");
            }
            catch (FileNotFoundException)
            {
                m_log.Error("rules resource not found");
                return;
            }

            if (resourceStream != null)
            {
                // Content conditions are imported before the rules; this call skips itself when
                // they were saved earlier.
                ImportContentConditionsFromResource();
                LoadRules(resourceStream, languageCodeArg);
            }
        }

        /// <summary>
        /// Walks every category in order and returns the Id of the first device type whose name
        /// equals name exactly (ordinal, case-sensitive). It returns null when nothing matches or
        /// there are no categories.
        /// </summary>
        public int? GetDeviceTypeId(string name)
        {
            foreach (var category in DeviceTypeCategories)
            {
                foreach (var deviceType in category.DeviceTypes)
                {
                    if (deviceType.Name == name)
                    {
                        return deviceType.Id;
                    }
                }
            }
            return null;
        }

        public ICollection<IFileTypeCategory> FileTypeCategories
        {
            get { return m_fileCategoriesProvider.Data; }
        }

        public ICollection<IApplicationCategory> ApplicationCategories
        {
            get { return m_applicationCategoriesProvider.Data; }
        }

        public ICollection<ITagCategory> AvailableTags
        {
            get { return m_tagCategoriesProvider.Data; }
        }

        public IPolicies Policies
        {
            get
            {
                return m_policies;
            }
            set
            {
                m_policies = value;
            }
        }

        /// <summary>
        /// Returns a new, empty StringCollection.
        /// </summary>
        public IStringCollection CreateStringCollection()
        {
            return new StringCollection();
        }
    }
}
