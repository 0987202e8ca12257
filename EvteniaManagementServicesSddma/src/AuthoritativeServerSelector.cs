using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;

using log4net;

using Evtenia.Management.DomainInfrastructure;
using Evtenia.Management.Sddma;
using Spring.Objects.Factory;

namespace Evtenia.Management.Services.Sddma
{
    /// <summary>
    /// This component finds and selects the authoritative server in an organization.
    /// </summary>
    /// <remarks>
    /// If this server has downloaded updates within twenty four hours then it will
    /// select itself as the authoritative server. Otherwise it will use the last selected
    /// server, if still a candidate, unless it has not downloaded updates for twenty four hours.
    /// If the candidate that has remained authoritative over multiple selections can not
    /// continue to be selected because it has not downloaded updates for twenty four hours
    /// then a new authoritative server is selected from the remaining candidates based upon
    /// which of these has downloaded updates the latest.
    /// 
    /// If no servers are candidates then a new attempt will be made to find the candidates
    /// on the next call to GetCandidateServerIdentityTags and its friends.
    /// The small window in which both a server and candidates are selected provides no guarantee
    /// that the selected server is still known or does in fact download any updates.
    /// </remarks>
    internal sealed class AuthoritativeServerSelector
        : IAuthoritativeServerSelector, IInitializingObject
    {
        /// <summary>
        /// The log.
        /// </summary>
        [NotNull]
        static readonly ILog log = LogManager.GetLogger(typeof(AuthoritativeServerSelector));

        /// <summary>
        /// The duration of between the last server update and the time that server sould be considered no longer authoritative.
        /// </summary>
        [NotNull]
        private static readonly TimeSpan TwentyFourHours = new TimeSpan(24, 0, 0);

        /// <summary>
        /// The locker.
        /// </summary>
        private readonly object locker = new object();

        /// <summary>
        /// The identity tag of the currently authoritative server.
        /// </summary>
        private string currentAuthoritativeServerIdentityTag;

        /// <summary>
        /// The candidate authoritative server identity tags.
        /// </summary>
        private List<string> candidateServerIdentityTags
            = new List<string>();

        /// <summary>
        /// Initializes a new instance of the AuthoritativeServerSelector class.
        /// </summary>
        public AuthoritativeServerSelector()
        { }

        #region IAuthoritativeServerSelector Members

        /// <summary>
        /// The service.
        /// </summary>
        internal ISddmaService Service
        {
            get { return this.sddmaService; }
            set { this.sddmaService = value; }
        }

        /// <summary>
        /// The update hierarchy monitor.
        /// </summary>
        internal IUpdateHierarchyMonitor UpdateHierarchyMonitor
        {
            get { return this.updateHierarchyMonitor; }
            set { this.updateHierarchyMonitor = value; }
        }

        /// <summary>
        /// The server data monitor.
        /// </summary>
        internal IServerDataMonitor ServerDataMonitor
        {
            get { return this.serverDataMonitor; }
            set { this.serverDataMonitor = value; }
        }

        /// <summary>
        /// The system environment.
        /// </summary>
        internal ISystemEnvironment SystemEnvironment
        {
            get { return this.systemEnvironment; }
            set { this.systemEnvironment = value; }
        }

        /// <summary>
        /// The clock watcher.
        /// </summary>
        internal ClockWatcher ClockWatcher
        {
            get { return this.clockWatcher; }
            set { this.clockWatcher = value; }
        }

        /// <summary>
        /// Must be called after setting properties but before use.
        /// </summary>
        public void AfterPropertiesSet()
        {
            // The watched clocks feed HaveClocksChanged in GetServerIdentityTag. A change in any
            // of them forces a reselection even when a server is already selected.
            Contract.Assert(this.ClockWatcher != null, "ClockWatcher is unexpectedly null.");

            // Start watching the clocks relevant to authoritative selection. If these change,
            // we must redo the selection.
            this.ClockWatcher.StartWatching(ClockName.AuthoritativeServiceSelection, ClockName.SauReport, ClockName.SauReportDay);
        }

        /// <summary>
        /// Gets the override for the authoritative server endpoint address.
        /// </summary>
        /// <returns>The authoritative server endpoint address override; otherwise null.</returns>
        public string GetOverride()
        {
            lock (this.locker)
            {
                var key = SystemVariableName.AuthoritativeServer.ToString();

                string value = null;
                // When the variable cannot be read, value stays null and nothing is logged. An
                // empty string is returned as it stands, and GetAuthoritativeServerFromOverride
                // treats it the same as no override.
                if (this.SystemEnvironment.TryGetStringValue(key, out value))
                {
                    if (!String.IsNullOrEmpty(value))
                    {
                        log.InfoFormat("Authoritative server endpoint address override is {0}.", value);
                    }
                    else
                    {
                        log.Info("Authoritative server endpoint address override not found.");
                    }
                }

                return value;
            }
        }

        /// <summary>
        /// Sets the override for the authoritative server endpoint address.
        /// </summary>
        /// <param name="authoritativeServerEndpointAddress">
        /// The authoritative server endpoint address override;
        /// set to null or an empty string to unset the override
        /// </param>
        public void SetOverride(string authoritativeServerEndpointAddress)
        {
            lock (this.locker)
            {
                var key = SystemVariableName.AuthoritativeServer.ToString();
                // Null and empty are both stored as null, so an empty override can never be
                // persisted through this method.
                if (!String.IsNullOrEmpty(authoritativeServerEndpointAddress))
                {
                    this.SystemEnvironment.SetStringValue(key, authoritativeServerEndpointAddress);
                    log.InfoFormat("The override for the authoritative server endpoint address has been set to {0}.", authoritativeServerEndpointAddress);
                }
                else
                {
                    this.SystemEnvironment.SetStringValue(key, null);
                    log.InfoFormat("The override for the authoritative server endpoint address has been unset.");
                }
            }
        }

        /// <summary>
        /// Gets the authoritative server in the update hierarchy.
        /// </summary>
        /// <returns>
        /// The authoritative server if one is resolved or mandated; otherwise null.
        /// </returns>
        [SuppressMessage("Microsoft.Contracts", "Ensures-15-415", Justification = "Can't see where this could be a problem.")]
        [SuppressMessage("Microsoft.Contracts", "Ensures-20-415", Justification = "Can't see where this could be a problem.")]
        public IServer GetServer()
        {
            // The tag is resolved before taking the lock. The same lock is then taken again inside
            // that call, and because Monitor locks are reentrant this does not deadlock.
            var identityTag = this.GetServerIdentityTag();
            lock (this.locker)
            {
                if (identityTag != null)
                {
                    // The tag is looked up again in the repository. If the server has since
                    // disappeared, GetServers returns an empty list and this method returns null
                    // even though a tag was selected.
                    var servers = this.GetServers(new List<string>(new[] { identityTag }), true);
                    if (servers.Count > 0)
                    {
                        return servers[0];
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the identity tag of the server in the update hierarchy designated as the authoritative server.
        /// </summary>
        /// <returns>The identity tag of the authoritative server if one is resolved; otherwise null.</returns>
        [SuppressMessage("Microsoft.Contracts", "Ensures-20-415", Justification = "Believe all the tests pass but code checker has not been convinced.")]
        [SuppressMessage("Microsoft.Contracts", "Ensures-22-415", Justification = "Believe all the tests pass but code checker has not been convinced.")]
        [SuppressMessage("Microsoft.Contracts", "Ensures-2-415", Justification = "Believe all the tests pass but code checker has not been convinced that this will not return a null.")]
        public string GetServerIdentityTag()
        {
            lock (this.locker)
            {
                // Ensure that we have a candidate, either mandated via an override
                // or otherwise.
                var overrideServer = this.GetAuthoritativeServerFromOverride();
                // An override that resolves to a known server replaces the selection outright. In
                // that case candidates are not refreshed and the clocks are not reset. An override
                // address that is not found falls back to normal selection.
                if (overrideServer != null)
                {
                    this.currentAuthoritativeServerIdentityTag = overrideServer.IdentityTag;
                }
                else
                {
                    // Candidates are refreshed on every call so that
                    // SelectCandidateAuthoritativeServer works from the current hierarchy. The
                    // existing selection is reconsidered only when none is held or a watched clock
                    // has changed.
                    this.RefreshCandidateAuthoritativeServers();
                    if (this.currentAuthoritativeServerIdentityTag == null || this.ClockWatcher.HaveClocksChanged())
                    {
                        this.currentAuthoritativeServerIdentityTag = this.SelectCandidateAuthoritativeServer();
                    }
                    // The clock baseline is reset after each non-override pass, so a clock change
                    // triggers only one reselection.
                    this.ClockWatcher.RefreshClocks();
                }

                return this.currentAuthoritativeServerIdentityTag;
            }
        }

        /// <summary>
        /// Gets the identity tags of the candidate servers in the update hierarchy from which an
        /// authoritative server could be selected.
        /// </summary>
        /// <returns>
        /// The identity tags of the candidate servers in the update hierarchy, never null.
        /// </returns>
        [SuppressMessage("Microsoft.Contracts", "Ensures-5-415", Justification = "Believe this is impossible as old information is returned if the refresh fails.")]
        [SuppressMessage("Microsoft.Contracts", "Requires-2-416", Justification = "Believe the Exceptions::IfNull, EnsuresOldTool compile time tests break for no discernable reason.")]
        public string[] GetCandidateServerIdentityTags()
        {
            lock (this.locker)
            {
                this.RefreshCandidateAuthoritativeServers();
                return this.candidateServerIdentityTags.ToArray();
            }
        }

        #endregion

        /// <summary>
        /// Represents the services related to the data management service.
        /// </summary>
        private ISddmaService sddmaService;

        /// <summary>
        /// The monitor for the update hierarchy.
        /// </summary>
        private IUpdateHierarchyMonitor updateHierarchyMonitor;

        /// <summary>
        /// The monitor to get data from a set of servers associated with a do action on a set of servers.
        /// </summary>
        private IServerDataMonitor serverDataMonitor;

        /// <summary>
        /// Represents the system environment.
        /// </summary>
        private ISystemEnvironment systemEnvironment;

        /// <summary>
        /// The clock watcher.
        /// </summary>
        private ClockWatcher clockWatcher;

        /// <summary>
        /// Gets servers indicated by tokens.
        /// </summary>
        /// <param name="tokens">The tokens.</param>
        /// <param name="tokensAreIdentityTags">If true, then each token is an identity tag; otherwise, each is an endpoint address.</param>
        /// <returns>The servers that were found.</returns>
        [SuppressMessage("Microsoft.Contracts", "Ensures-53-415", Justification = "Believe the Exceptions::IfNull, EnsuresOldTool compile time tests break for no discernable reason.")]
        [SuppressMessage("Microsoft.Contracts", "Requires-31-416", Justification = "Believe the Exceptions::IfNull, EnsuresOldTool compile time tests break for no discernable reason.")]
        private List<IServer> GetServers(List<string> tokens, bool tokensAreIdentityTags)
        {
            // Look for any servers that match.
            var unitOfWork = this.Service.CreateUnitOfWork();
            Contract.Assert(unitOfWork != null);

            var serverRepository = this.Service.CreateServerRepository(unitOfWork);
            Contract.Assert(serverRepository != null);

            List<IServer> servers = new List<IServer>();
            // Tokens that match no server are logged and skipped, so the result can be shorter
            // than the input or empty. A repository exception other than ObjectNotFoundException
            // propagates, and in that case Discard is not reached.
            foreach (var token in tokens)
            {
                Contract.Assert(String.IsNullOrEmpty(token) == false);
                try
                {
                    IServer server = null;

                    if (tokensAreIdentityTags)
                    {
                        server = serverRepository.GetByIdentityTag(token);
                    }
                    else
                    {
                        server = serverRepository.GetByEndpointAddress(token);
                    }
                    Contract.Assert(server != null);
                    servers.Add(server);
                }
                catch (Management.Dali.ObjectNotFoundException)
                {
                    log.WarnFormat("Server with {0} {1} not found.", tokensAreIdentityTags ? "identity tag" : "endpoint address", token);
                }
            }

            // The unit of work is used only for reads and is discarded rather than committed.
            unitOfWork.Discard();

            return servers;
        }

        /// <summary>
        /// Gets the specified authoritative server from an override.
        /// </summary>
        /// <returns>The authoritative server if found; otherwise null.</returns>
        [SuppressMessage("Microsoft.Contracts", "Ensures-18-415", Justification = "Believe this is a CodeContract bug -- the ensures is clearly stated as 'ensures(...)'.")]
        [SuppressMessage("Microsoft.Contracts", "Ensures-1-415", Justification = "Believe this is a CodeContract bug -- the ensures is clearly stated as 'ensures(...)'.")]
        private IServer GetAuthoritativeServerFromOverride()
        {
            string overrideAuthoritativeServerEndpointAddress = this.GetOverride();

            if (string.IsNullOrEmpty(overrideAuthoritativeServerEndpointAddress))
            {
                log.Info("No overriding authoritative server endpoint address has been specified.");
                return null;
            }

            log.InfoFormat("Attempting to use the overriding authoritative server endpoint address '{0}'.", overrideAuthoritativeServerEndpointAddress);
            // The override is matched by endpoint address, not by identity tag. The caller then
            // stores the found server's identity tag.
            var servers = this.GetServers(new List<string>(new[] { overrideAuthoritativeServerEndpointAddress }), false);
            if (servers.Count == 0)
            {
                log.WarnFormat("The endpoint address '{0}' is not that of a known server.", overrideAuthoritativeServerEndpointAddress);
                return null;
            }

            Contract.Assert(servers.Count == 1);
            var server = servers[0];
            Contract.Assert(server != null);
            Contract.Assert(server.EndpointAddress == overrideAuthoritativeServerEndpointAddress);
            log.InfoFormat("Found server with the endpoint address '{0}'.", server.EndpointAddress);

            Contract.Ensures(server != null);
            return server;
        }

        /// <summary>
        /// Selects the authoritative server from the list of candidates.
        /// </summary>
        /// <returns>The identity tag of the authoritative server candidate selected, if any; otherwise null.</returns>
        [SuppressMessage("Microsoft.Contracts", "Ensures-1-416", Justification = "The InfoFormat achieves the declared ensures is that point.")]
        [SuppressMessage("Microsoft.Contracts", "Ensures-1-415", Justification = "The InfoFormat achieves the declared ensures is that point.")]
        [SuppressMessage("Microsoft.Contracts", "Requires-1-416", Justification = "The check of the candidates for containment of the current authoritative server is done before the candidates is dereferenced.")]
        private string SelectCandidateAuthoritativeServer()
        {
            // With no candidates there is nothing to score, so the selection is cleared. The
            // caller stores this null, which forces a fresh selection and candidate refresh on the
            // next call to GetServerIdentityTag.
            if (this.candidateServerIdentityTags.Count == 0)
            {
                log.Info("No authoritative server found -- the update hierarchy appears to not have any configured servers.");
                return null;
            }

            // Get the server history data for the potential candidates.
            string serversData = this.ServerDataMonitor.GetData(this.candidateServerIdentityTags.ToArray());

            // Parse the data into records keyed by identity tag.
            var records = (from line in serversData.Split("\r\n".ToCharArray(), StringSplitOptions.RemoveEmptyEntries)
                           let record = line.Split("\t".ToCharArray())
                           where int.Parse(record[1].Trim(), CultureInfo.InvariantCulture) != 0
                           select record).ToDictionary(record => record[0].Trim());

            // Records come from tab-separated lines keyed by the trimmed first field, and lines
            // whose second field parses to zero are dropped. Every candidate can be filtered out
            // this way even when the candidate list itself was not empty. ToDictionary throws on a
            // repeated identity tag, and int.Parse throws on a non-numeric second field.
            if (records.Count == 0)
            {
                log.Warn("No authoritative server found -- the update hierarchy appears to have become empty.");
                return null;
            }

            // Consider what time it is now. We need the current time to qualify a candidate
            // as still being authoritative.
            var now = DateTime.UtcNow;

            // Make a dictionary that gives the timespan of last server sync.
            var candidateTimeSinceLastUpdateLookup
                = records.ToDictionary(pair => pair.Key, pair => pair.Value[7].Trim().Length > 0 ? now - DateTime.FromOADate(double.Parse(pair.Value[7].Trim(), CultureInfo.InvariantCulture)) : TimeSpan.MaxValue);

            // Make a dictionary that gives the endpoint address of each candidate.
            var candidateEndpointAddressLookup
                = records.ToDictionary(pair => pair.Key, pair => pair.Value[4].Trim());

            // Make a dictionary that gives the name of each candidate.
            var candidateNameLookup
                = records.ToDictionary(pair => pair.Key, pair => pair.Value[3].Trim());

            // The seventh field is an OLE Automation date. When it is blank the candidate gets
            // TimeSpan.MaxValue, so it fails every twenty-four hour test and sorts last in the
            // fallback. For example, a value one and a half days old gives 36 hours and fails the
            // test, while one 0.5 days old gives 12 hours and passes.
            log.InfoFormat("Selecting authoritative server from {0} candidates.", records.Count);

            // Find the local server amongst the candidates by its name.
            string serverInHighestForeUpdateHierarchy
                = candidateNameLookup
                    .FirstOrDefault(pair => Server.AreSameHostName(pair.Value, Environment.MachineName)
                                            || Server.AreSameHostName(pair.Value, Environment.MachineName.Split(".".ToCharArray())[0]))
                    .Key;

            // The local server is matched by its full machine name or by the part before the first
            // dot, so "host.corp.local" also matches a candidate named "host". FirstOrDefault on a
            // dictionary yields a default pair with a null Key when nothing matches, and the check
            // below relies on that.
            string selectedCandidateIdentityTag = null;

            if (!String.IsNullOrEmpty(serverInHighestForeUpdateHierarchy))
            {
                log.InfoFormat("The local server is one of the candidates.");

                // When the local server is already the current selection, nothing is assigned
                // here. Control falls through to the previous-selection branch, which keeps it
                // only if it updated within twenty-four hours. Otherwise the most-recent fallback
                // decides.
                if (this.currentAuthoritativeServerIdentityTag == serverInHighestForeUpdateHierarchy)
                {
                    log.InfoFormat("Local server is already authoritative.");
                }
                else
                {
                    log.Info("The local server is currently not authoritative.");
                    // The local server wins over the previous selection only if its last update is
                    // at most exactly twenty-four hours old. A gap of 24:00:00 still qualifies.
                    if (candidateTimeSinceLastUpdateLookup[serverInHighestForeUpdateHierarchy] <= TwentyFourHours)
                    {
                        log.Info("The local server has now become authoritative as it has downloaded updates within the past 24 hours.");
                        selectedCandidateIdentityTag = serverInHighestForeUpdateHierarchy;
                    }
                    else
                    {
                        log.Info("The local server will not become the authoritative server as it has not downloaded updates within the past 24 hours.");
                    }
                }
            }

            // The previous selection is consulted only when the local server was not chosen. It is
            // kept only while it is still among the filtered records and updated within
            // twenty-four hours.
            if (selectedCandidateIdentityTag == null)
            {
                if (this.currentAuthoritativeServerIdentityTag == null)
                {
                    log.Info("No authoritative server was previous selected.");
                }
                else
                {
                    log.InfoFormat("Previously selected authoritative server is '{0}'.", this.currentAuthoritativeServerIdentityTag);
                    // The lookup is checked for the key first because the indexer would throw for
                    // a server that has dropped out of the records.
                    if (candidateTimeSinceLastUpdateLookup.ContainsKey(this.currentAuthoritativeServerIdentityTag))
                    {
                        log.Info("Previously selected authoritative server is one of the candidates.");
                        if (candidateTimeSinceLastUpdateLookup[this.currentAuthoritativeServerIdentityTag] <= TwentyFourHours)
                        {
                            log.Info("Previously selected authoritative server will remain authoritative as it has downloaded updates in the past 24 hours.");
                            selectedCandidateIdentityTag = this.currentAuthoritativeServerIdentityTag;
                        }
                        else
                        {
                            log.Info("Previously selected authoritative server cannot continue to be authoritative as it has not downloaded updates in the past 24 hours.");
                        }
                    }
                    else
                    {
                        log.Info("Previously selected authoritative server is no longer one of the candidates.");
                    }
                }
            }

            // Fall back to the candidate that has updated most recently.
            if (selectedCandidateIdentityTag == null)
            {
                // This sorts ascending by time since the last update, so the smallest gap, which
                // is the most recent download, comes first. Records is non-empty at this point, so
                // First cannot throw. Ties fall to whichever entry the dictionary yields first.
                log.Info("Sorting candidates giving preference to those that have most recently downloaded updates.");
                selectedCandidateIdentityTag
                    = candidateTimeSinceLastUpdateLookup.OrderBy(pair => pair.Value).First().Key;
                Contract.Assert(selectedCandidateIdentityTag != null);
            }

            // The selected tag always comes from the records keys, so both lookups are expected to
            // hold it.
            log.InfoFormat("Selecting the server '{0}' with the endpoint address '{1}' as the authoritative server.", candidateNameLookup[selectedCandidateIdentityTag], candidateEndpointAddressLookup[selectedCandidateIdentityTag]);

            Contract.Ensures(!string.IsNullOrEmpty(selectedCandidateIdentityTag));
            return selectedCandidateIdentityTag;
        }

        /// <summary>
        /// Refreshes the candidate authoritative servers from the update hierarchy.
        /// </summary>
        private void RefreshCandidateAuthoritativeServers()
        {
            Contract.Assert(this.UpdateHierarchyMonitor != null);
            Contract.Assert(this.Service != null);

            // Track the time it takes to load the hierarchy.
            var stopwatch = Stopwatch.StartNew();

            // Get a fresh copy of the update hierarchy.
            log.Info("Begin loading update hierarchy.");
            IUpdateHierarchy fresh = this.UpdateHierarchyMonitor.GetUpdateHierarchy();
            Contract.Assert(fresh != null);
            log.InfoFormat("End loading update hierarchy. Took {0}ms.", stopwatch.ElapsedMilliseconds);

            // Find servers that are updating from Evtenia and those from other locations.
            var serversUpdatingFromEvtenia = new HashSet<string>();
            var serversUpdatingFromElsewhere = new HashSet<string>();
            foreach (var location in fresh.GetRootUpdatingLocationAddresses())
            {
                Contract.Assert(String.IsNullOrEmpty(location) == false);
                log.DebugFormat("Found root location '{0}'.", location);

                // Each root location is classed as the default source or not. Every server
                // updating from it goes into the matching set, and the sets remove any duplicates.
                bool isEvteniaLocation = Location.IsDefaultSourceAddress(location);
                foreach (var server in fresh.GetIdentityTagsOfServersUpdatingFromLocation(location))
                {
                    Contract.Assert(server != null);

                    if (isEvteniaLocation)
                    {
                        serversUpdatingFromEvtenia.Add(server);
                        log.DebugFormat("Found candidate authoritative server with the identity tag {0}, updating from Evtenia.", server);
                    }
                    else
                    {
                        serversUpdatingFromElsewhere.Add(server);
                        log.DebugFormat("Found candidate authoritative server with the identity tag {0}, updating from an unmanaged location.", server);
                    }
                }
            }

            log.DebugFormat("Number of servers updating from Evtenia: {0}.", serversUpdatingFromEvtenia.Count);
            log.DebugFormat("Number of servers updating from unmanaged locations: {0}.", serversUpdatingFromElsewhere.Count);

            // The candidates are those updating from Evtenia or if none are, then those
            // updating from another location.
            this.candidateServerIdentityTags
                = serversUpdatingFromEvtenia.Count > 0
                ? serversUpdatingFromEvtenia.ToList()
                : serversUpdatingFromElsewhere.ToList();
        }
    }
}
