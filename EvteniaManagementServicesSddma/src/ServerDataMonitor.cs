using System;
using System.Collections.Generic;
using System.Linq;
using Evtenia.Management.Sddma;
using System.Globalization;
using System.Diagnostics;
using log4net;

namespace Evtenia.Management.Services.Sddma
{
    /// <summary>
    /// Caches server data.
    /// </summary>
    public class ServerDataMonitor : IServerDataMonitor
    {
        /// <summary>
        /// One lock shared by every instance of this class, so all monitors serialise their cache
        /// reads and refreshes together.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof (ServerDataMonitor));
        private static readonly object locker = new object();
        private IServerDataProvider serverDataProvider;
        /// <summary>
        /// Keyed by identity tag; each value is one tab-separated record of eight fields in the
        /// same column order that RefreshCache builds.
        /// </summary>
        private Dictionary<string, string> cache = new Dictionary<string, string>();

        #region ServerDataMonitor Protocol.
        /// <summary>
        /// Initializes a new instance of the <see cref="ServerDataMonitor"/> class.
        /// </summary>
        public ServerDataMonitor()
        {
        }
        #endregion

        /// <summary>
        /// Gets or sets the server data provider.
        /// </summary>
        internal IServerDataProvider ServerDataProvider
        {
            get { return serverDataProvider; }
            set { serverDataProvider = value; }
        }

        #region IServerDataMonitor Members

        /// <summary>
        /// Updates the data in the cache for a server.
        /// </summary>
        /// <param name="serverArg">server argument.</param>
        public void UpdateData(IServer serverArg)
        {
            // The refresh replaces the whole dictionary, so the check, the refresh and the write
            // must all happen under the same lock.
            lock (locker)
            {
                // If after refreshing the cache the server is still not there,
                // then it's not the end of the world, but it's worth logging as 
                // it's unexpected.
                if (!cache.ContainsKey(serverArg.IdentityTag))
                {
                    log.InfoFormat("Server {0} was not found, so refreshing the server data monitor cache.", serverArg.IdentityTag);
                    RefreshCache();
                }

                if (cache.ContainsKey(serverArg.IdentityTag))
                {
                    // Same eight columns and order as the records loaded by RefreshCache, so
                    // updated and refreshed entries stay interchangeable.
                    string[] fields =
                    {
                        serverArg.IdentityTag,
                        serverArg.Id.ToString(CultureInfo.InvariantCulture),
                        serverArg.EndpointId.ToString(CultureInfo.InvariantCulture),
                        serverArg.Name,
                        serverArg.EndpointAddress,
                        serverArg.SoftwareVersion,
                        serverArg.LastUpdateCheckTime != DateTime.MinValue ?
                            serverArg.LastUpdateCheckTime.ToOADate().ToString(CultureInfo.InvariantCulture) :
                            string.Empty,
                        serverArg.LastUpdateReceivedTime != DateTime.MinValue ?
                            serverArg.LastUpdateReceivedTime.ToOADate().ToString(CultureInfo.InvariantCulture) :
                            string.Empty
                    };

                    // Only servers already known after a refresh are written, so this never adds a
                    // tag that the provider does not report.
                    cache[serverArg.IdentityTag] = string.Join("\t", fields);
                    log.InfoFormat("Updated server data monitor cache for server {0}.", serverArg.IdentityTag);
                }
                else
                {
                    log.WarnFormat("Server {0} was not found, despite refreshing the cache.", serverArg.IdentityTag);
                }
            }
        }

        /// <summary>
        /// Gets the data for a set of servers.
        /// </summary>
        /// <param name="identityTagsArg">An array of tags for which identity data is to be retrieved.</param>
        /// <returns>
        /// Formatted string holding server data for the server tags provided
        /// </returns>
        public string GetData(string[] identityTagsArg)
        {
            // A null array would fail at Length and Except below.
            Contract.Requires(identityTagsArg != null, "identityTagsArg cannot be null.");

            log.InfoFormat("Received data request for {0} servers.", identityTagsArg.Length);

            lock (locker)
            {
                // If the count of tags requested doesn't match the count in our cache, it's 
                // an indication that our cache is not up-to-date.
                if (identityTagsArg.Except(cache.Keys).Count() > 0)
                {
                    log.Info("Some server identity tags were not found, so refreshing the server data monitor cache.");
                    RefreshCache();

                    // If after refreshing the cache the counts still don't match, 
                    // then we need to handle the case where the server has been requested
                    // but does not exist (any more). To simplify this we'll add an empty
                    // record for any server which is unmatched.
                }

                // One record per requested tag, in request order; duplicate tags give duplicate
                // lines.
                string[] records = identityTagsArg.Select(identityTag => CreateRecord(identityTag)).ToArray();

                string result = string.Join("\n", records);
                log.InfoFormat("Returning server monitor cache data, {0} chars.", result.Length);

                return result;
            }
        }

        /// <summary>
        /// Returns the cached record, or for an unknown tag a placeholder with ids 0 and the other
        /// six fields empty, so the caller still gets eight columns per line.
        /// </summary>
        private string CreateRecord(string identityTag)
        {
            if (cache.ContainsKey(identityTag))
            {
                return cache[identityTag];
            }

            string[] fields =
            {
                identityTag,
                0.ToString(CultureInfo.InvariantCulture),
                0.ToString(CultureInfo.InvariantCulture),
                string.Empty,
                string.Empty,
                string.Empty,
                string.Empty,
                string.Empty,
            };

            return string.Join("\t", fields);
        }
        
        #endregion

        /// <summary>
        /// Refreshes the cache.
        /// </summary>
        private void RefreshCache()
        {
            // This can be a slow call so monitor how long it takes.
            Stopwatch stopwatch = Stopwatch.StartNew();

            log.Info("Begin refreshing server data monitor cache.");

            // Passing null as the culture makes the provider skip switching the translation
            // culture.
            log.Info("Cacheing data for all servers.");

            // Same query as used by the web svc for the summary table for all servers.
            string data = this.ServerDataProvider.GetData(null);

            // Transform the data into a dictionary with the identity tag as the 
            // key.

            cache =
                (
                    data
                        .Split("\r\n".ToCharArray(), StringSplitOptions.RemoveEmptyEntries)
                        .Select(line => line.Split("\t".ToCharArray()))
                        // Filter out any missing or unauthorized servers to prevent them cluttering the cache forever.
                        .Where(record => int.Parse(record[1].Trim(), CultureInfo.InvariantCulture) != 0)
                ).ToDictionary(
                    record => record[0].Trim(),
                    record =>
                        string.Join(
                            "\t",
                        new[]
                        {
                            record[0].Trim(),
                            record[1].Trim(),
                            record[2].Trim(),
                            record[3].Trim(),
                            record[4].Trim(),
                            record[5].Trim(),
                            record[6].Trim(),
                            record[7].Trim(),
                        })
                    );

            log.InfoFormat("End refreshing server data monitor cache. Took {0}ms.", 
                           stopwatch.ElapsedMilliseconds); 
        }
    }
}
