using System;
using System.IO;
using System.Reflection;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Xml.Schema;
using log4net;
using Evtenia.Management.Protocol;
using Evtenia.Management.Common;
using Evtenia.Management.DomainInfrastructure;
using Evtenia.Management.Protocol.Parser;
using Evtenia.Management.Utils;
using Spring.Objects.Factory;


namespace Evtenia.Management.Services
{
    internal sealed class TranslationDataImporter : IInitializingObject
    {
        private readonly ILog log = LogManager.GetLogger(typeof(TranslationDataImporter));
        private readonly TranslationDataObjectUpdater objectUpdater;
        private static readonly DocumentScribe<Translations> TranslationsScribe;
        private static readonly ReadOnlyCollection<string> WatchedFiles;
        private object locker = new object();

        internal ISupplementalDataHandler SupplementalDataHandler { get; set; }
        internal DatabaseSessionHolder DatabaseSessionHolder { get; set; }
        internal ITranslationService TranslationService { get; set; }

        static TranslationDataImporter()
        {
            XmlSchemaSet schemaSet = new XmlSchemaSet();
            schemaSet.Add(XmlResources.Schemas.Common);
            schemaSet.Add(XmlResources.Schemas.Translation);
            // The stream scribe validates against the common and translation schemas and reads
            // UTF-8, unlike the UTF-16 database format.
            TranslationsScribe = new DocumentScribe<Translations>(schemaSet, Encoding.UTF8);
            // Each name is used for the embedded resource, the watched file path and, lowercased,
            // the database key.
            WatchedFiles = new List<string>
            {
                @"SddmExceptions.xml",
                @"SupplementalTranslationData.xml"
            }.AsReadOnly();
        }

        public TranslationDataImporter()
        {
            objectUpdater = new TranslationDataObjectUpdater();
        }

        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames",
            MessageId = "float", Justification = "@float is allowed to match the XML schema types.")]
        private void ReadTranslationData(Stream dataStream, ITranslationData translationData)
        {
            Contract.Requires(dataStream != null);
            Contract.Requires(translationData != null);

            // Rewinds first because the stream may already have been read; parsing always starts
            // at the beginning.
            dataStream.Seek(0, SeekOrigin.Begin);
            Translations translations = null;

            try
            {
                translations = TranslationsScribe.FromXml(dataStream);
            }
            catch (InvalidOperationException e)
            {
                // Rewinds again so the whole raw content can be logged, not just the part left
                // after the failed parse.
                dataStream.Seek(0, SeekOrigin.Begin);
                byte[] contents = new byte[dataStream.Length];
                dataStream.Read(contents, 0, contents.Length);
                log.Warn(@"Error parsing translation data", e);
                log.WarnFormat(@"Contents of file: {0}", ASCIIEncoding.UTF8.GetString(contents));
                // Bad data is logged and skipped, not thrown, so the object stays unchanged and
                // the caller still commits.
                return;
            }

            Contract.Assert(translations != null);

            objectUpdater.UpdateObjectFromData(translationData, translations);
            return;
        }

        public void EnsureInitialTranslationDataExists()
        {
            // Shares a lock with the file-change handler so startup seeding and live reloads never
            // run together.
            lock (locker)
            {
                Stream dataStream = null;

                foreach (string fileName in WatchedFiles)
                {
                    Contract.Assert(TranslationService != null);
                    // Each file gets its own unit of work, so one file's commit or discard does
                    // not affect the other.
                    IUnitOfWork uow = TranslationService.CreateUnitOfWork();
                    Contract.Assert(uow != null);

                    ITranslationDataRepository xldRepository = TranslationService.CreateTranslationDataRepository(uow);
                    Contract.Assert(xldRepository != null);
                    ITranslationData translationData = xldRepository.GetTranslationData(fileName.ToLowerInvariant());

                    // Existing data wins; the embedded default is loaded only when nothing is
                    // stored under that name.
                    if (!translationData.IsEmpty)
                    {
                        uow.Discard();
                        log.DebugFormat(@"Translation data exists for {0}.", fileName);
                    }
                    else
                    {
                        // assume this is because the translation data has not been initialized yet.

                        log.InfoFormat("Adding missing translation data to DB.");

                        // load translation xml document from resource

                        Assembly currentAssembly = typeof(TranslationData).Assembly;
                        // The resource prefix is the assembly's simple name, the part of FullName
                        // before the first comma.
                        string defaultNamespace = currentAssembly.FullName.Split(',')[0];
                        string resourceName = defaultNamespace + @"." + fileName;

                        // Only the last file's stream stays in dataStream, and no stream here is
                        // ever disposed.
                        dataStream = currentAssembly.GetManifestResourceStream(resourceName);
                        if (dataStream != null)
                        {
                            ReadTranslationData(dataStream, translationData);
                            uow.Commit();
                            log.InfoFormat(@"Successfully imported {0}.", fileName);
                        }
                        else
                        {
                            // With no embedded resource the new empty entry is discarded, so the
                            // next start tries again.
                            uow.Discard();
                            log.WarnFormat(@"Embedded data for {0} not found in assembly {1}.",
                                resourceName, currentAssembly.FullName);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handle the supplemental translation data file changing on disk.
        /// </summary>
        /// <param name="fileInfo">The file change details.</param>
        /// <param name="fileStream">A stream containing the file data.</param>
        /// <remarks>
        /// IMPORTANT: If an exception occurs during processing of the file, SMS will enter a loop 
        /// in which it constantly reprocesses the bad file.
        /// </remarks>
        [SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "updateTime")]
        public void HandleTranslationDataFileChange(FileInfo fileInfo, Stream fileStream)
        {
            Contract.Requires(fileInfo != null);
            Contract.Requires(fileStream != null);

            lock (locker)
            {
                log.InfoFormat(@"Received indicator that the file {0} has changed.", fileInfo.FullName);

                Contract.Assert(TranslationService != null);
                IUnitOfWork uow = TranslationService.CreateUnitOfWork();
                Contract.Assert(uow != null);

                ITranslationDataRepository xldRepository = TranslationService.CreateTranslationDataRepository(uow);
                Contract.Assert(xldRepository != null);
                // The key is the lowercased file name without the directory, matching the keys
                // used when seeding.
                ITranslationData translationData = xldRepository.GetTranslationData(fileInfo.Name.ToLowerInvariant());

                // Parse errors are logged inside ReadTranslationData, so a bad file still reaches
                // Commit without throwing.
                ReadTranslationData(fileStream, translationData);
                uow.Commit();
            }
        }

        #region IInitializingObject Members

        /// <summary>
        /// Invoked by an IObjectFactory after it has set all object properties supplied
        /// (and satisfied IObjectFactoryAware and IApplicationContextAware).
        /// </summary>
        /// <exception cref="System.Exception">in the event of configuration errors
        /// or if the initialization routine fails.
        /// </exception>
        /// <remarks>
        /// This method allows the object instance to perform the kind
        /// of initialization only possible when all object properties have been
        /// set and to throw an exception in the event of misconfiguration.  Called
        /// after the population of normal object properties but before an init
        /// callback like that of a custom Init Method.
        /// </remarks>
        public void AfterPropertiesSet()
        {
            foreach (string fileName in WatchedFiles)
            {
                Contract.Assert(!string.IsNullOrEmpty(fileName));
                // Registers the same names under the MSDC folder; changes there overwrite the
                // database entry.
                SupplementalDataHandler.RegisterInterestInFile("MSDC/" + fileName, HandleTranslationDataFileChange);
            }
        }

        #endregion
    }
}
