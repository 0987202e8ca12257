/*
 * Keeps an in-memory collection built from versioned XML and decides where it comes from. The Data
 * getter loads lazily, first from the database, then from an embedded resource, which is saved
 * back to the database once it parses. DataFileChanged replaces the data with an incoming file
 * only when its version is newer. The scribe parses XML into a node, and the Assembler delegate
 * turns that node into the collection and reports its version; the string "reset" marks an
 * unversioned state and skips ordering checks.
 */
using System.Collections.Generic;
using System.Reflection;
using log4net;
using Evtenia.Management.Common.Dali;
using Evtenia.Management.Utils;
using System;
using Evtenia.Management.Common;

namespace Evtenia.Management.Services.DynamicData
{
    internal class DataProvider<ScribeType, TopLevelParsedNodeType, TopLevelAssembledDataType>
        where ScribeType : DocumentScribe<TopLevelParsedNodeType>, new()
        where TopLevelParsedNodeType : new()
    {
        private static readonly ILog m_log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private IDaoFactory<IDataSourceDao> m_daoFactory;

        private readonly string m_dataSourceName;
        private readonly string m_dataDescription;
        private Assembler m_assembler;
        private string m_resourceName;
        private string m_currentVersion = "reset";
        private ScribeType m_scribe;

        private ICollection<TopLevelAssembledDataType> m_data;

        internal delegate ICollection<TopLevelAssembledDataType> Assembler(TopLevelParsedNodeType node, out string version);

        internal DataProvider(IDaoFactory<IDataSourceDao> daoFactory, string dataSourceName, string dataDescription, Assembler assembler, string resourceName)
        {
            m_daoFactory = daoFactory;
            m_dataSourceName = dataSourceName;
            m_dataDescription = dataDescription;
            m_assembler = assembler;
            m_resourceName = resourceName;
            m_scribe = new ScribeType();
        }

        private ICollection<TopLevelAssembledDataType> GetDataFromXml(string xml, out string version)
        {
            // Empty or unparseable XML gives null data with version "reset"; only
            // InvalidOperationException counts as bad data, and other exceptions propagate.
            version = "reset";
            ICollection<TopLevelAssembledDataType> data = null;
            if (!String.IsNullOrEmpty(xml))
            {
                try
                {
                    TopLevelParsedNodeType node = m_scribe.FromXml(xml);
                    data = m_assembler(node, out version);
                }
                catch (InvalidOperationException ex)
                {
                    m_log.Warn(m_dataDescription + " XML malformed or invalid - ignoring data", ex);
                }
            }
            return data;
        }

        private void LoadFromDatabaseUnlessOlder(string version)
        {
            string versionInDatabase;
            string downloadedData = DataSourceAccessor.Load(m_dataSourceName, out versionInDatabase, m_daoFactory);
            // Database data loads when the given floor version is null or "reset", or when the
            // stored version is not below it. For example, floor "3" with stored "4" loads, while
            // floor "5" with stored "4" leaves m_data untouched.
            if (downloadedData != null)
            {
                // Versions are compared by their numbers, so "10" follows "9".
                if (version == null || version == "reset" || Version.Compare(versionInDatabase, version) >= 0)
                {
                    // m_currentVersion is overwritten even when parsing fails, in which case it
                    // becomes "reset" and m_data is null.
                    m_data = GetDataFromXml(downloadedData, out m_currentVersion);
                    if (m_data != null)
                    {
                        m_log.Info(m_dataDescription + " data loaded from database");
                        if (m_currentVersion != versionInDatabase)
                        {
                            // shouldn't happen or we are about to blat a version number by accident ...
                            m_log.Warn(m_dataDescription + " data in database has inconsistent version");
                        }
                    }
                }
            }
        }

        private void LoadFromResource()
        {
            // Without a resource name there is no fallback, and m_data stays null.
            if (String.IsNullOrEmpty(m_resourceName))
            {
                return;
            }

            string defaultData;
            try
            {
                System.IO.Stream str = Assembly.GetExecutingAssembly().GetManifestResourceStream(m_resourceName);
                if (str == null)
                {
                    m_log.Error(m_dataDescription + " resource not found");
                    return;
                }
                // Disposing the reader also closes the resource stream.
                using (System.IO.StreamReader sr = new System.IO.StreamReader(str))
                {
                    defaultData = sr.ReadToEnd();
                }
            }
            catch (System.IO.FileNotFoundException)
            {
                m_log.Error(m_dataDescription + " resource not found");
                return;
            }

            if (defaultData != null)
            {
                // The version saved with the raw XML is the one the assembler reported.
                m_data = GetDataFromXml(defaultData, out m_currentVersion);
                if (m_data != null)
                {
                    m_log.Info(m_dataDescription + " data loaded from embedded resource");
                    // We only save the data back to the database if we loaded it properly
                    DataSourceAccessor.Save(m_dataSourceName, defaultData, m_currentVersion, m_daoFactory);
                }
            }
        }

        internal void DataFileChanged(
            string downloadedXml)
        {
            m_log.Info(m_dataDescription + " file has changed");
            string downloadedVersion;
            // An empty or malformed file changes nothing.
            ICollection<TopLevelAssembledDataType> data = GetDataFromXml(downloadedXml, out downloadedVersion);
            if (data == null)
            {
                return;
            }
            // Before any data is loaded, the database is tried with the downloaded version as
            // floor, so the check below sees the stored version. With stored "4" and download "3",
            // the database loads, current becomes "4" (as that data reports), and the download is
            // then ignored.
            if (m_data == null)
            {
                LoadFromDatabaseUnlessOlder(downloadedVersion);
            }
            // A download must be newer than the current version: current "5" rejects "5" and
            // accepts "6". "reset" on either side skips this check, and the download is accepted.
            if (m_currentVersion != "reset" &&
                downloadedVersion != "reset" &&
                Version.Compare(downloadedVersion, m_currentVersion) <= 0)
            {
                m_log.Warn(m_dataDescription + " downloaded version number older or same version as current version - ignoring downloaded data");
                return;
            }
            if (downloadedVersion == "reset")
            {
                m_log.Warn(m_dataDescription + " version number reset");
            }

            // The file is persisted before memory is swapped, so if Save throws, the previous data
            // and version stay in use.
            DataSourceAccessor.Save(m_dataSourceName, downloadedXml, downloadedVersion, m_daoFactory);

            m_currentVersion = downloadedVersion;
            m_data = data;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        internal void DataFileChanged(System.IO.FileInfo fileInfo, System.IO.Stream fileStream)
        {
            // Rewinding reads the whole stream regardless of earlier reads; the stream must be
            // seekable, and disposing the reader closes it.
            fileStream.Position = 0;
            string newFile;
            using (System.IO.StreamReader sr = new System.IO.StreamReader(fileStream))
            {
                newFile = sr.ReadToEnd();
            }

            DataFileChanged(newFile);
        }

        public ICollection<TopLevelAssembledDataType> Data
        {
            // Synchronized locks the instance, so concurrent first reads load only once, and the
            // getter shares that lock with the stream overload of DataFileChanged.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            get
            {
                if (m_data == null)
                {
                    LoadFromDatabaseUnlessOlder("reset");
                }

                // If neither source yields data, null is returned and loading is tried again on
                // the next read.
                if (m_data == null)
                {
                    LoadFromResource();
                }

                return m_data;
            }
        }
    }
}
