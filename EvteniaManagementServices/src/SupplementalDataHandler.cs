using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using log4net;

using Evtenia.Management.Collections;
using Evtenia.Management.Common;
using Evtenia.Management.Data.Common.Dali;
using Evtenia.Management.DataControl;
using Evtenia.Management.DomainInfrastructure;
using Evtenia.Management.Services.DomainInfrastructure;
using Evtenia.Management.Utils;


namespace Evtenia.Management.Services
{
    /// <summary>
    /// Provides a mechanism for other agents to share file contents by using manifest and self update
    /// mechanims that already exist. This will also allow all ManagementServers in an enterprise
    /// to be updated with additional information (ex: enumdisplayvaluesxml) that is normally
    /// only disseminated to the local environment database via our current self update
    /// mechanism.
    /// </summary>
    internal sealed class SupplementalDataHandler: ISupplementalDataHandler
    {   
        /// <summary>
        /// Must be set before any update notification arrives, because reading and saving manifests
        /// both open a unit of work on it.
        /// </summary>
        internal DatabaseSessionHolder DatabaseSessionHolder
        {
            get
            {
                return databaseSessionHolder;
            }
            set
            {
                databaseSessionHolder = value;
            }
        }

        /// <summary>
        /// Returns the timestamp of a file at a given location from the dictionary of file manifests retrieved from 
        /// the ManagementService.
        /// </summary>
        /// <param name="relativePath">The path of a file in relation to the agent root</param>
        /// <returns>If the file does not have a timestamp stored, it returns DateTime.MinValue, otherwise it returns
        /// the timestamp. All times are returned in UTC</returns>
        public DateTime StoredWriteTime(string relativePath)
        {
            string timeStr;
            // Keys are stored lower-cased with the invariant culture, so lookups ignore case. A
            // missing or unparsable entry returns DateTime.MinValue.
            if(fileManifests.TryGetValue(relativePath.ToLower(CultureInfo.InvariantCulture), out timeStr))
            {
                DateTime timeStamp;
                if(DateTime.TryParse(timeStr, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out timeStamp))
                {
                    // make sure to return back timestamp in UTC
                    return timeStamp.ToUniversalTime();
                }
            }

            return DateTime.MinValue;
        }

        /// <summary>
        /// Adds the write time for a file to the dictionary. It does not stored it back to the 
        /// ManagementService.
        /// </summary>
        /// <param name="fileInfo">Passed in FileInfo provides the absolute and relative paths</param>
        public void UpdateStoredWriteTime(FileInfo fileInfo)
        {
            // The value is stored as text in UTC, in the round-trip format, so StoredWriteTime
            // parses back exactly the time written.
            fileManifests.SetAt(
                fileInfo.Name.ToLower(CultureInfo.InvariantCulture), 
                fileInfo.LastWriteTime.ToUniversalTime().ToString("o", CultureInfo.InvariantCulture)); // make sure to store timestamp in UTC
        }

        /// <summary>
        /// Creates a FileDispatcher for the file to handle updates for it. New FileDispatchers are added 
        /// to the collection.
        /// </summary>
        /// <param name="relativeFilePath">Relative path to the file with respect to the agent's root installation</param>
        /// <returns>A FileDispatcher created for the file</returns>
        private FileDispatcher CreateFileDispatcher(string relativeFilePath)
        {
            Contract.Requires(!String.IsNullOrEmpty(relativeFilePath));
            List<Char> invalidPaths = new List<char>(Path.GetInvalidPathChars());
            // Rejects paths containing characters from Path.GetInvalidPathChars.
            Contract.Requires(relativeFilePath.IndexOfAny(invalidPaths.ToArray()) == -1, "Invalid path passed in.");

            FileDispatcher fd = null;
            // fetch the dispatcher from the collection is if it exists, otherwise create 
            // a new one and add it to the collection
            if (!fileDispatcherCollection.TryGetValue(relativeFilePath.ToLower(CultureInfo.InvariantCulture), out fd))
            {
                fd = new FileDispatcher(relativeFilePath);
                fd.SubscribeToUpadateEvent(this);
                fileDispatcherCollection.Add(relativeFilePath.ToLower(CultureInfo.InvariantCulture), fd);
            }

            return fd;
        }

        /// <summary>
        /// Registers interest in a file and its changes.
        /// </summary>
        /// <param name="filename">Path to the file relative to agent root</param>
        /// <param name="callback">The callback to be handed the arguments containing the updated information</param>
        public void RegisterInterestInFile(string filename, SupplementalDataCallback callback)
        {
            // Each call adds another handler. Registering the same callback twice means it runs
            // twice per change.
            FileDispatcher fd = CreateFileDispatcher(filename);
            fd.OnFileChanged += 
                delegate(object fileDispatcher, DataChangedEventArgs args) 
                { 
                    callback(args.FileInfo, args.FileStream); 
                };
        }

