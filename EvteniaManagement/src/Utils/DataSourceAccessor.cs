/*
 * Reads and writes named data-source entries through a data access object created from the
 * supplied factory on every call. Save inserts or updates by name, Exists only reports whether the
 * name is found, and Load returns the data and its version, or null for both when the name is
 * absent.
 */
using System;
using System.Reflection;

using Evtenia.Management.Common.Dali;
using log4net;

namespace Evtenia.Management.Utils
{
    /// <summary>
    /// Saves and loads named data sources in the database.
    /// </summary>
    public class DataSourceAccessor
    {
        /// <summary>
        /// Method <c>Save</c> ...
        /// </summary>
        /// <remarks>
        /// <para>
        /// </para>
        /// </remarks>
        /// <history>
        /// </history>
        public static void Save(String dataSourceName, String data, String version, IDaoFactory<IDataSourceDao> daoFactory)
        {
            IDataSourceDao dao = daoFactory.Create();
            IDataSourceEntryDto item;
            // The name lookup decides between inserting a new entry and updating the one found.
            if (!dao.TryGetByName(dataSourceName, out item))
            {
                item = dao.CreateNew();
            }
            else
            {
                // A fetched entry is flagged as modified so that Submit treats it as an update; an
                // entry from CreateNew is left unflagged.
                item.ModifiedFlag = true;
            }
            // All three fields are overwritten, so a save replaces the stored data and version
            // entirely.
            item.DataSourceName = dataSourceName;
            item.Version = version;
            item.Data = data;
            dao.Submit(item);
            m_log.Info(dataSourceName + " data saved to database");
        }

        /// <summary>
        /// Method <c>Exists</c> ...
        /// </summary>
        /// <remarks>
        /// <para>
        /// </para>
        /// </remarks>
        /// <history>
        /// </history>
        public static Boolean Exists(String dataSourceName, IDaoFactory<IDataSourceDao> daoFactory)
        {
            IDataSourceDao dao = daoFactory.Create();
            IDataSourceEntryDto item;
            // The fetched entry is discarded; only the outcome of the lookup matters.
            if (!dao.TryGetByName(dataSourceName, out item))
                return false;
            return true;
        }

        /// <summary>
        /// Method <c>Load</c> ...
        /// </summary>
        /// <remarks>
        /// <para>
        /// </para>
        /// </remarks>
        /// <history>
        /// </history>
        public static string Load(String dataSourceName, out string version, IDaoFactory<IDataSourceDao> daoFactory)
        {
            IDataSourceDao dao = daoFactory.Create();
            IDataSourceEntryDto item;
            if (!dao.TryGetByName(dataSourceName, out item))
            {
                // A missing name is logged at info level rather than raised, so callers must check
                // for a null result.
                m_log.Info(dataSourceName + " data not found in database"); 
                version = null;
                return null;
            }
            version = item.Version;
            return item.Data;
        }

        /// <summary>
        /// Variable <c>m_log</c> ...
        /// </summary>
        private static readonly ILog m_log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
    }
}