        public void HandleSupplementalDataUpdate(
            string path,
            DateTime timestamp)
        {
            try
            {
                // A missing or inaccessible directory is logged and ignored. In that case the
                // stored timestamp is not advanced, so a later call with the same timestamp can
                // still notify.
                if (!new DirectoryInfo(path).Exists)
                {
                    log.Error("Supplemental data directory does not exist");
                    return;
                }
            }
            catch (SystemException systemEx)
            {
                log.Error("Supplemental data directory invalid or inaccessable",systemEx);
                return;
            }

            // Only a timestamp different from the last one seen triggers notification. Repeats of
            // the same timestamp are ignored.
            bool isNotify = ReceivedNewTimestamp(timestamp.ToUniversalTime());

            if (isNotify)
            {
                log.Info("Received new timestamp");
                NotifyFileDispatchers(new SelfUpdateNotificationEventArgs(timestamp, path));
            }
        }

        internal delegate void UpdateNotificationHandler(SupplementalDataHandler sender, SelfUpdateNotificationEventArgs args);
        internal event UpdateNotificationHandler OnUpdateNotification;

        /// <summary>
        /// Replaces the stored manifest with the in-memory one. The setting is cleared first so
        /// entries no longer in memory are dropped, and everything is written in one commit.
        /// </summary>
        private void SaveFileManifests()
        {
            // save manifests
            log.Info("Entered SaveFileManifests.");
            Contract.Assert(databaseSessionHolder.PersistSession != null);
            IUnitOfWork uow = new UnitOfWork(databaseSessionHolder);
            SettingsRegistryRepository settingsRepository = new SettingsRegistryRepository(uow);
            ISettingsRegistry settings = settingsRepository.GetByName(FileManifestSettingName);
            Contract.Assert(settings != null);
            Contract.Assert(settings.Dictionary != null);
            // first clear out settings dictionary and save to DB
            settings.Dictionary.Clear();

            // now put updated manifest information into DB
            IStringDictionary manifestCopy = fileManifests;
            Contract.Assert(manifestCopy != null);
            foreach (string pathStr in manifestCopy.Keys)
            {
                Contract.Assert(pathStr != null);
                settings.Dictionary.Add(pathStr, manifestCopy.ItemAt(pathStr));
                log.Info("added key: " + pathStr);
            }


            uow.Commit();

            log.Info(" Saved file manifests");
        }

        /// <summary>
        /// Loads the manifest fresh before each notification so that dispatchers compare against
        /// the database copy. The unit of work is discarded because nothing is written here. If the
        /// setting is absent, an empty one is created.
        /// </summary>
        private void RetrieveFileManifests()
        {
            log.Info("Retrieving file manifest");
            Contract.Assert(databaseSessionHolder.PersistSession != null);
            IUnitOfWork uow = new UnitOfWork(databaseSessionHolder);
            Contract.Assert(uow != null);
            SettingsRegistryRepository settingsRepository = new SettingsRegistryRepository(uow);
            log.Info("About to get ");

            ISettingsRegistry settings = settingsRepository.GetByName(FileManifestSettingName);
            Contract.Assert(settings != null);
            uow.Discard();
            Contract.Assert(settings.Dictionary != null);
            log.Info("Retrieved file manifests");
            fileManifests = (StringDictionary)settings.Dictionary;
            log.Info("Manifest count: " + fileManifests.Count);
        }

        /// <summary>
        /// Manifests are saved only when there is at least one subscriber, after the subscribers
        /// have run and possibly updated write times.
        /// </summary>
        private void NotifyFileDispatchers(SelfUpdateNotificationEventArgs args)
        {
            RetrieveFileManifests();

            if (OnUpdateNotification != null)
            {
                OnUpdateNotification(this, args);
                SaveFileManifests();
            }
        }

        /// <summary>
        /// Any difference counts as new, including an older time. The first call always differs
        /// from the initial MinValue.
        /// </summary>
        private bool ReceivedNewTimestamp(DateTime receivedTimestamp)
        {
            bool isNewTimestamp = false;
            if (DateTime.Compare(receivedTimestamp.ToUniversalTime(),timestamp.ToUniversalTime()) != 0)
            {
                timestamp = receivedTimestamp.ToUniversalTime();
                isNewTimestamp = true;
            }

            return isNewTimestamp;

        }

        static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        StringDictionary fileManifests = new StringDictionary();

        private Dictionary<string, FileDispatcher> fileDispatcherCollection = 
            new Dictionary<string, FileDispatcher>();

        private const string FileManifestSettingName = "SupplementalDataFileManifest";
        private DatabaseSessionHolder databaseSessionHolder;
        
        /// <summary>
        /// This starts at MinValue, so the first update received is always treated as new.
        /// </summary>
        private DateTime timestamp = DateTime.MinValue;
    }
}
