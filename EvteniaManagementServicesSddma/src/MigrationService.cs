/*
 * Migrates one server from its legacy configuration to a set of policies held in the local
 * repositories. Start marks the server as in progress and runs MigrateServer, either on the thread
 * pool or on the calling thread. MigrateServer sends a migration check request and waits for the
 * reply handler or a cancel. ProcessMigrationData then turns the reply's upstream sources, CIDs,
 * packages and schedules into upstream, downstream, subscription, updating, server-subscription
 * and schedule policies, applies them, and watches the server's first update. Each policy helper
 * opens its own unit of work and commits or discards it before returning. The `state` and
 * `currentStatus` fields are shared by the worker thread, the reply callbacks and the public
 * Cancel, Retry and status members.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Threading;
using log4net;
using Evtenia.Management.Auditing.Interfaces;
using Evtenia.Management.Common;
using Evtenia.Management.Common.Dali;
using Evtenia.Management.Dali;
using Evtenia.Management.Data.Common.Dali;
using Evtenia.Management.DomainInfrastructure;
using Evtenia.Management.Notifications;
using Evtenia.Management.Protocol;
using Evtenia.Management.Protocol.Parser;
using Evtenia.Management.Sddma;
using Evtenia.Management.Security;
using Endpoint = Evtenia.Management.Endpoint;
using IUnitOfWork = Evtenia.Management.DomainInfrastructure.IUnitOfWork;
using Package = Evtenia.Management.Protocol.Parser.Package;
using SystemVariableName = Evtenia.Management.SystemVariableName;
using UpdateLocation = Evtenia.Management.Sddma.UpdateLocation;
using DaySchedule = Evtenia.Management.Sddma.DaySchedule;
using SourceSite = Evtenia.Management.Sddma.SourceSite;
using TargetSite = Evtenia.Management.Sddma.TargetSite;
using Credentials = Evtenia.Management.Sddma.Credentials;
using Exception = System.Exception;
using MigrationResult = Evtenia.Management.Sddma.MigrationResult;
using ProductRelease = Evtenia.Management.Sddma.ProductRelease;
using ProductReleaseType = Evtenia.Management.Sddma.ProductReleaseType;
using SubscriptionPolicy = Evtenia.Management.Sddma.SubscriptionPolicy;
using UpdateInterval = Evtenia.Management.Sddma.UpdateInterval;
using UpdatingPolicy = Evtenia.Management.Sddma.UpdatingPolicy;

namespace Evtenia.Management.Services.Sddma
{
    /// <summary>
    /// Each instance drives at most one migration per MigrationState: Start requires an
    /// uninitialised state, and Retry installs a fresh one before calling Start again. All
    /// dependencies are internal settable properties and must be assigned before Start, because
    /// most methods assert that the one they use is non-null.
    /// </summary>
    internal class MigrationService : IMigrationService
    {
        /// <summary>
        /// Static so that the static helpers, such as AreAllLegacyUpdatingPolicyCidsOnSingleHost,
        /// can log as well.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(MigrationService));

        #region Constants

        /// <summary>
        /// 300 * 1000 ms, that is 5 minutes. WaitForProductReleasesData divides it by 1000 to get
        /// 300 polls of one second each. The field is not readonly, so code in the same assembly
        /// can change the wait.
        /// </summary>
        internal static int MaxWaitForProductReleasesData = 300 * 1000;
        /// <summary>
        /// Poll interval in milliseconds. It is only used to derive NumIntervalsToWaitForReply and
        /// TimeoutForReply when the type is initialised. Changing it later does not recompute them.
        /// </summary>
        internal static int IntervalWhileWaitingForReply = 5000;
        /// <summary>
        /// 15 minutes in milliseconds divided by the 5000 ms interval gives 180 intervals.
        /// </summary>
        internal static int NumIntervalsToWaitForReply = 15 * 60 * 1000 / IntervalWhileWaitingForReply;
        /// <summary>
        /// Sleep between checks on the post-migration update in ProcessMigrationData.
        /// </summary>
        internal static int IntervalWhileWaitingForUpdateToFinish = 5000;
        /// <summary>
        /// 30 minutes in milliseconds divided by 5000 gives 360 checks, so the update is watched
        /// for about 30 minutes plus the time each check takes.
        /// </summary>
        internal static int NumIntervalsToWaitForUpdateToFinish = 30 * 60 * 1000 / IntervalWhileWaitingForUpdateToFinish;
        /// <summary>
        /// 180 * 5000 = 900000 ms, the WaitAny timeout for both replies in MigrateServer. Static
        /// initialisers run in textual order, so this must stay below the two fields it reads, or
        /// it would be computed from zeros.
        /// </summary>
        private static int TimeoutForReply = NumIntervalsToWaitForReply * IntervalWhileWaitingForReply;

        #endregion

        #region Fields

        /// <summary>
        /// Holds the server being migrated, the received migration data, the report, the reply and
        /// cancel events, and the cancel flag. It starts uninitialised, and Start and Retry replace
        /// it.
        /// </summary>
        private MigrationState state;

        /// <summary>
        /// Fine-grained progress marker. The reply handlers read it to decide whether a reply is
        /// expected, and CurrentStatus and IsInRecoverableErrorState expose it. It is written from
        /// the worker thread without a lock.
        /// </summary>
        private MigrationServiceStatus currentStatus = MigrationServiceStatus.Idle;

        /// <summary>
        /// Deserialises the XML content of legacy updating policies in GetLegacyUpdatingPolicies.
        /// </summary>
        private SddmaScribe<LegacyAUConfigurations> auPolicyScribe;

        #endregion

        #region Properties

        /// <summary>
        /// Source of units of work and repositories. It also applies, resets and updates the
        /// server's policies.
        /// </summary>
        internal ISddmaService Service { get; set; }

        /// <summary>
        /// Sends the check and delete requests and calls back the given reply handler when a reply
        /// arrives.
        /// </summary>
        internal IServerMessageReceiver Sender { get; set; }

        /// <summary>
        /// Polled for LastReceivedTime while waiting for product release data. It can start a
        /// metadata exchange and clear metadata after a failure.
        /// </summary>
        internal IManageWarehouseMetadata WarehouseMetadataManager { get; set; }

        /// <summary>
        /// Ticked with the failed-migration clock at the end of every MigrateServer run.
        /// </summary>
        internal IClockTicker ClockTicker { get; set; }

        /// <summary>
        /// Used once, after a successful migration, to push the new subscriptions to the server's
        /// endpoints.
        /// </summary>
        internal IAutomaticSubscriptionsAgent AutomaticSubscriptionsAgent { get; set; }

        /// <summary>
        /// Renders policy and schedule names. ProcessMigrationData initialises it and reinitialises
        /// it once new metadata has arrived.
        /// </summary>
        internal ITranslationService TranslationService { get; set; }

        /// <summary>
        /// Used by RaiseOrClearMigrationFailureAlert to add or clear the migration failure error.
        /// </summary>
        internal INotificationsService NotificationsService { get; set; }

        /// <summary>
        /// Performs the availability check of the primary upstream source in
        /// IsUpstreamWarehouseAvailable.
        /// </summary>
        internal INetworkConnectionVerifier NetworkConnectionVerifier { get; set; }

        /// <summary>
        /// Access to the system variables read for the small-business checks and written for the
        /// in-progress flag.
        /// </summary>
        internal ISystemEnvironment SystemEnvironment { get; set; }

        /// <summary>
        /// Stores base64-encoded passwords and returns the tag that Credentials keep in place of
        /// the password.
        /// </summary>
        internal ISecretCollector SystemSecretCollector { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Leaves the state uninitialised, so that Server returns null and IsInProgress returns
        /// false until Start is called.
        /// </summary>
        public MigrationService()
        {
            state = MigrationState.CreateUninitialised();

            // Encoding.Unicode is UTF-16 little-endian, the encoding used for the stored policy
            // XML.
            auPolicyScribe = new SddmaScribe<LegacyAUConfigurations>(Encoding.Unicode);
        }

        #endregion

        #region SmallBusiness registry related helpers

        /// <summary>
        /// Returns true if system environment (registry) value says the primary EMLibrary is the SBS
        /// </summary>
        private bool IsSmallBusinessInstallationBeingMigrated()
        {
            // The value is read again on every call, and ProcessMigrationData calls this inside
            // loops, including once per product instance inside the matching predicate.
            Contract.Assert(SystemEnvironment != null);

            // The variable name is the enum member's name as a string.
            string strValue = ((SystemVariableName)SystemVariableName.IsSmallBusinessInstallation).ToString();

            bool fIsSBS = false; // local, defaults to false

            // An attempt to read that value from registry
            if (!(SystemEnvironment.TryGetBoolValue(strValue, out fIsSBS)))
            {
                // A missing or unparsable value counts as not a small-business installation, so
                // callers take the normal path.
                return false; // the registry-value is absent or broken
            }

            return fIsSBS;
        }

        /// <summary>
        /// Returns true if system environment (registry) value says the primary EMLibrary is the SBS
        /// and has a Firewall deployed as well
        /// </summary>
        private bool IsSmallBusinessInstallationWithFirewallBeingMigrated()
        {
            // Reads the same variable as IsSmallBusinessInstallationBeingMigrated, but as a
            // string, so the two methods can disagree about one stored value.
            Contract.Assert(SystemEnvironment != null);

            string strValue = ((SystemVariableName)SystemVariableName.IsSmallBusinessInstallation).ToString();

            /*
             * SmallBusiness-install. registry value change from "True"/"False" to -> "0"/"1"
             * depending on having a Firewall deployed as well
             */
            string fIsSBS = null; // a default value is 'null'

            // An attempt to read that value from registry
            if (!(SystemEnvironment.TryGetStringValue(strValue, out fIsSBS)))
            {
                // A missing value means no firewall, and the caller then takes the no-firewall
                // product line.
                return false; // the registry-value is absent or broken
            }

            // The comparison is exact and ordinal, so "True", " 1" or "01" all count as no
            // firewall.
            return (fIsSBS == "1"); // "1" means there is a FireWall in the installation
        }

        /// <summary>
        /// Returns true on a succesful save, and vice versa
        /// </summary>
        private bool SaveLocalServerMigrationStatusInRegistry(int value)
        {
            // MigrateServer writes 1 before a local server's migration starts and 2 after it ends.
            // A false return only produces a warning there.
            Contract.Assert(SystemEnvironment != null);

            string strValue = ((SystemVariableName)SystemVariableName.MigrationInProgress).ToString();
            return SystemEnvironment.TrySetNumericValue(strValue, value);
        }

        #endregion

        #region Translation helpers

        /// <summary>
        /// Get the translation associated with the specified token in the migration package.
        /// </summary>
        /// <remarks>
        /// Return the default value, if the translation can not be found.
        /// </remarks>
        private string GetTranslation(string token, string defaultValue)
        {
            // An empty insert dictionary means the token is rendered without substitutions.
            return GetTranslation(token, defaultValue, new Dictionary<string, string>());
        }

        /// <summary>
        /// Get the translation associated with the specified token in the migration package, perform the inserts
        /// supplied by the specified dictionary.
        /// </summary>
        /// <remarks>
        /// Return the default value, if the translation can not be found.
        /// </remarks>
        private string GetTranslation(string token, string defaultValue, Dictionary<string, string> inserts)
        {
            // The token is looked up under the "Migration" component and rendered in the "short"
            // style. Each insert is added by key, so the translation text decides where the values
            // appear. A null or empty rendering falls back to defaultValue, for example "Payroll
            // (Migrated)" when no translation exists for the token.
            TranslatableEntity translatable = new TranslatableEntity(token, "Migration");
            foreach (KeyValuePair<string, string> kvp in inserts)
            {
                translatable.Inserts.Add(kvp.Key, kvp.Value);
            }
            Contract.Assert(TranslationService != null);
            string translated = TranslationService.Render(translatable, "short");

            return string.IsNullOrEmpty(translated) ? defaultValue : translated;
        }

        #endregion

        #region Name utility methods

        /// <summary>
        /// Replaces every character in Policy.InvalidNameChars with a space, then cuts the result
        /// to Policy.MaxPolicyNameLength. Replacing keeps the length, so only the cut shortens the
        /// name. For example, "A/B" becomes "A B" if '/' is invalid, and a name exactly at the
        /// maximum length is kept whole.
        /// </summary>
        private static string FixUpPolicyName(string policyName)
        {
            Contract.Requires(!string.IsNullOrEmpty(policyName));

            string name = policyName;

            foreach (char c in Policy.InvalidNameChars)
            {
                name = name.Replace(c, ' ');
            }

            if (name.Length > Policy.MaxPolicyNameLength)
            {
                name = name.Substring(0, Policy.MaxPolicyNameLength);
            }

            Contract.Ensures(!string.IsNullOrEmpty(name));
            return name;
        }

        /// <summary>
        /// Generate the name of the updating policy.
        /// </summary>
        private string GenerateUpdatingPolicyName(LegacyUpdatingPolicy legAuPolicy)
        {
            Contract.Requires(legAuPolicy != null);

            // English fallback when no translation exists. A legacy policy named "Servers" yields
            // "Servers (Migrated)". The same legacy name always maps to the same result, and
            // CreateOrUpdateUpdatingPolicy looks up by that name, so a rerun updates the earlier
            // policy instead of adding another.
            string name = string.Format("{0} (Migrated)", legAuPolicy.Name);
            Dictionary<string, string> inserts = new Dictionary<string, string>();
            inserts["LegacyUpdatingPolicyName"] = legAuPolicy.Name;
            string nameFromTranslation = GetTranslation("MigratedUpdatingPolicyNameFormat", name, inserts);
            Contract.Ensures(!string.IsNullOrEmpty(nameFromTranslation));
            return FixUpPolicyName(nameFromTranslation);
        }

        /// <summary>
        /// Generate a prefix for the name of the subscription policy
        /// to create from a legacy updating policy.
        /// </summary>
        /// <remarks>
        /// The subscription policy name will be of the form "<prefix>" or "<prefix> (1)",
        /// "<prefix> (2)" until a name can be found that is not in use.
        /// </remarks>
        private string GenerateSubscriptionPolicyNamePrefix(LegacyUpdatingPolicy legAuPolicy)
        {
            Contract.Requires(legAuPolicy != null);

            string prefix = null;

            // The default legacy policy takes the translated default subscription policy name, so
            // its prefix does not depend on the legacy name. Any other policy takes a name derived
            // from its own.
            if (legAuPolicy.IsDefault)
            {
                prefix = TranslationService.Translate("DefaultSubscriptionPolicyName", "Other", null);
            }
            else
            {
                // English fallback, used when the format token has no translation.
                string presetName = string.Format("Software for updating policy '{0}'", legAuPolicy.Name);
                Dictionary<string, string> inserts = new Dictionary<string, string>();
                inserts["UpdatingPolicyName"] = legAuPolicy.Name;
                prefix = GetTranslation("GeneratedSubscriptionPolicyForUpdatingPolicyNameFormat", presetName, inserts);
            }

            Contract.Ensures(!string.IsNullOrEmpty(prefix));

            // Cleaned like every other generated name, because the translated text or the inserted
            // legacy name may contain characters that policy names reject.
            return FixUpPolicyName(prefix);
        }

        /// <summary>
        /// Generate a prefix for the name of the subscription policy to create from a product release.
        /// </summary>
        /// <remarks>
        /// The subscription policy name will be of the form "<prefix>" or "<prefix> (1)",
        /// "<prefix> (2)" until a name can be found that is not in use.
        /// </remarks>
        private string GenerateSubscriptionPolicyNamePrefix(IProductReleasesData productReleaseData,
            IProductRelease subscription)
        {
            // Used for CIDs that no legacy policy references. The name starts from the release's
            // ToString and becomes "<line> <version>" text only when both parts can be translated.
            Contract.Requires(productReleaseData != null);
            Contract.Requires(subscription != null);

            // The fallback is cleaned before any translation is tried, so every early return
            // already gives a valid name.
            string prefix = FixUpPolicyName(string.Format("Software '{0}'", subscription.ToString()));

            string lineId = TranslationService.Translate(subscription.Line, "Line", "short");
            if (string.IsNullOrEmpty(lineId))
            {
                // With no translated product line, the plain "Software '...'" prefix is used.
                return prefix;
            }

            ITranslatable identifier = productReleaseData.LookupPresentableVersion(subscription);
            if (identifier == null)
            {
                // A release missing from the presentable versions also keeps the plain prefix.
                return prefix;
            }
            string version = TranslationService.Render(identifier, "short");

            Dictionary<string, string> inserts = new Dictionary<string, string>();
            // Example: a translated line "Server Protection" and version "10" give the insert
            // "Server Protection 10".
            inserts["SoftwareIdentifier"] = lineId + " " + version;

            string translation = GetTranslation("GeneratedSubscriptionPolicyForSoftwareNameFormat", prefix, inserts);
            Contract.Ensures(!string.IsNullOrEmpty(translation));
            // Cleaned a second time because the translated format can add invalid characters or
            // exceed the maximum length.
            return FixUpPolicyName(translation);
        }

        #endregion

        #region Helper methods for creating the any of the core server policies

        /// <summary>Checks if <paramref name="hostName"/> is that of the server being migrated.</summary>
        private bool IsHostNameOfServerBeingMigrated(string hostName)
        {
            // Needs an initialised state, because it compares against state.Server.Name.
            Contract.Requires(!string.IsNullOrEmpty(hostName));
            return MigrationUtils.AreHostNamesIdentical(state.Server.Name, hostName);
        }

        /// <summary>Create or load that <see cref="ILocation"/> for <paramref name="address"/>.</summary>
        private ILocation CreateOrLoadLocation(string address)
        {
            // Non-temporary, so a location that is not yet known is saved.
            return CreateOrLoadLocation(address, false);
        }

        /// <summary>Create or load that <see cref="ILocation"/> for <paramref name="address"/>.</summary>
        private ILocation CreateOrLoadLocation(string address, bool temporary)
        {
            // Looks the address up in its own unit of work. A found location is returned and the
            // unit of work discarded, since nothing changed. An unknown address makes GetByAddress
            // throw, and a new location is built. It is saved and committed unless temporary, in
            // which case it is returned unsaved. Exceptions other than GeneralException propagate
            // to the caller.
            Contract.Requires(!string.IsNullOrEmpty(address));
            Contract.Assert(Service != null);

            IUnitOfWork unitOfWork = Service.CreateUnitOfWork();
            Contract.Assert(unitOfWork != null);
            ILocationRepository locationRepo = Service.CreateLocationRepository(unitOfWork);
            Contract.Assert(locationRepo != null);
            ILocation location = null;
            try
            {
                location = locationRepo.GetByAddress(address);
                unitOfWork.Discard();
            }
            catch (GeneralException)
            {
                // GetByAddress throws when the address is unknown, so a new location is built
                // instead. Default source addresses are labelled "Evtenia" and made
                // bandwidth-optimised.
                location = new Location(Location.IsDefaultSourceAddress(address) ? "Evtenia" : "",
                    "",
                    address,
                    Location.IsDefaultSourceAddress(address)
                        ? LocationType.Predefined
                        : LocationType.UserDefined, "");
                // Temporary locations let the availability check probe an address without leaving
                // a new row behind.
                if (temporary)
                {
                    unitOfWork.Discard();
                }
                else
                {
                    // Added and committed in the same unit of work, so later lookups by this
                    // address find it.
                    locationRepo.Add(location);
                    unitOfWork.Commit();
                }
            }
            Contract.Ensures(location != null);
            return location;
        }

        /// <summary>
        /// Attempt to find the server associated with the specified default share address, or
        /// return false if it can not be found.
        /// </summary>
        /// <remarks>
        /// This method can be used to resolve circturlar dependency problems in the policies.
        /// </remarks>
        private bool TryGetServerByDefaultShareAddress(string address, out IServer existingServer)
        {
            // Loads the location as temporary, so an unknown address is not saved. Only a location
            // that records a publisher identity tag can lead to a server. A tag with no server
            // behind it gives false instead of throwing. The unit of work is discarded, so the
            // returned server is not attached to an open one.
            existingServer = null;
            IUnitOfWork unitOfWork = Service.CreateUnitOfWork();
            Contract.Assert(unitOfWork != null);
            ILocationRepository locationRepo = Service.CreateLocationRepository(unitOfWork);
            Contract.Assert(locationRepo != null);
            IServerRepository serverRepo = Service.CreateServerRepository(unitOfWork);
            Contract.Assert(serverRepo != null);
            ILocation location = CreateOrLoadLocation(address, true);
            Contract.Assert(location != null);
            if (!String.IsNullOrEmpty(location.PublisherIdentityTag))
            {
                try
                {
                    existingServer = serverRepo.GetByIdentityTag(location.PublisherIdentityTag);
                    Contract.Assert(existingServer != null);
                }
                catch (ObjectNotFoundException)
                {
                }
            }
            unitOfWork.Discard();

            return existingServer != null;
        }

        /// <summary>Create a source site for the specified <paramref name="upstreamSource"/>.</summary>
        private bool ExtractSourceSite(UpstreamSource upstreamSource, out SourceSite sourceSite)
        {
            // Non-temporary: secrets go to permanent storage and the location is saved.
            return ExtractSourceSite(upstreamSource, out sourceSite, false);
        }

        /// <summary>Create a source site for the specified <paramref name="upstreamSource"/>.</summary>
        private bool ExtractSourceSite(UpstreamSource upstreamSource, out SourceSite sourceSite, bool temporary)
        {
            // Builds the site address from the source's UNC or HTTP settings, stores the passwords
            // through the secret collector and loads or creates the location. It returns false,
            // with sourceSite left null, when no usable address results. A UNC host that belongs
            // to a known server is swapped for that server's default share and credentials.
            sourceSite = null;

            // Note that an HTTP upstream source may also be a Evtenia Source

            UncSource uncSource = upstreamSource.Item as UncSource;
            HttpSource httpSource = upstreamSource.Item as HttpSource;

            // Empty user names and passwords are kept as empty strings, not nulls, because they
            // are later encoded and stored.
            string sourceAddress = null;
            string userName = null;
            string password = null;
            string proxyHost = null;
            string proxyUser = null;
            string proxyPass = null;
            int proxyPort = 0;
            bool shouldUseProxy = false;
            ICredentials sourceCreds = null;
            ICredentials proxyCredentials = null;

            if (uncSource != null)
            {
                // Null settings become empty strings, so an absent uri ends as an empty address
                // and a false return further down.
                sourceAddress = uncSource.uri ?? "";
                userName = uncSource.user ?? "";
                password = uncSource.password ?? "";

                if (sourceAddress.Length > 0)
                {
                    string hostInAddress = null;
                    // A UNC address whose host cannot be read stops the method before any secret
                    // is stored.
                    if (!MigrationUtils.GetHostNameFromUncAddress(sourceAddress, out hostInAddress))
                    {
                        log.ErrorFormat("Failed to read host name from unc address {0}.", sourceAddress);
                        return false;
                    }
                    Contract.Assert(!string.IsNullOrEmpty(hostInAddress));

                    IServer existingServer = null;
                    // Example: \\host1\share where host1 is a known server becomes that server's
                    // default target address, and the given user name and password are not used.
                    if (TryGetServerByHostName(hostInAddress, out existingServer))
                    {
                        Contract.Assert(existingServer != null);

                        // Ensure the default share will be used instead of the specifed one.
                        ILocation defaultTarget = Location.CreateDefaultTargetLocation(existingServer);
                        sourceAddress = defaultTarget.Address;
                        // Indicate that the credentials of the default share should be used.
                        sourceCreds = existingServer.DefaultShareCredentials;
                    }
                    else
                    {
                        // Assume the address is at least a root share; the 'EvteniaUpdate' folder is appended.
                        if (!sourceAddress.EndsWith("\\"))
                        {
                            // The separator is added only when missing, so "\\h\s" and "\\h\s\"
                            // both get the same single backslash before the folder name.
                            sourceAddress += @"\";
                        }
                        sourceAddress += @"EvteniaUpdate";

                        // Indicate that the credentials specified with the <Share> should be used.
                        sourceCreds = null;
                    }
                }
            }
            else if (httpSource != null)
            {
                // An HTTP source may also carry proxy settings, which are read next.
                sourceAddress = httpSource.uri ?? "";
                userName = httpSource.user ?? "";
                password = httpSource.password ?? "";
                // http sever source may have a proxy. Get the optional proxy settings from the source.
                if (httpSource.proxyserver != null)
                {
                    proxyHost = httpSource.proxyserver.address ?? "";
                    proxyUser = httpSource.proxyserver.user ?? "";
                    proxyPass = httpSource.proxyserver.password ?? "";
                    // The port is copied even when the proxy address is empty. Only shouldUseProxy
                    // decides whether the proxy is used.
                    proxyPort = httpSource.proxyserver.port;
                }

                // The proxy is used only when a proxy host is given. Proxy credentials may still
                // be built from a user name or password alone.
                shouldUseProxy = !string.IsNullOrEmpty(proxyHost);

                if (sourceAddress.Length > 0)
                {
                    // A databank address is replaced by the fixed name "EVTENIA" instead of
                    // getting the folder appended.
                    if (MigrationUtils.IsEvteniaDatabankAddress(sourceAddress))
                    {
                        sourceAddress = "EVTENIA";
                    }
                    else
                    {
                        // Assume the hostname at least points to a root folder, the 'EvteniaUpdate' is appended.
                        if (!sourceAddress.EndsWith("/"))
                        {
                            sourceAddress += @"/";
                        }
                        sourceAddress += @"EvteniaUpdate";
                    }

                    // Indicate that the credentials specified with the <Share> should be used.
                    sourceCreds = null;
                }
            }
            else
            {
                // If the assertion does not stop execution, sourceAddress stays null and the check
                // below returns false.
                Contract.Assert(false, "Schema is ahead of code.");
            }

            // Covers an absent uri, an empty uri and an unknown source type. Nothing has been
            // stored yet at this point.
            if (string.IsNullOrEmpty(sourceAddress))
            {
                return false;
            }

            // Reached only with a non-empty address, and the collector is needed for both secrets
            // below.
            Contract.Assert(SystemSecretCollector != null);

            // Authentication/connection credentials
            if (sourceCreds == null)
            {
                // The password's UTF-8 bytes are base64-encoded, and only the returned tag is kept
                // in the credentials. Example: "pw" encodes to "cHc=". An empty password encodes
                // to an empty string and is still stored.
                string authBase64Encoded = Convert.ToBase64String(Encoding.UTF8.GetBytes(password));
                // Temporary sites store temporary secrets, so a probe does not add permanent
                // secrets.
                string authTag = temporary ?
                    SystemSecretCollector.AddTemporarySecret(authBase64Encoded, false) :
                    SystemSecretCollector.AddSecret(authBase64Encoded, false);
                sourceCreds = new Credentials(userName, authTag);
            }

            // Proxy authentication credentials (optional)
            if (!string.IsNullOrEmpty(proxyUser) || !string.IsNullOrEmpty(proxyPass))
            {
                // Proxy credentials are built when either the proxy user or the proxy password is
                // non-empty, and they are stored the same way as the source password.
                string proxyAuthBase64Encoded = Convert.ToBase64String(Encoding.UTF8.GetBytes(proxyPass));
                string proxyAuthTag = temporary ?
                    SystemSecretCollector.AddTemporarySecret(proxyAuthBase64Encoded, false) :
                    SystemSecretCollector.AddSecret(proxyAuthBase64Encoded, false);
                proxyCredentials = new Credentials(proxyUser, proxyAuthTag);
            }

            // The location is created or loaded only after the secrets are stored. A temporary
            // site leaves an unknown address unsaved.
            ILocation location = CreateOrLoadLocation(sourceAddress, temporary);
            Contract.Assert(location != null);
            Contract.Assert(sourceCreds != null);

            // Create the source site
            if (shouldUseProxy)
            {
                // Default proxy credentials are used when a proxy host is set but no proxy user
                // name or password was given.
                if (proxyCredentials == null)
                    proxyCredentials = Credentials.CreateDefault();

                // The four-argument constructor is used only when a proxy host exists. Otherwise
                // the site is built without any proxy specification.
                sourceSite = new SourceSite(location, sourceCreds,
                    new ProxySpecification(proxyHost, proxyPort, proxyCredentials), true);
            }
            else
            {
                sourceSite = new SourceSite(location, sourceCreds);
            }

            Contract.Ensures(sourceSite != null);
            return true;
        }

        /// <summary>
        /// Get the single <see cref="IUpstreamPolicy"/> for the migrating server.
        /// </summary>
        /// <returns>a DAL unit of work object. This object must be committed or 
        /// disposed when no longer needed.</returns>
        private IUnitOfWork LoadUpstreamPolicy(out IUpstreamPolicy upstreamPolicy)
        {
            // GetByServer needs an initialised state. The returned policy is tracked by the
            // returned unit of work, so changes count only if that unit is committed.
            upstreamPolicy = null;
            IUnitOfWork unitOfWorkForUpstreamPolicy = Service.CreateUnitOfWork();
            Contract.Assert(unitOfWorkForUpstreamPolicy != null);
            IUpstreamPolicyRepository repo = Service.CreateUpstreamPolicyRepository(unitOfWorkForUpstreamPolicy);
            Contract.Assert(repo != null);
            upstreamPolicy = repo.GetByServer(state.Server);
            Contract.Ensures(upstreamPolicy != null);
            Contract.Ensures(unitOfWorkForUpstreamPolicy != null);
            return unitOfWorkForUpstreamPolicy;
        }

        /// <summary>
        /// Replaces the server's upstream sources with the primary source at index 0 and, if it can
        /// be built, the secondary at index 1. It returns false and discards everything when the
        /// primary cannot be built. A failing secondary only logs a warning.
        /// </summary>
        private bool CreateOrUpdateUpstreamPolicy(UpstreamSources upstreamSources,
            bool ignoreProxy,
            out IUpstreamPolicy upstreamPolicy)
        {
            upstreamPolicy = null;

            Contract.Requires(upstreamSources != null);
            Contract.Requires(upstreamSources.primarySource != null);

            IUnitOfWork unitOfWorkForUpstreamPolicy = LoadUpstreamPolicy(out upstreamPolicy);
            Contract.Assert(unitOfWorkForUpstreamPolicy != null);
            Contract.Assert(upstreamPolicy != null);
            // The old sources are removed first, so a repeat migration replaces them instead of
            // adding to them.
            upstreamPolicy.RemoveAllSources();

            SourceSite sourceSite;
            if (!ExtractSourceSite(upstreamSources.primarySource, out sourceSite))
            {
                log.ErrorFormat(
                    "Failed to create an upstream source site from the primary source specified in the migration data received from {0}",
                    state.Server.EndpointAddress);
                // Discarding also drops the RemoveAllSources call, so the stored policy keeps its
                // previous sources.
                unitOfWorkForUpstreamPolicy.Discard();
                return false;
            }
            Contract.Assert(sourceSite != null);
            if (ignoreProxy)
            {
                // Applied when the availability check passed only without the proxy, so the saved
                // primary matches the check that succeeded.
                sourceSite.UseProxy = false;
            }
            upstreamPolicy.AddSource(sourceSite, 0);

            if (upstreamSources.secondarySource != null)
            {
                SourceSite secondarySite = null;
                if (ExtractSourceSite(upstreamSources.secondarySource, out secondarySite))
                {
                    Contract.Assert(secondarySite != null);
                    // ignoreProxy is not applied to the secondary source, which keeps whatever
                    // proxy its settings give.
                    upstreamPolicy.AddSource(secondarySite, 1);
                }
                else
                {
                    log.WarnFormat(
                        "Failed to create an upstream source site from the secondary source specified in the migration data received from {0}",
                        state.Server.EndpointAddress);
                }
            }

            // One commit saves the source removal and both additions together.
            unitOfWorkForUpstreamPolicy.Commit();

            Contract.Ensures(upstreamPolicy != null);
            return true;
        }

        /// <summary>
        /// Get the single <see cref="IDownstreamPolicy"/> for the migrating server.
        /// </summary>
        /// <returns>a DAL unit of work object. This object must be committed or 
        /// disposed when no longer needed.</returns>
        private IUnitOfWork LoadDownstreamPolicy(out IDownstreamPolicy downstreamPolicy)
        {
            // GetByServer needs an initialised state. The caller must commit or discard the
            // returned unit of work.
            downstreamPolicy = null;
            IUnitOfWork unitOfWorkForDownstreamPolicy = Service.CreateUnitOfWork();
            Contract.Assert(unitOfWorkForDownstreamPolicy != null);
            IDownstreamPolicyRepository repo = Service.CreateDownstreamPolicyRepository(unitOfWorkForDownstreamPolicy);
            Contract.Assert(repo != null);
            downstreamPolicy = repo.GetByServer(state.Server);
            Contract.Ensures(downstreamPolicy != null);
            Contract.Ensures(unitOfWorkForDownstreamPolicy != null);
            return unitOfWorkForDownstreamPolicy;
        }

        /// <summary>
        /// Create or update the downstream policy.
        /// </summary>
        private bool CreateOrUpdateDownstreamPolicy(TargetSite targetSiteForDistribution,
            out IDownstreamPolicy downstreamPolicy)
        {
            // A default-target site replaces the DefaultTarget. Any other site replaces the first
            // existing target with the same address, or is added as a new one. The method returns
            // true whenever it returns; repository errors propagate as exceptions.
            Contract.Requires(targetSiteForDistribution != null);

            downstreamPolicy = null;
            IUnitOfWork unitOfWorkForDownstreamPolicy = LoadDownstreamPolicy(out downstreamPolicy);
            Contract.Assert(unitOfWorkForDownstreamPolicy != null);
            Contract.Assert(downstreamPolicy != null);
            if (targetSiteForDistribution.Location.IsDefaultTarget)
            {
                downstreamPolicy.DefaultTarget = targetSiteForDistribution;
                log.InfoFormat(
                    "Updated default target object in downstream policy while while migrating server {0}",
                    state.Server.IdentityTag);
            }
            else
            {
                ILocationSpecification existingSpec = null;
                // The search stops at the first match, so only one existing target with the same
                // address is replaced.
                foreach (ILocationSpecification spec in downstreamPolicy.Targets)
                {
                    Contract.Assert(spec != null);
                    if (spec.Location.HasSameAddress(targetSiteForDistribution.Location))
                    {
                        existingSpec = spec;
                        break;
                    }
                }
                if (existingSpec != null)
                {
                    downstreamPolicy.RemoveTarget(existingSpec);
                    log.InfoFormat(
                        "Removed existing target site {1} to the downstream policy while while migrating server {0}",
                        state.Server.IdentityTag, existingSpec.Location.Address);
                    // The new site takes over the removed site's SiteId, so the replacement keeps
                    // the old target's id instead of getting a new one.
                    targetSiteForDistribution.SiteId = existingSpec.SiteId;
                }
                downstreamPolicy.AddTarget(targetSiteForDistribution);
                log.InfoFormat(
                    "Added target site {1} to the downstream policy while while migrating server {0}",
                    state.Server.IdentityTag, targetSiteForDistribution.Location.Address);
            }
            // The removal and the addition are saved in one commit.
            unitOfWorkForDownstreamPolicy.Commit();
            return true;
        }

        /// <summary>
        /// Get the <see cref="IServerSubscriptionPolicy"/> for the migrating server.
        /// </summary>
        /// <returns>a DAL unit of work object. This object must be committed or 
        /// disposed when no longer needed.</returns>
        private IUnitOfWork LoadServerSubscriptionPolicy(out IServerSubscriptionPolicy serverSubscriptionPolicy)
        {
            // GetByServer needs an initialised state. The caller must commit or discard the
            // returned unit of work.
            serverSubscriptionPolicy = null;
            IUnitOfWork unitOfWorkForDownstreamPolicy = Service.CreateUnitOfWork();
            Contract.Assert(unitOfWorkForDownstreamPolicy != null);
            IServerSubscriptionPolicyRepository repo =
                Service.CreateServerSubscriptionPolicyRepository(unitOfWorkForDownstreamPolicy);
            Contract.Assert(repo != null);
            serverSubscriptionPolicy = repo.GetByServer(state.Server);
            Contract.Ensures(serverSubscriptionPolicy != null);
            Contract.Ensures(unitOfWorkForDownstreamPolicy != null);
            return unitOfWorkForDownstreamPolicy;
        }

        /// <summary>
        /// Create or update the server subscription policy.
        /// </summary>
        private bool CreateOrUpdateServerSubscriptionPolicy(ISubscriptionPolicy subscriptionPolicy,
            ILocationSpecification targetSite,
            out IServerSubscriptionPolicy serverSubscriptionPolicy)
        {
            // A distribution pairs a subscription policy with a target site. An existing pair with
            // the same subscription identity tag and the same target address is removed before the
            // new one is added, so a repeat run does not create duplicates.
            Contract.Requires(subscriptionPolicy != null);
            Contract.Requires(targetSite != null);

            serverSubscriptionPolicy = null;
            IUnitOfWork unitOfWorkForServerSubscriptionPolicy =
                LoadServerSubscriptionPolicy(out serverSubscriptionPolicy);
            log.InfoFormat("Loaded server susbcription policy while migrating server {0}", state.Server.IdentityTag);
            Contract.Assert(unitOfWorkForServerSubscriptionPolicy != null);
            Contract.Assert(serverSubscriptionPolicy != null);

            IDistribution existingMatchingDistribution = null;
            foreach (IDistribution existingDistribution in serverSubscriptionPolicy.Distributions)
            {
                Contract.Assert(existingDistribution != null);
                // Both conditions must hold. The same subscription policy going to a different
                // share is a separate distribution and is kept.
                if (existingDistribution.SubscriptionPolicy.IdentityTag == subscriptionPolicy.IdentityTag
                    && existingDistribution.TargetSite.Location.HasSameAddress(targetSite.Location))
                {
                    existingMatchingDistribution = existingDistribution;
                    break;
                }
            }

            if (existingMatchingDistribution != null)
            {
                serverSubscriptionPolicy.RemoveDistribution(existingMatchingDistribution);
                log.InfoFormat(
                    "Removed existing distribution of subscription policy {1} going into target site {2} while while migrating server {0}",
                    state.Server.IdentityTag, subscriptionPolicy.Name, targetSite.Location.Address);
            }
            serverSubscriptionPolicy.AddDistribution(new Distribution(subscriptionPolicy, targetSite));
            log.InfoFormat(
                "Added distribution of subscription policy {1} to target site {2} while while migrating server {0}",
                state.Server.IdentityTag, subscriptionPolicy.Name, targetSite.Location.Address);
            // Removal and addition are saved together. The method returns true whenever it
            // returns.
            unitOfWorkForServerSubscriptionPolicy.Commit();
            return true;
        }

        /// <summary>
        /// Get the single <see cref="ISchedulePolicy"/> for the migrating server.
        /// </summary>
        /// <returns>a DAL unit of work object. This object must be committed or 
        /// disposed when no longer needed.</returns>
        private IUnitOfWork LoadSchedulePolicy(out ISchedulePolicy schedulePolicy)
        {
            // GetByServer needs an initialised state. The caller must commit or discard the
            // returned unit of work.
            schedulePolicy = null;
            IUnitOfWork unitOfWorkForSchedulePolicy = Service.CreateUnitOfWork();
            Contract.Assert(unitOfWorkForSchedulePolicy != null);
            ISchedulePolicyRepository repo = Service.CreateSchedulePolicyRepository(unitOfWorkForSchedulePolicy);
            Contract.Assert(repo != null);
            schedulePolicy = repo.GetByServer(state.Server);
            Contract.Ensures(schedulePolicy != null);
            Contract.Ensures(unitOfWorkForSchedulePolicy != null);
            return unitOfWorkForSchedulePolicy;
        }

        /// <summary>Get a <see cref="DaySchedule"/> from a <paramref name="parsedSchedule"/>.</summary>
        /// <returns>true if <paramref name="parsedSchedule"/> is valid, false otherwise.</returns>
        private static bool TryGetDayScheduleFromParsedSchedule(Protocol.Parser.Schedule parsedSchedule,
            string dayScheduleName, out DaySchedule daySchedule, out List<Weekday> weekdays, out bool canBeSimplified)
        {
            // Converts each parsed time slot from hours to minutes. Example: startHour "8",
            // endHour "18", frequency "60" give start 480, duration 600 and a trigger period of
            // 60. A null schedule, an end before the start or a frequency outside the allowed
            // trigger period gives false. A non-numeric hour or frequency makes int.Parse throw,
            // and the exception is not caught here.
            daySchedule = null;
            weekdays = null;
            canBeSimplified = false;

            if (parsedSchedule == null)
            {
                return false;
            }

            Contract.Requires(!string.IsNullOrEmpty(dayScheduleName));

            DaySchedule newDaySchedule = new DaySchedule(dayScheduleName);
            // Clears the new schedule so that only the parsed intervals remain in it.
            newDaySchedule.RemoveAllUpdateIntervals();
            // A null slot array gives a day schedule with no intervals, and the method still
            // returns true.
            foreach (Protocol.Parser.ScheduleTime scheduleTime in parsedSchedule.scheduleTime ??
                new Protocol.Parser.ScheduleTime[0])
            {
                // Start of 0 and end of 24 give start 0 and duration 1440.
                int start = 60 * int.Parse(scheduleTime.startHour);
                int duration = 60 * int.Parse(scheduleTime.endHour) - start;
                if (duration < 0)
                {
                    // End before start, for example 18 to 8, rejects the whole schedule, and
                    // earlier slots are dropped with it.
                    return false;
                }
                int frequency = int.Parse(scheduleTime.frequency);
                if (frequency < UpdateInterval.MinTriggerPeriod ||
                    frequency > UpdateInterval.MaxTriggerPeriod)
                {
                    return false;
                }
                newDaySchedule.AddUpdateInterval(new UpdateInterval(start, duration, frequency));
            }

            // The out values are assigned only after every slot is accepted, so a false return
            // leaves them null.
            daySchedule = newDaySchedule;
            weekdays = new List<Weekday>(parsedSchedule.weekdays);

            // Only the first interval is examined, because the loop breaks at once. It must start
            // at UpdateInterval.MinStart and last UpdateInterval.MaxDuration.
            foreach (IUpdateInterval interval in newDaySchedule.UpdateIntervals)
            {
                canBeSimplified = interval.Start == UpdateInterval.MinStart && interval.Duration == UpdateInterval.MaxDuration;
                break;
            }
            // A simple schedule also needs all seven weekdays. Example: a 0 to 24 slot running
            // Monday to Friday stays complex, because Saturday and Sunday are missing.
            if (canBeSimplified
                && weekdays.Contains(Weekday.sun)
                && weekdays.Contains(Weekday.mon)
                && weekdays.Contains(Weekday.tue)
                && weekdays.Contains(Weekday.wed)
                && weekdays.Contains(Weekday.thu)
                && weekdays.Contains(Weekday.fri)
                && weekdays.Contains(Weekday.sat))
            {
                canBeSimplified = true;
            }
            else
            {
                canBeSimplified = false;
            }

            return true;
        }

        /// <summary>
        /// Returns true only for exactly one slot from hour 0 to hour 24 with either no weekday
        /// list or a list of seven entries, and then sets the slot's frequency as the trigger
        /// period. Seven entries are counted, not checked for distinct days. Non-numeric hours make
        /// int.Parse throw.
        /// </summary>
        private static bool CanUseSimpleSchedule(Protocol.Parser.Schedule schedule, out int triggerPeriod)
        {
            triggerPeriod = 0;

            if (schedule == null || schedule.scheduleTime == null || schedule.scheduleTime.Length != 1)
                return false;

            Protocol.Parser.ScheduleTime scheduleTime = schedule.scheduleTime[0];

            if (int.Parse(scheduleTime.startHour) != 0 || int.Parse(scheduleTime.endHour) != 24)
                return false;

            if (schedule.weekdays != null && schedule.weekdays.Length != 7)
                return false;

            triggerPeriod = int.Parse(scheduleTime.frequency);

            return true;
        }

        /// <summary>
        /// Copies the first interval's trigger period into the simple schedules of both the
        /// Supplements and Programs categories and turns simple mode on for both. Callers reach it
        /// only when canBeSimplified is true, which needs at least one interval.
        /// </summary>
        private static void SetSimpleSchedules(ISchedulePolicy schedulePolicy, DaySchedule daySchedule)
        {
            int triggerPeriodMins = 0;
            foreach (IUpdateInterval interval in daySchedule.UpdateIntervals)
            {
                triggerPeriodMins = interval.TriggerPeriod;
                break;
            }
            Contract.Assert(triggerPeriodMins >= UpdateInterval.MinTriggerPeriod && triggerPeriodMins <= UpdateInterval.MaxTriggerPeriod);

            schedulePolicy.GetSimpleSchedule(ScheduleCategory.Supplements).ChangeUpdateIntervalTriggerPeriod(
                triggerPeriodMins);
            schedulePolicy.GetSimpleSchedule(ScheduleCategory.Programs).ChangeUpdateIntervalTriggerPeriod(
                triggerPeriodMins);

            schedulePolicy.UseSimpleSchedule(ScheduleCategory.Supplements, true);
            schedulePolicy.UseSimpleSchedule(ScheduleCategory.Programs, true);
        }

        /// <summary>
        /// Edits the Supplements category's complex schedule and turns off simple mode for
        /// Supplements only. The Programs category keeps the state left by the earlier Reset. All
        /// day schedules are removed first, so only the migrated one is listed.
        /// </summary>
        private static void SetComplexProgramsSchedule(ISchedulePolicy schedulePolicy, DaySchedule daySchedule,
            List<Weekday> weekdays)
        {
            IComplexSchedule complexSchedule =
                schedulePolicy.GetComplexSchedule(ScheduleCategory.Supplements);
            complexSchedule.RemoveAllDaySchedules();
            complexSchedule.AddDaySchedule(daySchedule);
            // Each weekday gets the migrated schedule if listed, or the shared no-updates
            // schedule. Example: a Monday to Friday list leaves Saturday and Sunday with no
            // updates.
            complexSchedule.SundaySchedule = weekdays.Contains(Weekday.sun)
                ? daySchedule
                : DaySchedule.NoUpdatesDaySchedule;
            complexSchedule.MondaySchedule = weekdays.Contains(Weekday.mon)
                ? daySchedule
                : DaySchedule.NoUpdatesDaySchedule;
            complexSchedule.TuesdaySchedule = weekdays.Contains(Weekday.tue)
                ? daySchedule
                : DaySchedule.NoUpdatesDaySchedule;
            complexSchedule.WednesdaySchedule = weekdays.Contains(Weekday.wed)
                ? daySchedule
                : DaySchedule.NoUpdatesDaySchedule;
            complexSchedule.ThursdaySchedule = weekdays.Contains(Weekday.thu)
                ? daySchedule
                : DaySchedule.NoUpdatesDaySchedule;
            complexSchedule.FridaySchedule = weekdays.Contains(Weekday.fri)
                ? daySchedule
                : DaySchedule.NoUpdatesDaySchedule;
            complexSchedule.SaturdaySchedule = weekdays.Contains(Weekday.sat)
                ? daySchedule
                : DaySchedule.NoUpdatesDaySchedule;
            schedulePolicy.UseSimpleSchedule(ScheduleCategory.Supplements, false);
        }

        /// <summary>
        /// Create or update the schedule policy.
        /// </summary>
        /// <remarks>
        /// The schedule being migrated is taken from the parsed 'frequentSchedule' or 'weeklySchedule'
        /// (in that order) whichever succesfully parses first into a DaySchedule.
        /// A failure to parse is not considered a show-stopper. Instead the schedule-policy is
        /// left in its reset state.
        /// </remarks>
        private bool CreateOrUpdateSchedulePolicy(Protocol.Parser.Schedules schedules)
        {
            // Resets the schedule policy, then tries the frequent schedule and, if that fails, the
            // weekly one. The && short-circuits, so the weekly schedule is parsed only when the
            // frequent one is rejected, and its results overwrite the out values. Both failing
            // still commits the reset and returns false, and the caller reports that as a warning.
            Contract.Requires(schedules != null);

            ISchedulePolicy schedulePolicy = null;
            IUnitOfWork unitOfWorkForSchedulePolicy = LoadSchedulePolicy(out schedulePolicy);
            Contract.Assert(unitOfWorkForSchedulePolicy != null);
            Contract.Assert(schedulePolicy != null);

            // each migration results in a reset of the schedule-policy
            schedulePolicy.Reset();

            DaySchedule daySchedule = null;
            List<Weekday> weekdays = null;

            bool simpleSchedule = false;

            // English fallback when the day schedule name has no translation.
            string dayScheduleName = GetTranslation("MigratedDayScheduleNameFormat", "24-hour schedule (Migrated)");

            if (!TryGetDayScheduleFromParsedSchedule(schedules.frequentSchedule, dayScheduleName, out daySchedule, out weekdays, out simpleSchedule) &&
                !TryGetDayScheduleFromParsedSchedule(schedules.weeklySchedule, dayScheduleName, out daySchedule, out weekdays, out simpleSchedule))
            {
                // Committing here saves the reset, so a schedule that cannot be parsed leaves the
                // policy reset and not half-migrated.
                unitOfWorkForSchedulePolicy.Commit();
                return false;
            }

            Contract.Assert(daySchedule != null);
            Contract.Assert(weekdays != null);


            // A schedule covering the whole day on all seven days goes to the simple schedules.
            // Anything else goes to the complex Supplements schedule.
            if (simpleSchedule)
                SetSimpleSchedules(schedulePolicy, daySchedule);
            else
                SetComplexProgramsSchedule(schedulePolicy, daySchedule, weekdays);

            unitOfWorkForSchedulePolicy.Commit();
            return true;
        }

        /// <summary>
        /// Marks the subscription policy with this identity tag as the default and deletes the
        /// previous default when it is a different policy. An unknown tag discards the unit of work
        /// and returns false, and nothing changes.
        /// </summary>
        private bool SetSubscriptionPolicyAsDefault(string identityTag)
        {
            IUnitOfWork unitOfWorkForSubscriptionPolicy = Service.CreateUnitOfWork();
            Contract.Assert(unitOfWorkForSubscriptionPolicy != null);
            ISubscriptionPolicyRepository repo =
                Service.CreateSubscriptionPolicyRepository(unitOfWorkForSubscriptionPolicy);
            Contract.Assert(repo != null);
            ISubscriptionPolicy subscriptionPolicy = null;
            try
            {
                subscriptionPolicy = repo.GetByIdentityTag(identityTag);
            }
            catch (ObjectNotFoundException)
            {
                unitOfWorkForSubscriptionPolicy.Discard();
                return false;
            }
            Contract.Assert(subscriptionPolicy != null);

            // The DAO works on the same session as the repository, so the default-id change and
            // the delete are committed together.
            TDaoFactory<IPolicyDao> policyDaoFactory =
                new TDaoFactory<IPolicyDao>(unitOfWorkForSubscriptionPolicy.DatabaseSessionHolder.PersistSession);
            IPolicyDao policyDao = policyDaoFactory.Create();
            Contract.Assert(policyDao != null);

            ISubscriptionPolicy currentDefaultSubscriptionPolicy = null;
            try
            {
                // Having no current default is allowed, and then nothing is deleted.
                currentDefaultSubscriptionPolicy = repo.GetDefault();
            }
            catch (ObjectNotFoundException)
            {
            }

            policyDao.SetDefaultPolicyId((int)PolicyType.ComputerSubscription, subscriptionPolicy.Id);

            // remove the current default if it is not being updated in place
            if (currentDefaultSubscriptionPolicy != null &&
                currentDefaultSubscriptionPolicy.IdentityTag != subscriptionPolicy.IdentityTag)
            {
                // The previous default is deleted, not just unmarked.
                repo.Delete(currentDefaultSubscriptionPolicy);
            }

            unitOfWorkForSubscriptionPolicy.Commit();

            return true;
        }

        /// <summary>Creates a new or loads an existing <see cref="ISubscriptionPolicy"/>.</summary>
        /// <returns>false if an existing matching subscription policy is found, true if a new subscription policy is made.</returns>
        private bool CreateOrLoadSubscriptionPolicy(string policyNamePrefix,
            List<IProductRelease> subscriptions,
            bool isDefault,
            out ISubscriptionPolicy subscriptionPolicy)
        {
            // Looks for an existing policy whose name starts with the prefix and holds the same
            // subscriptions. If one is found, it is returned with false. Otherwise a new policy is
            // created with the first free numbered name and committed, then marked default when
            // asked, and true is returned.
            subscriptionPolicy = null;

            Contract.Requires(!string.IsNullOrEmpty(policyNamePrefix));
            Contract.Requires(subscriptions != null);

            IUnitOfWork unitOfWorkForSubscriptionPolicy = Service.CreateUnitOfWork();
            Contract.Assert(unitOfWorkForSubscriptionPolicy != null);
            ISubscriptionPolicyRepository repo =
                Service.CreateSubscriptionPolicyRepository(unitOfWorkForSubscriptionPolicy);
            Contract.Assert(repo != null);

            List<string> nameOfExistingSubscriptionPolicyMatchingPrefix = new List<string>();

            // Inspect all subscription policies that have a name with the same prefix
            foreach (ISubscriptionPolicy existingPolicy in repo.GetAllSubscriptionPolicies())
            {
                // StartsWith also catches names that merely begin with the prefix, for example
                // "Software 'X' extra" for the prefix "Software 'X'", and each such name counts
                // toward the numbering below.
                if (existingPolicy.Name.StartsWith(policyNamePrefix))
                {
                    /*
                     * For an existing subscription policy with the same prefix, its subscriptions
                     * are compared with the requested software subscriptions.
                     * If all subscriptions are the same, the existing subscription policy is used.
                     * Otherwise the next existing subscription policy is checked.
                     */

                    List<IProductRelease> existingSubscriptions = new List<IProductRelease>();
                    nameOfExistingSubscriptionPolicyMatchingPrefix.Add(existingPolicy.Name);
                    foreach (IProductRelease currentSub in existingPolicy.Subscriptions)
                    {
                        existingSubscriptions.Add(currentSub);
                    }

                    // Subscriptions match when the counts are equal and every requested release
                    // has one whose ToString is equal. Order does not matter.
                    if (existingSubscriptions.Count == subscriptions.Count)
                    {
                        bool allMatch = subscriptions.TrueForAll(
                            delegate(IProductRelease match)
                            {
                                return
                                    existingSubscriptions.Exists(
                                        delegate(IProductRelease other) { return other.ToString() == match.ToString(); });
                            }
                            );
                        if (allMatch)
                        {
                            subscriptionPolicy = existingPolicy;
                            // On reuse the unit of work is discarded and isDefault is not applied,
                            // so a reused policy keeps its default status.
                            unitOfWorkForSubscriptionPolicy.Discard();
                            Contract.Ensures(subscriptionPolicy != null);
                            return false;
                        }
                    }
                }
            }

            /*
             * Create a new Subscription policy for the migration data.
             * 
             * The name is the prefix for the software being subscribed to. If a policy with a name
             * starting with that prefix already exists, the first unused suffix " (i)" for
             * i = 1 - 999 is appended. If all of them are in use, the prefix itself is used.
             */

            string policyName = policyNamePrefix;

            // Once any name with the prefix exists, the plain prefix is not tried again. Example:
            // if only "P (1)" exists, the new policy is named "P (2)". If "P" and "P (1)" exist,
            // it is also "P (2)".
            if (nameOfExistingSubscriptionPolicyMatchingPrefix.Count > 0)
            {
                // Suffixes 1 to 999 are tried. If all of them are taken, the plain prefix is used
                // even though a policy may already have that name.
                for (int namePostFix = 1; namePostFix < 1000; namePostFix++)
                {
                    string candidateName = String.Format("{0} ({1})", policyNamePrefix, namePostFix);

                    if (!nameOfExistingSubscriptionPolicyMatchingPrefix.Contains(candidateName))
                    {
                        policyName = candidateName;
                        break;
                    }
                }
            }

            // The short tag comes from the same repository before the policy is added to it.
            subscriptionPolicy =
                new SubscriptionPolicy(policyName, repo.GetNextAvailableShortTag(), subscriptions);

            // Any absolute release in the list turns fixed-version rollover off for the whole
            // policy.
            if (subscriptions.Exists(match => match.Type == ProductReleaseType.Absolute))
                subscriptionPolicy.PerformFixedVersionRollover = false;

            repo.Add(subscriptionPolicy);

            unitOfWorkForSubscriptionPolicy.Commit();

            // The default is set after the commit because SetSubscriptionPolicyAsDefault loads the
            // policy by identity tag in a separate unit of work. Its return value is ignored.
            if (isDefault)
            {
                SetSubscriptionPolicyAsDefault(subscriptionPolicy.IdentityTag);
            }

            Contract.Ensures(subscriptionPolicy != null);

            return true;
        }

        /// <summary>
        /// Same pattern as SetSubscriptionPolicyAsDefault, for the computer updating policy type:
        /// an unknown tag gives false, otherwise the default id is set and a different previous
        /// default is deleted.
        /// </summary>
        private bool SetUpdatingPolicyAsDefault(string identityTag)
        {
            IUnitOfWork unitOfWorkForUpdatingPolicy = Service.CreateUnitOfWork();
            Contract.Assert(unitOfWorkForUpdatingPolicy != null);
            IUpdatingPolicyRepository repo = Service.CreateUpdatingPolicyRepository(unitOfWorkForUpdatingPolicy);
            Contract.Assert(repo != null);
            IUpdatingPolicy updatingPolicy = null;
            try
            {
                updatingPolicy = repo.GetByIdentityTag(identityTag);
            }
            catch (ObjectNotFoundException)
            {
                unitOfWorkForUpdatingPolicy.Discard();
                return false;
            }
            Contract.Assert(updatingPolicy != null);

            TDaoFactory<IPolicyDao> policyDaoFactory =
                new TDaoFactory<IPolicyDao>(unitOfWorkForUpdatingPolicy.DatabaseSessionHolder.PersistSession);
            IPolicyDao policyDao = policyDaoFactory.Create();
            Contract.Assert(policyDao != null);

            IUpdatingPolicy currentDefaultUpdatingPolicy = null;
            try
            {
                currentDefaultUpdatingPolicy = repo.GetDefault();
            }
            catch (ObjectNotFoundException)
            {
            }

            policyDao.SetDefaultPolicyId((int)PolicyType.ComputerUpdating, updatingPolicy.Id);

            // remove the current default if it is not being updated in place
            if (currentDefaultUpdatingPolicy != null &&
                currentDefaultUpdatingPolicy.IdentityTag != updatingPolicy.IdentityTag)
            {
                repo.Delete(currentDefaultUpdatingPolicy);
            }

            unitOfWorkForUpdatingPolicy.Commit();
            return true;
        }

        /// <summary>
        /// Loads the updating policy by name or creates it. The legacy settings are copied onto it,
        /// and its update locations are replaced by one location built from the given site. The
        /// return value is true only when the policy was created, and the caller reports false as
        /// an existing name. ProcessMigrationData passes the chosen read source site as targetSite.
        /// </summary>
        private bool CreateOrUpdateUpdatingPolicy(string policyName,
            LegacyUpdatingPolicy legAuPolicy,
            ISubscriptionPolicy subscriptionPolicy,
            ILocationSpecification targetSite,
            out IUpdatingPolicy updatingPolicy)
        {
            Contract.Requires(!string.IsNullOrEmpty(policyName));
            Contract.Requires(legAuPolicy != null);
            Contract.Requires(subscriptionPolicy != null);
            Contract.Requires(targetSite != null);

            updatingPolicy = null;

            IUnitOfWork unitOfWorkForUpdatingPolicy = Service.CreateUnitOfWork();
            Contract.Assert(unitOfWorkForUpdatingPolicy != null);
            IUpdatingPolicyRepository repoForUpdatingPolicy =
                Service.CreateUpdatingPolicyRepository(unitOfWorkForUpdatingPolicy);
            Contract.Assert(repoForUpdatingPolicy != null);

            // Stays false when a policy with this name already exists, so that policy is
            // overwritten and not duplicated.
            bool pure = false; // policy was newly created

            try
            {
                updatingPolicy = repoForUpdatingPolicy.GetByName(policyName);
            }
            catch (ObjectNotFoundException)
            {
                updatingPolicy = new UpdatingPolicy(policyName);
                repoForUpdatingPolicy.Add(updatingPolicy);
                pure = true; // policy was pure
            }

            // Set for new and existing policies, so a rerun points the policy at the current
            // subscription policy.
            updatingPolicy.SubscriptionPolicy = subscriptionPolicy;

            /*
             * Get relevant properties of the legacy updating policy and convert them into the
             * same properties on the updating policy: bandwidth, schedule, dial-up detection and logging.
             */

            LegacyAUConfig auConfigForUpdatingPolicy = null;

            // Stays 0 when no configuration is found or the bandwidth is not specified.
            int networkBandwidthLimit = 0;

            // First try to use the platform configuration indicated by EMLibrary
            if (legAuPolicy.TryGetTheOneConfiguredPlatform(out auConfigForUpdatingPolicy)
                // Then try to use the Windows config giving priority to Server platforms
                || legAuPolicy.TryGetTheMostSuitableWindowsConfiguration(out auConfigForUpdatingPolicy)
                // Fall back to the Unix ocnfig - the Unix config and the MacOSX config should be indentical except
                // for the protocol
                || legAuPolicy.TryGetMacOSXLinuxOrUnixConfiguration(out auConfigForUpdatingPolicy))
            {
                // Only fields flagged as specified are copied. Anything else keeps the value the
                // policy already has, or the new policy's default.
                Contract.Assert(auConfigForUpdatingPolicy != null);

                if (auConfigForUpdatingPolicy.primary_location.server.BandwidthLimitSpecified)
                    networkBandwidthLimit = auConfigForUpdatingPolicy.primary_location.server.BandwidthLimit;

                if (auConfigForUpdatingPolicy.schedule.SchedEnableSpecified)
                    updatingPolicy.UpdateAutomatically =
                        auConfigForUpdatingPolicy.schedule.SchedEnable;

                if (auConfigForUpdatingPolicy.schedule.FrequencySpecified)
                    updatingPolicy.UpdateFrequency =
                        auConfigForUpdatingPolicy.schedule.Frequency;

                if (auConfigForUpdatingPolicy.schedule.DetectDialUpSpecified)
                    updatingPolicy.CheckForProductUpdatesOnDialUp =
                        auConfigForUpdatingPolicy.schedule.DetectDialUp;

                if (auConfigForUpdatingPolicy.logging.LogEnableSpecified)
                    updatingPolicy.LoggingEnabled =
                        auConfigForUpdatingPolicy.logging.LogEnable;

                if (auConfigForUpdatingPolicy.logging.MaxLogFileSizeSpecified)
                    updatingPolicy.LogMaxSize =
                        auConfigForUpdatingPolicy.logging.MaxLogFileSize;

                if (auConfigForUpdatingPolicy.logging.LogLevelSpecified)
                {
                    // 25 is the EMLibrary debug level, 50 the informational level
                    if (auConfigForUpdatingPolicy.logging.LogLevel == 25)
                        updatingPolicy.PolicyLogLevel = LogLevel.Debug;
                    else if (auConfigForUpdatingPolicy.logging.LogLevel == 50)
                        updatingPolicy.PolicyLogLevel = LogLevel.Normal;
                }
            }

            // The update location reads from the given site's address with its credentials.
            SourceSite sourceSite = new SourceSite(targetSite.Location, targetSite.Credentials);

            UpdateLocation location = new UpdateLocation(sourceSite, networkBandwidthLimit, 1,
                legAuPolicy.MacProtocol);

            // With one location added after the clear, the policy ends with exactly one update
            // location.
            updatingPolicy.UpdateLocations.RemoveAllLocations(); // on an pure new policy this is unnecessary but for sanitynesss sake
            updatingPolicy.UpdateLocations.AddLocation(location);

            unitOfWorkForUpdatingPolicy.Commit();

            // Only the default legacy policy makes its updating policy the default, after the
            // commit so that the separate lookup by identity tag can find it. The result of that
            // call is ignored.
            if (legAuPolicy.IsDefault)
            {
                SetUpdatingPolicyAsDefault(updatingPolicy.IdentityTag);
            }

            Contract.Ensures(updatingPolicy != null);
            return pure;
        }

        #endregion

        #region Migration state methods and methods related to raising alerts

        /// <summary>
        /// Asserts the status without changing it.
        /// </summary>
        private void AssertCurrentStatus(MigrationServiceStatus migrationServiceStatus)
        {
            Contract.Assert(IsCurrentStatus(migrationServiceStatus));
        }

        private bool IsCurrentStatus(MigrationServiceStatus migrationServiceStatus)
        {
            return currentStatus == migrationServiceStatus;
        }

        /// <summary>
        /// Not locked, so readers on other threads may see the previous value for a moment.
        /// </summary>
        private void SetCurrentStatus(MigrationServiceStatus migrationServiceStatus)
        {
            currentStatus = migrationServiceStatus;
        }

        /// <summary>
        /// Reply callback for the migration check request. Idle is accepted as well as the two sent
        /// states, because SendMigrationCheckRequest sets Idle just before sending and a reply may
        /// arrive before the status moves on. Valid data is stored and the reply event is set,
        /// which wakes MigrateServer. A reply without migration data records a recoverable failure
        /// but does not set the event, so MigrateServer keeps waiting until its timeout or a
        /// cancel.
        /// </summary>
        internal bool HandleMigrationCheckReply(string ticket, Protocol.Parser.Reply reply)
        {
            Contract.Requires(reply != null);

            log.InfoFormat("Received migration check reply from {0}", state.Server.EndpointAddress);

            bool processReply = true;

            if (!IsCurrentStatus(MigrationServiceStatus.CheckRequestSent)
                && !IsCurrentStatus(MigrationServiceStatus.AwaitingCheckReply)
                && !IsCurrentStatus(MigrationServiceStatus.Idle))
            {
                log.WarnFormat(
                    "Not handling migration check reply from {0} as the migration service state ({1}) is not appropriate.",
                    state.Server.EndpointAddress,
                    currentStatus.ToString("G"));
                // A reply in any other state is ignored, and nothing in state is touched.
                processReply = false;
            }
            else
            {
                MigrationCheckReply migrationCheckReply = reply as MigrationCheckReply;
                Contract.Requires(migrationCheckReply != null);
                Contract.Requires(migrationCheckReply.Item != null);

                if (migrationCheckReply.Item is MigrationData)
                {
                    state.SetMigrationData(migrationCheckReply.Item as MigrationData);

                    state.AddActionToMigrationReport(new ReceivedMigrationCheckReply());

                    // The event is set last, after the data and the report entry are in place, so
                    // the waiting thread sees both when it wakes.
                    state.ReceivedMigrationCheckReplyEvent.Set();
                }
                else
                {
                    log.ErrorFormat("Migration check reply from {0} does not contain migration data",
                        state.Server.EndpointAddress);

                    SetCurrentStatus(MigrationServiceStatus.FailedToReceiveCheckReply);

                    ProcessingError pe = new ProcessingError();
                    pe.type = ProcessingErrorType.FailedToReceiveMigrationCheckReply;
                    state.SetCompletedWithError(MigrationResult.RecoverableFailure, pe);

                    processReply = false;
                }
            }

            return processReply;
        }

        /// <summary>
        /// Reply callback for the delete request. The same three states are accepted, for the same
        /// reason as in HandleMigrationCheckReply. A confirmation sets the delete reply event.
        /// Anything else records a recoverable failure without setting the event.
        /// </summary>
        internal bool HandleMigrationDataDeletedReply(string ticket, Protocol.Parser.Reply reply)
        {
            Contract.Requires(reply != null);

            log.InfoFormat("Received migration data deleted reply from {0}", state.Server.EndpointAddress);

            bool processReply = true;

            if (!IsCurrentStatus(MigrationServiceStatus.DeleteDataRequestSent)
                && !IsCurrentStatus(MigrationServiceStatus.AwaitingDeleteDataReply)
                && !IsCurrentStatus(MigrationServiceStatus.Idle))
            {
                log.WarnFormat(
                    "Not handling migration data deleted reply from {0} as the migration service state ({1}) is not appropriate.",
                    state.Server.EndpointAddress,
                    currentStatus.ToString("G"));
                processReply = false;
            }
            else
            {
                DeleteMigrationDataReply deleteMigrationDataReply = reply as DeleteMigrationDataReply;
                Contract.Requires(deleteMigrationDataReply != null);
                Contract.Requires(deleteMigrationDataReply.Item != null);

                if (deleteMigrationDataReply.Item is MigrationDataDeleted)
                {
                    // The report entry is added before the event is set, so MigrateServer sees it
                    // once it wakes.
                    state.AddActionToMigrationReport(new ReceivedMigrationDataDeletedReply());

                    state.RecievedDeleteMigrationDataReplyEvent.Set();
                }
                else
                {
                    log.ErrorFormat("Delete migration data reply from {0} does not contain the confirmation node.",
                        state.Server.EndpointAddress);

                    SetCurrentStatus(MigrationServiceStatus.FailedToReceiveDeleteDataReply);

                    ProcessingError pe = new ProcessingError();
                    pe.type = ProcessingErrorType.FailedToReceiveDeleteMigrationDataReply;
                    state.SetCompletedWithError(MigrationResult.RecoverableFailure, pe);

                    processReply = false;
                }
            }

            return processReply;
        }

        /// <summary>
        /// Load and return the current product release data.
        /// Will return uninitialised if none exists.
        /// </summary>
        /// <returns>The <see cref="MigrationService"/> should not modify the returned instance
        /// and should not hold references to it.</returns>
        private IProductReleasesData LoadCurrentProductReleasesData()
        {
            // Read-only use: the unit of work is discarded after the current data is loaded.
            Contract.Assert(Service != null);
            log.Info("Loading the current product releases data");
            IUnitOfWork unitOfWorkForProductReleasesData = Service.CreateUnitOfWork();
            Contract.Assert(unitOfWorkForProductReleasesData != null);
            IProductReleasesDataRepository repo =
                Service.CreateProductReleasesDataRepository(unitOfWorkForProductReleasesData);
            Contract.Assert(repo != null);
            IProductReleasesData productReleasesData = repo.GetCurrent();
            Contract.Assert(productReleasesData != null);
            unitOfWorkForProductReleasesData.Discard();
            Contract.Ensures(productReleasesData != null);
            return productReleasesData;
        }

        /// <summary>
        /// Wait until the product release data has arrived from the warehouse.
        /// Will wait for up to <see cref="MaxWaitForProductReleasesData"/> milliseconds.
        /// </summary>
        private bool WaitForProductReleasesData(DateTime lastReceivedTime,
            out IProductReleasesData productReleasesData,
            out bool clearMetadataOnCleanup)
        {
            // Waits for metadata newer than lastReceivedTime, for up to 300 one-second polls. A
            // DateTime.MinValue time means none was received before this call. If the stored data
            // then has no product instances, clearMetadataOnCleanup is set so that failure paths
            // can clear metadata fetched for this migration. A cancel also ends the loop and leads
            // to a false return.
            log.InfoFormat(
                "Looking for the latest product release data during migration of server {0}.",
                state.Server.IdentityTag);

            productReleasesData = null;
            clearMetadataOnCleanup = false;

            IProductReleasesData currentProductReleasesData = null;
            if (lastReceivedTime == DateTime.MinValue)
            {
                currentProductReleasesData = LoadCurrentProductReleasesData();
                /*
                 * If there is no product release data yet, the metadata fetched for this migration
                 * has to be cleared again if the migration fails.
                 */
                if (currentProductReleasesData.ProductInstances.Count == 0)
                {
                    clearMetadataOnCleanup = true;
                }
            }

            bool foundProductReleasesData = false;
            // 300000 / 1000 gives 300 polls. Each poll sleeps one second on top of its own work,
            // so the real wait is slightly longer than five minutes.
            int numIntervals = MaxWaitForProductReleasesData / 1000;
            for (int i = 1; i <= numIntervals; ++i)
            {
                if (CancelIfRequired())
                    break;

                // Only a LastReceivedTime strictly later than the one captured before the upstream
                // policy was applied counts as new data.
                if (WarehouseMetadataManager.LastReceivedTime > lastReceivedTime)
                {
                    foundProductReleasesData = true;
                    break;
                }

                // a product release data request may have been sent by the automatic metadata exchange. Good to check for it
                if (i % 60 == 0) // every minute
                {
                    // i % 60 == 0 triggers at polls 60, 120, 180, 240 and 300, so an exchange is
                    // started about once a minute.
                    WarehouseMetadataManager.InitiateMetadataExchange();
                }

                Thread.Sleep(1 * 1000); // interval of 1 sec
            }

            if (foundProductReleasesData)
            {
                IProductReleasesData latestProdReleaseData = LoadCurrentProductReleasesData();
                // New metadata is accepted only if it contains at least one "Evtenia" product
                // line. Otherwise the method returns false as if nothing had arrived.
                if (latestProdReleaseData.GetProductLines("Evtenia").Count > 0)
                {
                    // productReleasesData stays null when the new data lacks the required product
                    // lines, and the method returns false as if nothing had arrived.
                    productReleasesData = latestProdReleaseData;
                }
            }

            if (productReleasesData == null)
            {
                log.Info("Product releases data not found");
                return false;
            }

            log.Info("Product releases data found");
            Contract.Ensures(productReleasesData != null);

            return true;
        }

        /// <summary>
        /// Virtual, so a derived class can supply the legacy policies. Every stored policy of the
        /// legacy auto-update type is returned except those whose name starts with "*". A policy is
        /// marked default when its id equals the stored default id. The unit of work is only read
        /// from and is discarded.
        /// </summary>
        internal virtual List<LegacyUpdatingPolicy> GetLegacyUpdatingPolicies()
        {
            Contract.Assert(Service != null);
            IUnitOfWork unitOfWorkForLegacyUpdatingPolicies = Service.CreateUnitOfWork();
            Contract.Assert(unitOfWorkForLegacyUpdatingPolicies != null);
            TDaoFactory<IPolicyDao> policyDaoFactory =
                new TDaoFactory<IPolicyDao>(unitOfWorkForLegacyUpdatingPolicies.DatabaseSessionHolder.PersistSession);
            IPolicyDao policyDao = policyDaoFactory.Create();
            Contract.Assert(policyDao != null);
            int idOfDefaultLegacyUpdatingPolicy = policyDao.GetDefaultPolicyId((int)PolicyType.AutoUpdate);
            List<LegacyUpdatingPolicy> legacyUpdatingPolicies = new List<LegacyUpdatingPolicy>();
            foreach (IPolicyDto policyDto in policyDao.FetchAllByType((int)PolicyType.AutoUpdate))
            {
                Contract.Assert(policyDto != null);
                // Skip the global policy and legacy policies that are marked as deleted
                if (policyDto.Name.StartsWith("*"))
                {
                    continue;
                }

                LegacyAUConfigurations legacyConfigurations = null;
                try
                {
                    // Unparsable XML leaves the configurations null. The policy is still returned,
                    // and ProcessMigrationData reports it through IsCorrupt.
                    legacyConfigurations = auPolicyScribe.FromXml(policyDto.ContentXml);
                }
                catch (InvalidOperationException)
                {
                    /* 
                     * Exception is intentially not logged. The policy is reported as corrupt later on.
                     */
                }

                LegacyUpdatingPolicy legacyUpdatingPolicy = new LegacyUpdatingPolicy(policyDto.Name, legacyConfigurations,
                    idOfDefaultLegacyUpdatingPolicy == policyDto.Id);
                legacyUpdatingPolicies.Add(legacyUpdatingPolicy);
            }
            unitOfWorkForLegacyUpdatingPolicies.Discard();
            return legacyUpdatingPolicies;
        }

        /// <summary>
        /// Checks that every configured platform of the policy updates from the same host, and
        /// returns that host. Unconfigured platforms are skipped. A platform that updates directly
        /// from the vendor source, or whose address has no readable host, makes it return false at
        /// once. Example: platforms on \\srvA and \\srvB give false with hostName "srvA". A policy
        /// with no configured platform gives false with hostName null.
        /// </summary>
        private static bool AreAllLegacyUpdatingPolicyCidsOnSingleHost(LegacyUpdatingPolicy policy, out string hostName)
        {
            Contract.Requires(policy != null);

            hostName = null;

            string currentHostName = null;
            foreach (string platform in policy.Platforms)
            {
                Contract.Assert(!string.IsNullOrEmpty(platform));
                if (!policy.IsConfigured(platform))
                {
                    log.InfoFormat("The platform {0} in the legacy updating policy {1} is not configured.",
                        platform, policy.Name);
                    continue;
                }
                LegacyAUConfig auConfig = policy.GetConfig(platform);
                // A platform that fetches directly from Evtenia makes the whole policy
                // unmigratable.
                if (auConfig.primary_location.server.UseEvteniaSpecified && auConfig.primary_location.server.UseEvtenia)
                {
                    log.WarnFormat(
                        "The platform {0} in the legacy updating policy {1} is configured to get updates from Evtenia.",
                        platform, policy.Name);
                    // Returning here leaves hostName as set by an earlier platform, or null if
                    // none was checked yet.
                    return false;
                }
                string connectionAddress = policy.GetPrimaryConnectionAddress(platform);
                Contract.Assert(!string.IsNullOrEmpty(connectionAddress));
                if (!MigrationUtils.GetHostNameFromUncAddress(connectionAddress, out currentHostName))
                {
                    log.ErrorFormat(
                        "Failed to find the host name from the CID address {0} in legacy updating policy {1}.",
                        connectionAddress, policy.Name);
                    return false;
                }

                // The first configured platform sets the host, and each later one is compared with
                // it using AreHostNamesIdentical.
                if (hostName == null)
                {
                    hostName = currentHostName;
                }
                else if (!MigrationUtils.AreHostNamesIdentical(hostName, currentHostName))
                {
                    return false;
                }
            }

            // Non-null only when at least one configured platform was checked and all matched.
            return hostName != null;
        }

        /// <summary>
        /// Attempt to find the server associated with the specified host name, or
        /// return false if it can not be found.
        /// </summary>
        private bool TryGetServerByHostName(string hostName, out IServer server)
        {
            // A host with no server gives false and a null server. The unit of work is discarded
            // either way, so the returned server is not attached to it.
            Contract.Requires(!string.IsNullOrEmpty(hostName));

            server = null;
            IUnitOfWork unitOfWorkForServer = Service.CreateUnitOfWork();
            Contract.Assert(unitOfWorkForServer != null);
            IServerRepository repo = Service.CreateServerRepository(unitOfWorkForServer);
            Contract.Assert(repo != null);
            try
            {
                server = repo.GetByName(hostName);
            }
            catch (ObjectNotFoundException)
            {
            }
            unitOfWorkForServer.Discard();
            return server != null;
        }

        /// <summary>
        /// Choose a shared location on the target host for SUM to send software updates and metadata to migrate.
        /// </summary>
        /// <returns>true if a target site is found.</returns>
        private bool ChooseTargetSiteForSUMToDistributeTo(string targetHostName,
            List<MigratingCid> cidsToMigrate,
            string defaultCidWriteUserName,
            string defaultCidWritePassword,
            out TargetSite targetSiteForDistribution)
        {
            // When the host is the migrating server, its default share is used with no explicit
            // credentials. Otherwise the share comes from the first CID, or from the first CID
            // whose host-relative path is "InterChk" in any case, which wins and ends the search.
            // The CID's write credentials are used, then the default CID write credentials, then
            // default credentials. Example: CIDs under "Apps" and "interchk" select the second
            // CID's share. An empty CID list returns false.
            targetSiteForDistribution = null;

            Contract.Requires(!string.IsNullOrEmpty(targetHostName));
            Contract.Requires(cidsToMigrate != null);

            log.InfoFormat("Choosing target site on {1} for SUM to write to while migrating the server {0}.",
                state.Server.IdentityTag, targetHostName);

            // If the target host is the host being migrated, use the default target
            if (IsHostNameOfServerBeingMigrated(targetHostName))
            {
                // The default target's address is loaded or saved as a location, and the site is
                // built without separate credentials.
                TargetSite defaultTarget = TargetSite.CreateDefault(state.Server);
                ILocation location = CreateOrLoadLocation(defaultTarget.Location.Address);
                targetSiteForDistribution = new TargetSite(location);
                log.InfoFormat(
                    "Using the SUM's default share {1} to write to while migrating the server {0}.",
                    state.Server.IdentityTag, targetSiteForDistribution.Location.Address);
                return true;
            }

            log.InfoFormat("Attempting to select a remote share to write to while migrating the server {0}.",
                state.Server.IdentityTag);

            string remoteShareAddress = null;
            string matchingAddressUserName = "";
            string matchingAddressPassword = "";

            foreach (MigratingCid migratingCid in cidsToMigrate)
            {
                Contract.Assert(migratingCid != null);
                Contract.Assert(migratingCid.IsAddressValid);
                string containingHost = null;
                string containingShare = null;
                string hostRelativePathOfCid = null;
                string cid = null;
                MigrationUtils.SplitUpdatingAddress(migratingCid.NormalisedAddress, out containingHost,
                    out containingShare, out hostRelativePathOfCid, out cid);
                Contract.Assert(containingHost != null);
                Contract.Assert(!string.IsNullOrEmpty(containingShare));
                Contract.Assert(!string.IsNullOrEmpty(hostRelativePathOfCid));

                // The comparison ignores case under the invariant culture.
                bool usingOtherShare =
                    (0 == string.Compare(hostRelativePathOfCid,
                        "InterChk", true, CultureInfo.InvariantCulture));

                // Always use these credentials for an 'InterChk' share or if there is no
                // existing remote share id.
                // Note that the populated credentials may not be valid for the chosen share,
                // they may be empty, or flat out wrong.
                if (usingOtherShare || remoteShareAddress == null)
                {
                    // The CID's destination share gets a separator if it lacks one, then the
                    // update folder name. Example: "\\h\s" becomes "\\h\s\" followed by the folder
                    // name.
                    remoteShareAddress = migratingCid.PotentialAddressOfDestinationShareContainingMigratedCid;
                    if (!(remoteShareAddress.EndsWith(@"\") || remoteShareAddress.EndsWith(@"/")))
                        remoteShareAddress += @"\";
                    remoteShareAddress += "EvteniaUpdate";
                    matchingAddressUserName = migratingCid.Credentials != null ? migratingCid.Credentials.user ?? "" : "";
                    // A password is taken only together with a non-empty user name, so a lone
                    // password is dropped.
                    matchingAddressPassword = matchingAddressUserName.Length > 0 ? migratingCid.Credentials.password ?? "" : "";
                }

                if (usingOtherShare)
                {
                    break;
                }
            }

            // The default CID write credentials from the migration data are the fallback when the
            // chosen CID has no user name.
            if (matchingAddressUserName.Length == 0 && !String.IsNullOrEmpty(defaultCidWriteUserName))
            {
                log.WarnFormat(
                    "Using default CID write credentials while migrating the server {0}.",
                    state.Server.IdentityTag);

                matchingAddressUserName = defaultCidWriteUserName;
                matchingAddressPassword = defaultCidWritePassword ?? "";
            }
            // With no user name at all, the password is blanked and default credentials are used
            // below.
            if (matchingAddressUserName.Length == 0)
            {
                matchingAddressPassword = string.Empty;
                log.WarnFormat("Found only empty write credentials while migrating the server {0}.",
                    state.Server.IdentityTag);
            }

            if (remoteShareAddress == null)
            {
                log.WarnFormat(
                    "Could not find a suitable remote share to write to while migrating the server {0}.",
                    state.Server.IdentityTag);
            }
            else
            {
                log.InfoFormat("Chose remote share {1} to write to while migrating the server {0}.",
                    state.Server.IdentityTag,
                    remoteShareAddress);
                // Default credentials are kept unless a user name was found. A found password is
                // base64-encoded and stored as a permanent secret.
                Credentials credentials = Credentials.CreateDefault();
                if (matchingAddressUserName.Length > 0)
                {
                    Contract.Assert(SystemSecretCollector != null);
                    string matchingAddressEncodedPassword =
                        Convert.ToBase64String(Encoding.UTF8.GetBytes(matchingAddressPassword));
                    string encodedPasswordTag =
                        SystemSecretCollector.AddSecret(matchingAddressEncodedPassword, false);
                    credentials = new Credentials(matchingAddressUserName, encodedPasswordTag);
                }
                // The remote share is saved as a location if it is not yet known.
                ILocation remoteShare = CreateOrLoadLocation(remoteShareAddress);
                targetSiteForDistribution = new TargetSite(remoteShare, credentials);
            }

            // False only when no CID supplied a share address.
            return targetSiteForDistribution != null;
        }

        /// <summary>
        /// Choose a shared location on the source host from which other SUMs and their 
        /// endpoints will get updates.
        /// </summary>
        /// <returns>true if a source site is found.</returns>
        private bool ChooseSourceSiteForOtherSUMsAndEndpointsToUpdateFrom(
            LegacyUpdatingPolicy legAuPolicy,
            List<MigratingCid> cidsToMigrate,
            TargetSite targetSiteForDistribution,
            out SourceSite sourceSiteForUpdatingPolicy)
        {
            // The read site always uses the address of the chosen distribution target, so
            // endpoints read from where the server writes, and ProcessMigrationData asserts the
            // two addresses are equal. Credentials are the server's default share credentials when
            // the legacy host is the migrating server. Otherwise they come from the first
            // configured platform whose primary address matches one of the CIDs. A SourceSite is
            // always built, so the method returns true whenever it returns.
            sourceSiteForUpdatingPolicy = null;

            Contract.Requires(legAuPolicy != null);
            Contract.Requires(targetSiteForDistribution != null);

            log.InfoFormat(
                "Choosing updating source site while migrating legacy updating policy {0} during the migration of server {1}.",
                legAuPolicy.Name, state.Server.IdentityTag);

            string hostName = legAuPolicy.HostNameOfTheFirstConfiguredPlatform;

            // The address is loaded again as a location, and it is created if missing.
            ILocation location = CreateOrLoadLocation(targetSiteForDistribution.Location.Address);
            if (IsHostNameOfServerBeingMigrated(hostName))
            {
                // It should be the same as the target site for distribution in this case
                sourceSiteForUpdatingPolicy = new SourceSite(location, state.Server.DefaultShareCredentials);
                log.InfoFormat(
                    "Using the SUM's default share {2} as the source site while migrating legacy updating policy {0} during the migration of server {1}.",
                    legAuPolicy.Name, state.Server.IdentityTag, location.Address);
                return true;
            }

            log.InfoFormat(
                "Using the remote share {2} as the source site while migrating legacy updating policy {0} during the migration of server {1}.",
                legAuPolicy.Name, state.Server.IdentityTag, location.Address);

            string userName = "";
            string password = "";
            bool foundCreds = false;

            // The CIDs are checked in order, and for each CID the configured platforms in order.
            // The first compatible pair supplies the credentials and ends both loops.
            foreach (MigratingCid migratingCid in cidsToMigrate)
            {
                Contract.Assert(migratingCid != null);
                Contract.Assert(migratingCid.IsAddressValid);
                foreach (string platform in legAuPolicy.ConfiguredPlatforms)
                {
                    string addressOfPrimaryUpdateLocationOnConfiguredPlatform =
                        legAuPolicy.GetPrimaryConnectionAddress(platform);
                    if (Criteria.CidHasLegacyPolicyCompatibleAddress(
                        addressOfPrimaryUpdateLocationOnConfiguredPlatform).Invoke(migratingCid))
                    {
                        LegacyAUConfig auConfig = legAuPolicy.GetConfig(platform);
                        userName = auConfig.primary_location.server.UserName ?? "";
                        password = auConfig.primary_location.server.UserPassword ?? "";
                        foundCreds = true;
                        break;
                    }
                }
                if (foundCreds)
                {
                    break;
                }
            }

            // With no user name, the password is cleared and default credentials are used.
            if (userName.Length == 0)
            {
                password = string.Empty;
                log.WarnFormat(
                    "Found only empty read credentials while migrating legacy updating policy {0} during the migration of server {1}.",
                    legAuPolicy.Name, state.Server.IdentityTag);
            }

            Credentials readCredentials = Credentials.CreateDefault();
            if (userName.Length > 0)
            {
                Contract.Assert(SystemSecretCollector != null);
                string encodedPassword = Convert.ToBase64String(Encoding.UTF8.GetBytes(password));
                // The read password is stored with true as the second argument, while the write
                // passwords in this class pass false.
                string encodedPasswordTag = SystemSecretCollector.AddSecret(encodedPassword, true);
                readCredentials = new Credentials(userName, encodedPasswordTag);
            }
            sourceSiteForUpdatingPolicy = new SourceSite(location, readCredentials);

            return sourceSiteForUpdatingPolicy != null;
        }

        /// <summary>
        /// Check if the upstream warehouse is actually available - i.e. the DoD check has succeeded.
        /// </summary>
        /// <returns>True if the upstream share is available, false otherwise.</returns>
        private bool IsUpstreamWarehouseAvailable(UpstreamSource upstreamSource, bool ignoreProxy, out UpstreamSource attemptedUpstreamSource)
        {
            // Builds a temporary site from the upstream source, so no secret or location is kept,
            // and asks the network verifier whether the migrating server can reach it.
            // attemptedUpstreamSource records, with blanked passwords, what was actually tried, so
            // the caller can report it even after a failure. It stays null only when the site
            // cannot be built.
            Contract.Requires(upstreamSource != null);

            attemptedUpstreamSource = null; // must decide on this inside

            // translate from UpstreamSource to SourceSite; the 'EvteniaUpdate' folder is appended by ExtractSourceSite
            SourceSite primarySourceSite = null;
            // The temporary flag keeps this probe from saving secrets or locations.
            // CreateOrUpdateUpstreamPolicy builds the saved site afterwards.
            if (!ExtractSourceSite(upstreamSource, out primarySourceSite, true))
            {
                log.ErrorFormat(
                    "Failed to create an upstream source site from the primary source specified in the migration data received from server {0}.",
                    state.Server.IdentityTag);
                return false;
            }
            Contract.Assert(primarySourceSite != null);
            if (ignoreProxy)
            {
                // The retry in ProcessMigrationData passes true here to check the source without
                // its proxy.
                primarySourceSite.UseProxy = false;
            }

            Contract.Assert(NetworkConnectionVerifier != null);

            log.InfoFormat(
                "Checking availability of the primary upstream source site {0} while migrating server {1}.",
                primarySourceSite.Location.Address, state.Server.IdentityTag);

            attemptedUpstreamSource = new UpstreamSource();

            // Evtenia and HTTP sources are both reported as HTTP sources. Passwords are always
            // blanked in the reported source, so that only user names reach the report.
            if (primarySourceSite.Location.Protocol == LocationProtocol.Http ||
                primarySourceSite.Location.Protocol == LocationProtocol.Http)
            {
                // Report the attempted source as a 'web' source, without passwords.
                HttpSource httpSource = new HttpSource();
                // The reported uri is the site's final address, which may differ from the given
                // uri because a folder was appended or a databank address was replaced.
                httpSource.uri = primarySourceSite.Location.Address;
                httpSource.user = primarySourceSite.Credentials.UserName;
                httpSource.password = "";

                // The proxy is reported only when it has an address and is still in use, so a
                // check made without the proxy reports no proxy.
                if (!string.IsNullOrEmpty(primarySourceSite.ProxySpecification.Address)
                    && primarySourceSite.UseProxy)
                {
                    httpSource.proxyserver = new HttpSourceProxy();
                    httpSource.proxyserver.address = primarySourceSite.ProxySpecification.Address;
                    httpSource.proxyserver.user = primarySourceSite.ProxySpecification.Credentials.UserName;
                    httpSource.proxyserver.port = primarySourceSite.ProxySpecification.Port;
                    httpSource.proxyserver.password = "";
                }

                attemptedUpstreamSource.Item = httpSource;
            }
            else if (primarySourceSite.Location.Protocol == LocationProtocol.Unc)
            {
                UncSource uncSource = new UncSource();
                uncSource.uri = primarySourceSite.Location.Address;
                uncSource.user = primarySourceSite.Credentials.UserName;
                uncSource.password = ""; // the password is kept in secure storage only

                attemptedUpstreamSource.Item = uncSource;
            }
            else
            {
                Contract.Assert(false, "Schema is ahead of code!");
            }

            // The migrating server's endpoint address is passed together with the site, and 120 is
            // the maximum wait handed to the verifier.
            NetworkConnectionVerificationResult result =
                NetworkConnectionVerifier.VerifyNetworkConnection(state.Server.EndpointAddress, primarySourceSite,
                    120 /* a general max wait time for a DoD-Check */);
            if (result != NetworkConnectionVerificationResult.VerificationSuccess)
            {
                // The message prefix depends on the result, and any result other than success
                // gives false.
                string message = "Unknown error checking availability of the ";
                if (result == NetworkConnectionVerificationResult.TimeoutError)
                {
                    message = "Timed-out attempting to connect to the ";
                }
                else if (result == NetworkConnectionVerificationResult.VerificationFailure)
                {
                    message = "Warehouse availability check failed for ";
                }

                log.ErrorFormat(message + "primary upstream source site {0} while migrating server {1}.",
                    primarySourceSite.Location.Address, state.Server.IdentityTag);

                return false;
            }

            Contract.Assert(result == NetworkConnectionVerificationResult.VerificationSuccess,
                "Unknown value of NetworkConnectionVerificationResult not handled.");

            log.InfoFormat("Verified that primary upstream source site {0} is available, while migrating server {1}.",
                primarySourceSite.Location.Address, state.Server.IdentityTag);

            return true;
        }

        /// <summary>
        /// Used when the reply carries a no-data marker. A server whose earlier result is anything
        /// but NotAvailable is marked as a recoverable failure that needs regenerated data.
        /// Otherwise the migration counts as successful with nothing to do.
        /// </summary>
        private void ProcessNullMigrationData()
        {
            SetCurrentStatus(MigrationServiceStatus.ProcessingData);
            log.InfoFormat("Migration check reply from {0} indicates there is no migration data to process.",
                state.Server.EndpointAddress);

            // if the server migration result was previously some some sort of failure ...
            if (state.Server.MigrationResult != MigrationResult.NotAvailable)
            {
                log.ErrorFormat(
                    "Migration is being retried for server {0} but there is no migration data to process. The migration data needs to be regenerated.",
                    state.Server.EndpointAddress);
                // set the state back to an failed state with a new message
                state.SetCompletedWithError(MigrationResult.RecoverableFailure, new MigrationDataNeedsToBeRegenerated());
            }
            else
            {
                state.SetCompleted(MigrationResult.Success);
            }

            SetCurrentStatus(MigrationServiceStatus.Idle);
        }

        /// <summary>
        /// Runs on the worker thread once the check reply has arrived. It validates the migration
        /// data, checks that the upstream source can be reached, applies the upstream policy and
        /// waits for product metadata. It then matches CIDs to products, creates the policies for
        /// each legacy updating policy and each unreferenced CID, applies everything and monitors
        /// the server's first update. Each hard failure records a recoverable failure, resets the
        /// server's policies where some were created, sets the status to Idle and returns.
        /// Cancellation is checked between the long steps.
        /// </summary>
        private void ProcessMigrationData()
        {
            Contract.Assert(Service != null);
            SetCurrentStatus(MigrationServiceStatus.ProcessingData);
            log.InfoFormat("Processing migration check reply received from {0}", state.Server.EndpointAddress);


            Contract.Assert(TranslationService != null);
            if (CancelIfRequired())
                return;
            // Initialised before any name is translated. Reinitialize is called later, once new
            // metadata has arrived.
            TranslationService.InitializeDefault(); // In case this has not been called


            // migration data is not divided up into the appropriate types. We select out the bits we want here
            Share share = null;
            // Each section is taken from the first item of its type. Later items of the same type
            // are ignored.
            Packages packages = null;
            Cids cids = null;
            CustomPackages customPackages = null;
            Protocol.Parser.Schedules schedules = null;
            UpstreamSources upstreamSources = null;

            Contract.Assert(state.MigrationData.Items != null);
            foreach (object item in state.MigrationData.Items ?? new object[0])
            {
                if (item is NoMigrationData)
                {
                    // A no-data marker ends processing at once, even if other sections came before
                    // it.
                    ProcessNullMigrationData();
                    SetCurrentStatus(MigrationServiceStatus.Idle);
                    return;
                }
                if (share == null)
                    share = item as Share;
                if (packages == null)
                    packages = item as Packages;
                if (cids == null)
                    cids = item as Cids;
                if (customPackages == null)
                    customPackages = item as CustomPackages;
                if (schedules == null)
                    schedules = item as Protocol.Parser.Schedules;
                if (upstreamSources == null)
                    upstreamSources = item as UpstreamSources;
            }
            Contract.Requires(share != null, "The <share/> tag must be present in migration data");
            // Missing sections become empty objects, so later code only has to handle their inner
            // arrays being null.
            packages = packages ?? new Packages();
            cids = cids ?? new Cids();
            customPackages = customPackages ?? new CustomPackages();
            schedules = schedules ?? new Protocol.Parser.Schedules();
            upstreamSources = upstreamSources ?? new UpstreamSources();

            // Default write credentials for CID shares. The password is kept only when there is a
            // user name.
            string cidWriteCredentialsUserName = cids.credentials != null ? cids.credentials.user ?? "" : "";
            string cidWriteCredentialsPassword = cidWriteCredentialsUserName.Length > 0
                ? cids.credentials.password ?? ""
                : "";


            log.InfoFormat("Migration check reply from {0} contains migration data", state.Server.EndpointAddress);

            // update migration status
            state.SetInProgress();
            // From this point the reply has data, and the remaining checks decide whether
            // migration can go on.
            log.InfoFormat("Migration in progress for server {0}.", state.Server.IdentityTag);

            // The primary upstream source is required.
            if (upstreamSources.primarySource == null || upstreamSources.primarySource.Item == null)
            {
                // No policy has been changed yet, so this failure needs no policy reset.
                log.ErrorFormat("Found migration data missing upstream sources while migrating server {0}.",
                    state.Server.IdentityTag);
                state.SetCompletedWithError(MigrationResult.RecoverableFailure,
                    new EMLibraryHasNoPrimaryUpstreamSource());
                SetCurrentStatus(MigrationServiceStatus.Idle);
                return;
            }

            // No CIDs is not fatal. Migration goes on so that the upstream and schedule settings
            // can still move across.
            if (cids.cid == null || cids.cid.Length == 0)
            {
                state.AddWarningToMigrationReport(new EMLibraryHasNoCids());
                log.WarnFormat("Found no EMLibrary CIDs in the migration data while migrating server {0}.",
                    state.Server.IdentityTag);
            }

            // Custom packages are not migrated.
            if (customPackages.customPackage != null && customPackages.customPackage.Length > 0)
            {
                // Any custom package stops the migration, and the packages are attached to the
                // error for the report.
                log.ErrorFormat("Found custom packages in migration data while migrating server {0}.",
                    state.Server.IdentityTag);

                EMLibraryPublishesCustomPackages error = new EMLibraryPublishesCustomPackages();
                error.customPackage = customPackages.customPackage;
                state.SetCompletedWithError(MigrationResult.RecoverableFailure, error);
                SetCurrentStatus(MigrationServiceStatus.Idle);
                return;
            }

            // lookup packages by id
            MigratingCids migratingFixedVersion = new MigratingCids();
            // Each CID is matched to its package by id. CIDs with an unknown package or a
            // malformed address are reported and left out, and the rest are collected in
            // migratingFixedVersion.
            List<Package> packageList = new List<Package>(packages.package ?? new Package[0]);

            log.InfoFormat("Checking CID info received for server {0}", state.Server.IdentityTag);
            foreach (Cid emlCid in (cids.cid ?? new Cid[0]))
            {
                Contract.Assert(emlCid != null);
                Predicate<Package> matchesCidPackage =
                    delegate(Package match) { return match.id == emlCid.package.id; };
                Package package = packageList.Find(matchesCidPackage);
                if (package == null)
                {
                    log.WarnFormat(
                        "Skipping EMLibrary CID in the migration data as it appears to be referencing a non-existing package with id {0} while migrating server {1}.",
                        emlCid.package.id, state.Server.IdentityTag);
                    CidIsReferencingUnknownEMLibraryPackage unknownPackageError =
                        new CidIsReferencingUnknownEMLibraryPackage();
                    unknownPackageError.cid = emlCid;
                    state.AddWarningToMigrationReport(unknownPackageError);
                    continue;
                }
                MigratingCid container = new MigratingCid(emlCid, package);
                if (!container.IsAddressValid)
                {
                    log.WarnFormat(
                        "Skipping EMLibrary CID in the migration data as it has a malformed connection address '{0}', encountered while migrating server {1}.",
                        container.Address, state.Server.IdentityTag);
                    CidHasAMalformedAddress error = new CidHasAMalformedAddress();
                    error.cid = emlCid;
                    state.AddWarningToMigrationReport(error);
                    continue;
                }
                migratingFixedVersion.Add(container);
            }

            // This warning is raised only when CIDs were present but none survived the checks, not
            // when there were none to begin with.
            if (cids.cid != null && cids.cid.Length > 0 && migratingFixedVersion.Count == 0)
            {
                log.WarnFormat(
                    "Found no EMLibrary CIDs with valid connection addresses while migrating server {0}.",
                    state.Server.IdentityTag);
                state.AddWarningToMigrationReport(new EMLibraryHasNoMigratableCids());
            }

            // Published packages that no surviving CID uses are reported but do not stop
            // migration.
            foreach (Package package in packageList)
            {
                if (package.published
                    && !migratingFixedVersion.Exists(Criteria.CidHasThePackageId(package.id)))
                {
                    log.WarnFormat(
                        "Found package '{0}' that is published to downstream EMLibraries but not referenced by any CID in the migration data received from server {1}.",
                        package.name, state.Server.IdentityTag);
                    EmLibraryPublishesPackageButHasNoCidForIt error =
                        new EmLibraryPublishesPackageButHasNoCidForIt();
                    error.package = package;
                    state.AddWarningToMigrationReport(error);
                }
            }

            if (CancelIfRequired())
                return;

            // Check if the upstream warehouse is accessible.
            // If not, check again ignoring the proxy settings.
            bool attemptedWareHouseCheckWithIgnoreProxy = false;
            // The first check uses the proxy settings, and a second check without the proxy runs
            // only if the first fails. The flag records that the second check was needed. It is
            // passed on to the upstream policy and reported as not using the legacy proxy
            // settings.
            UpstreamSource attemptedUpstreamSource = null;
            Contract.Assert(upstreamSources.primarySource != null);
            if (!IsUpstreamWarehouseAvailable(upstreamSources.primarySource, attemptedWareHouseCheckWithIgnoreProxy, out attemptedUpstreamSource))
            {
                if (CancelIfRequired())
                    return;

                if (!IsUpstreamWarehouseAvailable(upstreamSources.primarySource, true, out attemptedUpstreamSource))
                {
                    log.ErrorFormat(
                        "Could not access primary source doing a warehouse availability check while migrating server {0}.",
                        state.Server.IdentityTag);
                    CouldNotAccessPrimarySource warehouseErrorReply = new CouldNotAccessPrimarySource();
                    warehouseErrorReply.primarySource = upstreamSources.primarySource;
                    warehouseErrorReply.attemptedPrimarySource = attemptedUpstreamSource;
                    state.SetCompletedWithError(MigrationResult.RecoverableFailure, warehouseErrorReply);
                    // Resets the policies on this server, and each later hard failure does the
                    // same.
                    Service.ResetAllPolicies(state.Server);
                    SetCurrentStatus(MigrationServiceStatus.Idle);
                    return;
                }
                attemptedWareHouseCheckWithIgnoreProxy = true;
            }

            // create upstream server policy
            IUpstreamPolicy upstreamPolicy = null;
            // The upstream policy is saved with the proxy turned off when only the proxy-free
            // check passed.
            if (!CreateOrUpdateUpstreamPolicy(upstreamSources, attemptedWareHouseCheckWithIgnoreProxy, out upstreamPolicy))
            {
                log.ErrorFormat("Failed to create or update the upstream policy for server {0}.",
                    state.Server.IdentityTag);
                CouldNotCreateServerPolicy policyCreationErrorReply = new CouldNotCreateServerPolicy();
                policyCreationErrorReply.policyType = (int)PolicyType.UpdateManagerUpstream;
                state.SetCompletedWithError(MigrationResult.RecoverableFailure,
                    policyCreationErrorReply);
                Service.ResetAllPolicies(state.Server);
                SetCurrentStatus(MigrationServiceStatus.Idle);
                return;
            }
            Contract.Assert(upstreamPolicy != null);
            log.InfoFormat("Created an upstream policy for server {0}.", state.Server.IdentityTag);

            // Apply the upstream policy now so that the product release data may be sent to this server soon afterwards.
            Contract.Assert(WarehouseMetadataManager != null);
            // The time is taken before the policy is applied. Taking it afterwards could miss
            // metadata arriving in between, and the wait would then run until its timeout.
            DateTime lastReceivedTime = WarehouseMetadataManager.LastReceivedTime;
            Service.ApplyPolicy(state.Server, PolicyType.UpdateManagerUpstream);
            log.InfoFormat("Sent upstream policy to server {0}.", state.Server.IdentityTag);

            // Wait for the product release data to become available.
            // We do not want to try to subscribe to any product releases that
            // we do not even know exist.
            IProductReleasesData productReleasesData = null;
            bool clearMetadataOnCleanup = false;
            // clearMetadataOnCleanup is passed to the failure paths below, which clear metadata
            // only when none existed before this migration.
            if (!WaitForProductReleasesData(lastReceivedTime, out productReleasesData, out clearMetadataOnCleanup))
            {
                log.ErrorFormat(
                    "Exceeded max wait period {0} sec waiting for product release data to arrive in the database, while migrating server {1}.",
                    MaxWaitForProductReleasesData / 1000, state.Server.IdentityTag);
                state.SetCompletedWithError(MigrationResult.RecoverableFailure,
                    new CouldNotFetchProductReleaseData());
                Service.ResetAllPolicies(state.Server);
                SetCurrentStatus(MigrationServiceStatus.Idle);
                return;
            }
            log.InfoFormat("Found {0} product instances in the product release while migrating server {1}.",
                productReleasesData.GetProductLines("Evtenia").Count, state.Server.IdentityTag);

            log.InfoFormat("Metadata {0} be cleared up in case of failure to migrate the server {1}.",
                clearMetadataOnCleanup ? "will" : "will not", state.Server.IdentityTag);

            // Re-initialize the translation texts now that new metadata has been received.
            TranslationService.Reinitialize();

            // alert the server is using an upstream warehouse that emlibrary is using
            CreatedUpstreamPolicy upstreamPolicyReply = new CreatedUpstreamPolicy();
            // The report gives the legacy primary source and the address actually saved, which is
            // the first source of the policy, normally the primary at index 0.
            upstreamPolicyReply.primarySource = upstreamSources.primarySource;
            upstreamPolicyReply.useEMLibraryProxySettings = !attemptedWareHouseCheckWithIgnoreProxy;
            foreach (ILocationSpecification spec in upstreamPolicy.Sources)
            {
                upstreamPolicyReply.uri = spec.Location.Address;
                break;
            }
            Contract.Assert(!string.IsNullOrEmpty(upstreamPolicyReply.uri));

            state.AddActionToMigrationReport(upstreamPolicyReply);

            /*
             * Create all the SUM policies to migrate:
             * 
             * A) subscription-policies
             * B) updating-policies
             * C) downstream-policies
             * D) One single server-subscription policy for the current migrating server
             *    - map from updating policy to downstream policy and subscription policy
             */
            List<LegacyUpdatingPolicy> legacyUpdatingPolicies = new List<LegacyUpdatingPolicy>();
            // Filters the legacy updating policies. Corrupt ones, ones with no usable or single
            // host, and ones whose CIDs include a stale one are reported and skipped. Policies
            // that reference no surviving CID are recorded as skipped. Along the way each CID
            // learns which legacy policies reference it.
            log.InfoFormat("Checking existing legacy updating policies when migrating server {0}.",
                state.Server.IdentityTag);
            // get all the policies that have a type of legacy updating policy
            foreach (LegacyUpdatingPolicy legAuPolicyBeingReviewed in GetLegacyUpdatingPolicies())
            {
                // Copied to a local variable so that the Criteria built from it below capture a
                // single value.
                LegacyUpdatingPolicy legAuPolicy = legAuPolicyBeingReviewed;

                Contract.Assert(legAuPolicy != null);

                if (legAuPolicy.IsCorrupt)
                {
                    LegacyUpdatingPolicyAppearsToBeCorrupt error = new LegacyUpdatingPolicyAppearsToBeCorrupt();
                    error.name = legAuPolicy.Name;
                    state.AddWarningToMigrationReport(error);
                    log.WarnFormat(
                        "Could not read legacy updating policy {0} from the database while migrating server {1}.",
                        legAuPolicy.Name, state.Server.IdentityTag);
                    continue;
                }

                string hostName = null;
                if (!AreAllLegacyUpdatingPolicyCidsOnSingleHost(legAuPolicy, out hostName))
                {
                    // AreAllLegacyUpdatingPolicyCidsOnSingleHost leaves hostName null when no
                    // platform was examined. A non-null hostName here means the hosts differed. An
                    // Evtenia source or an unreadable address can also return false. In those
                    // cases hostName is null unless an earlier platform has already set it, so
                    // they are reported as either a missing update location or a multi-host
                    // policy.
                    if (hostName == null)
                    {
                        LegacyUpdatingPolicyHasNoCidsConfigured error =
                            new LegacyUpdatingPolicyHasNoCidsConfigured();
                        error.name = legAuPolicy.Name;
                        state.AddWarningToMigrationReport(error);
                        log.WarnFormat("Cannot migrate legacy updating policy {0} as no update locations have been configured.",
                            legAuPolicy.Name);
                    }
                    else
                    {
                        LegacyUpdatingPolicyUsesCidsOnMultipleHosts error = new LegacyUpdatingPolicyUsesCidsOnMultipleHosts();
                        error.name = legAuPolicy.Name;
                        state.AddWarningToMigrationReport(error);
                        log.WarnFormat("Cannot migrate legacy updating policy {0} as update locations on different platforms are on different hosts.",
                            legAuPolicy.Name);
                    }
                    continue;
                }
                // From here on the policy has at least one configured platform, all on one host,
                // and none uses the vendor source directly.
                Contract.Assert(!string.IsNullOrEmpty(hostName));

                foreach (string platform in legAuPolicy.ConfiguredPlatforms)
                {
                    LegacyAUConfig auConfig = legAuPolicy.GetConfig(platform);
                    Contract.Assert(auConfig != null);
                    Contract.Assert(auConfig.primary_location != null);
                    Contract.Assert(auConfig.primary_location.server != null);
                    Contract.Assert(
                        !auConfig.primary_location.server.UseEvteniaSpecified || !auConfig.primary_location.server.UseEvtenia,
                        "This policy should have been weeded out when checking if all referenced CIDs are on the same host.");
                    string addressOfPrimaryUpdateLocationOnConfiguredPlatform =
                        legAuPolicy.GetPrimaryConnectionAddress(platform);
                    Contract.Assert(!string.IsNullOrEmpty(addressOfPrimaryUpdateLocationOnConfiguredPlatform));
                    // CIDs are matched by the platform's primary connection address using the
                    // compatibility criterion, and a platform may match several CIDs.
                    List<MigratingCid> matchingCids =
                        migratingFixedVersion.GetCids(
                            Criteria.CidHasLegacyPolicyCompatibleAddress(
                                addressOfPrimaryUpdateLocationOnConfiguredPlatform));
                    if (matchingCids.Count == 0)
                    {
                        // On a small-business installation, a platform with no matching CID is
                        // skipped without a warning.
                        if (!IsSmallBusinessInstallationBeingMigrated())
                        {
                            LegacyUpdatingPolicyHasAnUnknownCidAddress e =
                                new LegacyUpdatingPolicyHasAnUnknownCidAddress();
                            e.name = legAuPolicy.Name;
                            state.AddWarningToMigrationReport(e);

                            log.WarnFormat(
                                "Found that platform {2} in legacy policy {1} has the primary connection address {3} not in the list of CIDs in the migration data while migrating server {0}.",
                                state.Server.IdentityTag, legAuPolicy.Name, platform,
                                addressOfPrimaryUpdateLocationOnConfiguredPlatform);
                        }
                        continue;
                    }

                    foreach (MigratingCid matchingCid in matchingCids)
                    {
                        MigratingCid referencedCid = matchingCid;
                        // The check keeps a policy from being added twice when several of its
                        // platforms share a CID.
                        if (!referencedCid.IsReferencedByPolicy(legAuPolicy))
                        {
                            referencedCid.ReferencingPolicies.Add(legAuPolicy);
                        }
                    }
                }

                // Stale CIDs
                List<MigratingCid> staleCids = migratingFixedVersion.GetCids(
                    Criteria.CidIsStale, Criteria.CidIsReferencedByPolicy(legAuPolicy));
                // A single stale referenced CID excludes the whole policy, and each stale CID gets
                // its own warning.
                if (staleCids.Count > 0)
                {
                    foreach (MigratingCid staleCid in staleCids)
                    {
                        LegacyUpdatingPolicyReferencesStaleCid e = new LegacyUpdatingPolicyReferencesStaleCid();
                        e.name = legAuPolicy.Name;
                        e.cid = staleCid.Cid;
                        state.AddWarningToMigrationReport(e);
                        log.WarnFormat(
                            "Found stale CID '{0}' being referenced by the legacy updating policy {1} while migrating server {2}.",
                            staleCid.Address, legAuPolicy.Name, state.Server.IdentityTag);
                        if (!staleCid.IsReferencedByPolicy(legAuPolicy))
                        {
                            staleCid.ReferencingPolicies.Add(legAuPolicy);
                        }
                    }
                    continue;
                }
                else
                {
                    // Skip policies updating other packages or pointing to a share not maintained by the EMLibrary being migrated
                    List<MigratingCid> matchingCids =
                        migratingFixedVersion.GetCids(Criteria.Not(Criteria.CidIsStale), Criteria.CidIsReferencedByPolicy(legAuPolicy));
                    // A policy referencing only CIDs outside the migrated data is recorded as a
                    // skipped action, not as a warning.
                    if (matchingCids.Count == 0)
                    {
                        SkippedLegacyUpdatingPolicy skipError = new SkippedLegacyUpdatingPolicy();
                        skipError.name = legAuPolicy.Name;
                        state.AddActionToMigrationReport(skipError);
                        log.InfoFormat(
                            "Legacy updating policy {0} updates from host {1}, not maintained by the EMLibrary on host {2}.",
                            legAuPolicy.Name, hostName, state.Server.Name);
                        continue;
                    }
                }

                // only process policies that are not deleted and are not empty
                legacyUpdatingPolicies.Add(legAuPolicy);
            }

            // Unreferenced stale CIDs
            {
                // Stale CIDs that no policy references get their own warning, separate from the
                // per-policy stale warnings above.
                List<MigratingCid> unreferencedStaleCids = migratingFixedVersion.GetCids(
                    Criteria.Not(Criteria.CidIsReferenced), Criteria.CidIsStale);
                foreach (MigratingCid staleCid in unreferencedStaleCids)
                {
                    CidIsStale error = new CidIsStale();
                    error.cid = staleCid.Cid;
                    state.AddWarningToMigrationReport(error);
                    log.WarnFormat(
                        "Found stale CID '{0}' that is not referenced by any legacy updating policies, while migrating server {1}.",
                        staleCid.Address, state.Server.IdentityTag);
                }
            }

            // The two lists cover every non-stale CID, referenced or not. When both are empty
            // while CIDs exist, every surviving CID is stale and the warning below is raised.
            List<MigratingCid> unreferencedUnknownCids = migratingFixedVersion.GetCids(
                Criteria.Not(Criteria.CidIsReferenced), Criteria.Not(Criteria.CidIsStale));
            List<MigratingCid> migratableReferencedCids = migratingFixedVersion.GetCids(
                Criteria.CidIsReferenced, Criteria.Not(Criteria.CidIsStale));
            if ((migratingFixedVersion.Count > 0)
                && (migratableReferencedCids.Count == 0)
                && (unreferencedUnknownCids.Count == 0))
            {
                log.WarnFormat(
                    "Found no migratable referenced or unreferenced EMLibrary CIDs while migrating server {0}.",
                    state.Server.IdentityTag);
                state.AddWarningToMigrationReport(new EMLibraryHasNoMigratableCids());
            }

            // correlate cid product instance package with product release data product instance package
            log.InfoFormat(
                "Checking package info received from migrating server {0} against the latest product release data.",
                state.Server.IdentityTag);
            // Each CID is given a subscription from the metadata. Candidate product instances must
            // be subscribable and on the CID's product line, with extra fixed lines allowed on
            // small-business installations. Fixed-version CIDs take the first instance whose
            // version matches exactly. Other CIDs take the first recommended release whose base
            // version starts their package version. CIDs left without a subscription are reported
            // and skipped later.
            List<IProductInstance> productInstances =
                new List<IProductInstance>(productReleasesData.ProductInstances);
            foreach (MigratingCid cid in migratingFixedVersion)
            {
                Contract.Assert(cid != null);
                Contract.Assert(cid.Cid.package != null);
                Predicate<IProductInstance> matchFunc =
                    delegate(IProductInstance match)
                        {
                            Contract.Assert(match != null);
                            if (!match.IsSubscribable)
                                return false;

                            if (IsSmallBusinessInstallationBeingMigrated())
                            {
                                // On a small-business installation, a CID flagged IsEeSavOsxCid
                                // also matches one fixed product line. A CID flagged IsEs2ScpXpCid
                                // matches one of two fixed lines, depending on the firewall value.
                                if (cid.IsEeSavOsxCid && MigrationUtils.AreProductLinesEqual(match.Line, "8BAA10C1-3844-465E-919C-D778A5407708"))
                                {
                                    return true;
                                }
                                if (cid.IsEs2ScpXpCid)
                                {
                                    if (IsSmallBusinessInstallationWithFirewallBeingMigrated())
                                    {
                                        if (MigrationUtils.AreProductLinesEqual(match.Line, "C311B965-1C90-432F-9437-63875BA878F7"))
                                        {
                                            return true;
                                        }
                                    }
                                    else
                                    {
                                        if (MigrationUtils.AreProductLinesEqual(match.Line, "80406593-8F6F-4E0F-89F2-0DB727FF9EAE"))
                                        {
                                            return true;
                                        }
                                    }
                                }
                            }

                            // Outside those cases, an instance matches when its line equals the
                            // CID's product GUID as judged by AreProductLinesEqual.
                            return MigrationUtils.AreProductLinesEqual(match.Line, cid.ProductGuid);
                        };

                List<IProductInstance> matchingInstances = productInstances.FindAll(matchFunc);

                // Sort the product instances by line and version.
                matchingInstances.Sort(Evtenia.Management.Sddma.ProductInstance.CompareByLineAndVersion);

                // The list is sorted by line and version first, and both branches stop at the
                // first match, so the sort order decides which instance wins.
                foreach (IProductInstance pi in matchingInstances)
                {
                    if (cid.IsFixedVersionPackage)
                    {
                        // EmlVersion is preferred when present. The comparison ignores case, and
                        // the release is built from the instance's Version. Example: EmlVersion
                        // "10.2.5" matches package version "10.2.5" even if Version is different.
                        if (0 == string.Compare(!string.IsNullOrEmpty(pi.EmlVersion) ? pi.EmlVersion : pi.Version,
                            cid.PackageVersion, true, CultureInfo.InvariantCulture))
                        {
                            cid.Subscription = new ProductRelease(pi.Line, pi.Version);
                            break;
                        }
                    }
                    else
                    {
                        foreach (IProductRelease rec in productReleasesData.GetRecommendedSubscriptions(
                            "Evtenia", pi.Line))
                        {
                            // Example: package version "10.2.5" matches a recommended release with
                            // base version "10.2", compared in lower case. Small-business
                            // installations take the first recommended release whatever its
                            // version.
                            if (IsSmallBusinessInstallationBeingMigrated() ||
                                (cid.PackageVersion.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith(rec.BaseVersion.ToLower(System.Globalization.CultureInfo.InvariantCulture))))
                            {
                                cid.Subscription = rec;
                                break;
                            }
                        }
                    }
                }

                // The CID stays without a subscription, so the policy that references it is
                // skipped below and it is not picked up as an unreferenced CID either.
                if (cid.Subscription == null)
                {
                    CouldNotFindMatchingProductInstanceForEMLibraryPackage error =
                        new CouldNotFindMatchingProductInstanceForEMLibraryPackage();
                    error.package = cid.Cid.package;
                    state.AddWarningToMigrationReport(error);
                    log.WarnFormat(
                        "Could not find matching product instance for EMLibrary package {1} {2}while migrating server {0}.",
                        state.Server.IdentityTag,
                        cid.Cid.package.name, cid.Cid.package.latest ? "Latest" : cid.Cid.package.version);
                }
            }

            // From here on each migratable legacy policy produces a downstream target, a
            // subscription policy, an updating policy and a server-subscription distribution.
            SetCurrentStatus(MigrationServiceStatus.MigratingPolicies);
            /*
             * Create or load the relevant policies from the received data for each migratable
             * legacy updating policy.
             */
            bool sbsFixupPolicyPopulated = false;
            // Remembers the default legacy policy's name for the small-business error below. It
            // stays null when no migratable policy is the default.
            string defaultPolicyName = null;
            foreach (LegacyUpdatingPolicy legAuPolicy in legacyUpdatingPolicies)
            {
                Contract.Assert(legAuPolicy != null);
                Contract.Assert(!string.IsNullOrEmpty(legAuPolicy.Name));
                Contract.Assert(!legAuPolicy.IsCorrupt);
                Contract.Assert(legAuPolicy.ConfiguredPlatforms.Count > 0, "Expect at least one platform to have been configured");

                if (legAuPolicy.IsDefault)
                {
                    defaultPolicyName = legAuPolicy.Name;
                }

                // The filter above ensures each policy here references at least one non-stale CID.
                List<MigratingCid> cidsReferencedByLegacyUpdatingPolicy = migratingFixedVersion.GetCids(
                    Criteria.CidIsReferencedByPolicy(legAuPolicy));
                Contract.Assert(cidsReferencedByLegacyUpdatingPolicy.Count > 0,
                    "Policies that don't reference at least one known CID shouldn't be considered migratable.");

                bool hasSubscriptionsToUnsupportedSoftware = false;
                foreach (
                    MigratingCid cid in
                        cidsReferencedByLegacyUpdatingPolicy.FindAll(Criteria.Not(Criteria.SubscriptionIsAvailableForCid)))
                {
                    // Copied so that each warning built in this iteration uses its own CID.
                    MigratingCid cid1 = cid;
                    log.WarnFormat(
                        "Found that subscription policy {0} references the CID {2} containing with unsupported software {3} version {4} when migrating server {1}.",
                        legAuPolicy.Name, state.Server.IdentityTag,
                        cid1.Address, cid1.ProductGuid,
                        cid1.IsFixedVersionPackage ? cid1.PackageVersion : "LATEST");
                    LegacyUpdatingPolicyReferencesCidWithUnsupportedSoftware warning =
                        new LegacyUpdatingPolicyReferencesCidWithUnsupportedSoftware();
                    warning.name = legAuPolicy.Name;
                    warning.cid = cid1.Cid;
                    state.AddWarningToMigrationReport(warning);
                    hasSubscriptionsToUnsupportedSoftware = true;
                }
                // A policy with any CID lacking a subscription is skipped with warnings, not
                // failed, and the migration goes on with the next policy.
                if (hasSubscriptionsToUnsupportedSoftware)
                {
                    continue;
                }

                // Choose the share for the SUM to write to
                TargetSite targetSiteForDistribution = null;
                // The read site for endpoints is chosen only after a write target has been found.
                SourceSite sourceSiteForUpdatingPolicy = null;
                bool chooseOtherSUMsAndEndpointsSourceSiteSucceeded = false;

                if (!ChooseTargetSiteForSUMToDistributeTo(legAuPolicy.HostNameOfTheFirstConfiguredPlatform,
                    cidsReferencedByLegacyUpdatingPolicy,
                    cidWriteCredentialsUserName,
                    cidWriteCredentialsPassword,
                    out targetSiteForDistribution))
                {
                    log.ErrorFormat(
                        "Could not migrate legacy updating policy {0} while migrating the server {1}  as no share suitable for SUM to distribute to could be found.",
                        legAuPolicy.Name, state.Server.IdentityTag);
                }
                // Choose the share for other SUMs and endpoints to read from
                else if (!ChooseSourceSiteForOtherSUMsAndEndpointsToUpdateFrom(legAuPolicy,
                    cidsReferencedByLegacyUpdatingPolicy, targetSiteForDistribution,
                    out sourceSiteForUpdatingPolicy))
                {
                    log.ErrorFormat(
                        "Could not migrate legacy updating policy {0} while migrating the server {1} as no share suitable for child SUMs and endpoints to update from could be found.",
                        legAuPolicy.Name, state.Server.IdentityTag);
                }
                else
                {
                    chooseOtherSUMsAndEndpointsSourceSiteSucceeded = true;
                }

                Contract.Assert(targetSiteForDistribution != null);
                Contract.Assert(sourceSiteForUpdatingPolicy != null);

                // create "Downstream Policy"
                IDownstreamPolicy downstreamPolicy = null;
                // Failing to choose either site, or to update the downstream policy, fails the
                // whole migration, not just this legacy policy.
                if (!chooseOtherSUMsAndEndpointsSourceSiteSucceeded ||
                    !CreateOrUpdateDownstreamPolicy(targetSiteForDistribution, out downstreamPolicy))
                {
                    log.ErrorFormat("Failed to create or update the downstream policy for server {0}.",
                        state.Server.IdentityTag);
                    CouldNotCreateServerPolicy policyCreationErrorReply = new CouldNotCreateServerPolicy();
                    policyCreationErrorReply.policyType = (int)PolicyType.UpdateManagerDownstream;
                    state.SetCompletedWithError(MigrationResult.RecoverableFailure,
                        policyCreationErrorReply);
                    Service.ResetAllPolicies(state.Server);
                    // Metadata is cleared only when this migration was what brought it in.
                    if (clearMetadataOnCleanup)
                        WarehouseMetadataManager.ClearMetadata();
                    SetCurrentStatus(MigrationServiceStatus.Idle);
                    return;
                }
                Contract.Assert(downstreamPolicy != null);
                Contract.Assert(targetSiteForDistribution != null);
                Contract.Assert(sourceSiteForUpdatingPolicy != null);
                Contract.Assert(chooseOtherSUMsAndEndpointsSourceSiteSucceeded);
                Contract.Assert(targetSiteForDistribution.Location.HasSameAddress(sourceSiteForUpdatingPolicy.Location));
                // create "Subscription Policy"
                List<IProductRelease> subscriptions = cidsReferencedByLegacyUpdatingPolicy.ConvertAll<IProductRelease>(
                    match =>
                        {
                            // Every referenced CID has a subscription, because policies with any
                            // CID lacking one were skipped above.
                            Contract.Assert(match.IsSubscriptionAvailable);
                            return match.Subscription;
                        });

                /*
                 * Migrate the legacy updating policy into a subscription policy named with a prefix.
                 * Existing subscription policies with that prefix and the same subscriptions are reused.
                 */

                ISubscriptionPolicy subscriptionPolicy = null;
                // The subscription policy name comes from the legacy policy, with a fixed
                // translated name for the default one.
                string policyNamePrefix = GenerateSubscriptionPolicyNamePrefix(legAuPolicy);
                // A reused policy is reported as a warning, and its contents and default status
                // are left as they are.
                if (!CreateOrLoadSubscriptionPolicy(policyNamePrefix, subscriptions, legAuPolicy.IsDefault,
                    out subscriptionPolicy))
                {
                    Contract.Assert(subscriptionPolicy != null);
                    log.WarnFormat(
                        "Reusing existing subscription policy {0} found when migrating server {1}.",
                        subscriptionPolicy.Name, state.Server.IdentityTag);
                    SubscriptionPolicyMigratedPolicyNameAlreadyExists error =
                        new SubscriptionPolicyMigratedPolicyNameAlreadyExists();
                    error.name = subscriptionPolicy.Name;
                    state.AddWarningToMigrationReport(error);
                }
                else
                {
                    Contract.Assert(subscriptionPolicy != null);
                    log.InfoFormat("Created new subscription policy {0} when migrating server {1}.",
                        subscriptionPolicy.Name, state.Server.IdentityTag);
                    CreatedSubscriptionPolicy replyMessage = new CreatedSubscriptionPolicy();
                    replyMessage.name = subscriptionPolicy.Name;
                    state.AddActionToMigrationReport(replyMessage);
                }

                // "Updating Policy"
                IUpdatingPolicy updatingPolicy = null;
                // The same legacy policy always maps to the same name, so a rerun overwrites the
                // earlier updating policy.
                string policyName = GenerateUpdatingPolicyName(legAuPolicy);
                Contract.Assert(!string.IsNullOrEmpty(policyName));
                // The updating policy reads from the source site, not the distribution target,
                // although both share one address.
                if (!CreateOrUpdateUpdatingPolicy(policyName, legAuPolicy, subscriptionPolicy, sourceSiteForUpdatingPolicy,
                    out updatingPolicy))
                {
                    log.WarnFormat(
                        "Found that updating policy {0} already exists when migrating server {1}.",
                        policyName, state.Server.IdentityTag);
                    LegacyUpdatingPolicyMigratedPolicyNameAlreadyExists error =
                        new LegacyUpdatingPolicyMigratedPolicyNameAlreadyExists();
                    error.name = legAuPolicy.Name;
                    state.AddWarningToMigrationReport(error);
                }
                else
                {
                    log.InfoFormat("Created new updating policy {0} when migrating server {1}.",
                        policyName, state.Server.IdentityTag);
                    CreatedUpdatingPolicy replyMessage = new CreatedUpdatingPolicy();
                    replyMessage.name = updatingPolicy.Name;
                    replyMessage.legacyUpdatingPolicy = legAuPolicy.Name;
                    replyMessage.subscriptionPolicy = subscriptionPolicy.Name;
                    state.AddActionToMigrationReport(replyMessage);
                }

                // Alert the server of the successful migration of this updating policy
                MigratedLegacyUpdatingPolicy policyMigratedReply = new MigratedLegacyUpdatingPolicy();
                // Reported as migrated once the updating policy exists, before the
                // server-subscription distribution is added.
                policyMigratedReply.name = legAuPolicy.Name;
                state.AddActionToMigrationReport(policyMigratedReply);
                log.InfoFormat("Migration of legacy updating policy {0} completed when migrating server {1}.",
                    legAuPolicy.Name, state.Server.IdentityTag);

                //Assigns the subscription policy and the downstream policy to the server as a pairwise mapping
                IServerSubscriptionPolicy serverSubscriptionPolicy = null;
                // Pairs the subscription policy with the share the server writes to. If this
                // fails, everything is reset even though the updating policy was already
                // committed.
                if (!CreateOrUpdateServerSubscriptionPolicy(subscriptionPolicy, targetSiteForDistribution,
                    out serverSubscriptionPolicy))
                {
                    log.ErrorFormat(
                        "Failed to create or update the server subscription policy for server {0}.",
                        state.Server.IdentityTag);
                    CouldNotCreateServerPolicy policyCreationErrorReply = new CouldNotCreateServerPolicy();
                    policyCreationErrorReply.policyType = (int)PolicyType.ComputerSubscription;
                    state.SetCompletedWithError(MigrationResult.RecoverableFailure,
                        policyCreationErrorReply);
                    Service.ResetAllPolicies(state.Server);
                    if (clearMetadataOnCleanup)
                        WarehouseMetadataManager.ClearMetadata();
                    SetCurrentStatus(MigrationServiceStatus.Idle);
                    return;
                }
                Contract.Assert(serverSubscriptionPolicy != null);

                Contract.Assert(cidsReferencedByLegacyUpdatingPolicy.Count > 0);
                // Each referenced CID is reported with the share it now receives updates on.
                foreach (MigratingCid cid in cidsReferencedByLegacyUpdatingPolicy)
                {
                    Contract.Assert(cid != null);
                    Contract.Assert(cid.Cid != null);
                    MigratedManagedCid migratedCidReply = new MigratedManagedCid();
                    migratedCidReply.cid = cid.Cid;
                    migratedCidReply.legacyUpdatingPolicy = legAuPolicy.Name;
                    migratedCidReply.subscriptionPolicy = subscriptionPolicy.Name;
                    migratedCidReply.share = new Share();
                    Contract.Assert(targetSiteForDistribution != null);
                    migratedCidReply.share.uri = targetSiteForDistribution.Location.Address;
                    state.AddActionToMigrationReport(migratedCidReply);
                }

                // Only a default legacy policy that reaches this point counts for the
                // small-business check below.
                if (legAuPolicy.IsDefault)
                    sbsFixupPolicyPopulated = true;
            }

            // On a local small-business installation, failing to migrate the default legacy policy
            // fails the whole migration. This includes the case where no default policy was
            // migratable.
            if (state.Server.IsLocal && IsSmallBusinessInstallationBeingMigrated() && !sbsFixupPolicyPopulated)
            {

                log.ErrorFormat("Failed to migrate the default legacy updating policy while migrating the local server {0} (SBS-only error)", state.Server.EndpointAddress);
                DefaultPolicyOnSmallBusinessInstallationCouldNotBeMigrated errorReply =
                    new DefaultPolicyOnSmallBusinessInstallationCouldNotBeMigrated();
                errorReply.name = defaultPolicyName;

                state.SetCompletedWithError(MigrationResult.RecoverableFailure,
                    errorReply);
                Service.ResetAllPolicies(state.Server);
                if (clearMetadataOnCleanup)
                    WarehouseMetadataManager.ClearMetadata();
                SetCurrentStatus(MigrationServiceStatus.Idle);
                return;
            }

            // create pair wise downstream policies and subscription policies for each unreferenced CID
            List<MigratingCid> unreferencedMigratableCids = migratingFixedVersion.GetCids(
                Criteria.Not(Criteria.CidIsReferenced), Criteria.SubscriptionIsAvailableForCid,
                Criteria.Not(Criteria.CidIsStale));
            // Each CID that no legacy policy references, that has a subscription and that is not
            // stale gets its own target share on its own host, a single-release subscription
            // policy and a distribution.
            foreach (MigratingCid cid in unreferencedMigratableCids)
            {
                MigratingCid cid1 = cid;

                // create "Downstream Policy"
                TargetSite targetSiteForDistribution = null;
                // A failed share choice is handled by the same failure branch as a failed
                // downstream update.
                bool shouldContinueWithOtherSubscriptionCids = true;
                if (!ChooseTargetSiteForSUMToDistributeTo(cid1.HostName,
                    new List<MigratingCid>(new[] { cid1 }),
                    cidWriteCredentialsUserName,
                    cidWriteCredentialsPassword,
                    out targetSiteForDistribution))
                {
                    shouldContinueWithOtherSubscriptionCids = false;
                    log.ErrorFormat(
                        "Could not migrate unreferenced CID on {0} while migrating the server {1} as no share suitable for SUM to distribute to could be found.",
                        cid1.HostName, state.Server.IdentityTag);
                }

                IDownstreamPolicy downstreamPolicy = null;
                if (!shouldContinueWithOtherSubscriptionCids ||
                    !CreateOrUpdateDownstreamPolicy(targetSiteForDistribution, out downstreamPolicy))
                {
                    log.ErrorFormat("Failed to create or update the downstream policy for server {0}.",
                        state.Server.IdentityTag);
                    CouldNotCreateServerPolicy policyCreationErrorReply = new CouldNotCreateServerPolicy();
                    policyCreationErrorReply.policyType = (int)PolicyType.UpdateManagerDownstream;
                    state.SetCompletedWithError(MigrationResult.RecoverableFailure,
                        policyCreationErrorReply);
                    Service.ResetAllPolicies(state.Server);
                    if (clearMetadataOnCleanup)
                        WarehouseMetadataManager.ClearMetadata();
                    SetCurrentStatus(MigrationServiceStatus.Idle);
                    return;
                }
                Contract.Assert(downstreamPolicy != null);
                // create "Subscription Policy"

                Contract.Assert(cid.Subscription != null);
                // The name is built from the release, not from a legacy policy. These policies are
                // never made the default.
                string policyNamePrefix = GenerateSubscriptionPolicyNamePrefix(productReleasesData, cid1.Subscription);
                List<IProductRelease> subscriptions = new List<IProductRelease>();
                subscriptions.Add(cid1.Subscription);
                ISubscriptionPolicy subscriptionPolicy = null;
                if (!CreateOrLoadSubscriptionPolicy(policyNamePrefix, subscriptions, false, out subscriptionPolicy))
                {
                    log.WarnFormat(
                        "Reusing existing subscription policy {0} found when migrating server {1}. Not modifying.",
                        subscriptionPolicy.Name, state.Server.IdentityTag);
                    SubscriptionPolicyMigratedPolicyNameAlreadyExists error =
                        new SubscriptionPolicyMigratedPolicyNameAlreadyExists();
                    error.name = subscriptionPolicy.Name;
                    state.AddWarningToMigrationReport(error);
                }
                else
                {
                    log.InfoFormat("Created new subscription policy {0} when migrating server {1}.",
                        subscriptionPolicy.Name, state.Server.IdentityTag);
                    CreatedSubscriptionPolicy replyMessage = new CreatedSubscriptionPolicy();
                    replyMessage.name = subscriptionPolicy.Name;
                    state.AddActionToMigrationReport(replyMessage);
                }

                //Assigns the subscription policy and the downstream policy to the server as a pairwise mapping
                IServerSubscriptionPolicy serverSubscriptionPolicy = null;
                // Pairs the new or reused subscription policy with this CID's share.
                if (!CreateOrUpdateServerSubscriptionPolicy(subscriptionPolicy, targetSiteForDistribution,
                    out serverSubscriptionPolicy))
                {
                    log.ErrorFormat(
                        "Failed to create a server subscription policy for server {0}.",
                        state.Server.IdentityTag);
                    CouldNotCreateServerPolicy policyCreationErrorReply = new CouldNotCreateServerPolicy();
                    policyCreationErrorReply.policyType = (int)PolicyType.ComputerSubscription;
                    state.SetCompletedWithError(MigrationResult.RecoverableFailure,
                        policyCreationErrorReply);
                    Service.ResetAllPolicies(state.Server);
                    if (clearMetadataOnCleanup)
                        WarehouseMetadataManager.ClearMetadata();
                    SetCurrentStatus(MigrationServiceStatus.Idle);
                    return;
                }
                Contract.Assert(serverSubscriptionPolicy != null);

                MigratedUnmanagedCid migratedCidReply = new MigratedUnmanagedCid();
                migratedCidReply.cid = cid1.Cid;
                migratedCidReply.subscriptionPolicy = subscriptionPolicy.Name;
                migratedCidReply.share = new Share();
                migratedCidReply.share.uri = targetSiteForDistribution.Location.Address;
                state.AddActionToMigrationReport(migratedCidReply);
            }

            // create global default schedule
            if (!IsSmallBusinessInstallationBeingMigrated() && !CreateOrUpdateSchedulePolicy(schedules))
            {
                // A schedule that cannot be converted is only a warning. Small-business
                // installations skip the schedule step entirely.
                log.WarnFormat("Failed to migrate the EMLibrary schedules for server {0}.", state.Server.IdentityTag);
                CouldNotConvertEMLibrarySchedules error = new CouldNotConvertEMLibrarySchedules();
                error.schedules = schedules;
                state.AddWarningToMigrationReport(error);
            }

            if (CancelIfRequired())
                return;

            log.InfoFormat("SUM policies created for server {0}.", state.Server.IdentityTag);
            // Every policy created or updated above is sent to the server at once.
            Service.ApplyAllPolicies(state.Server);
            log.InfoFormat("Sent SUM policies created during migration to server {0}.", state.Server.IdentityTag);

            // The migration is marked complete before propagation and the test update. Later steps
            // only change the result through UpdateServerMigrationResult.
            state.SetCompleted();
            SetCurrentStatus(MigrationServiceStatus.Idle);

            if (CancelIfRequired())
                return;

            /*
             * Propagate newly migrated subscriptions to all endpoints claiming to be managed by this server.  Note that the automatic subscriptions
             * mechanism will prune the list to only include those which are managed.
             */
            SetCurrentStatus(MigrationServiceStatus.PropagatingSubscriptions);
            // After SetCompleted the status was Idle, and it moves to PropagatingSubscriptions
            // here.
            Contract.Assert(AutomaticSubscriptionsAgent != null);
            AutomaticSubscriptionsAgent.PropagateSubscriptionsForServer(state.Server.IdentityTag, true);
            log.InfoFormat("Propagated subscriptions after migrating server {0}.", state.Server.IdentityTag);

            if (CancelIfRequired())
                return;

            // Update the SUM now!
            log.InfoFormat("Asking server {0} to update itself after migration.", state.Server.IdentityTag);
            // The returned monitor is polled below for the outcome of this first update.
            IUpdateMonitor testUpdate = Service.UpdateNow(state.Server);
            SetCurrentStatus(MigrationServiceStatus.UpdateNowRequestSent);
            log.InfoFormat("Asked server {0} to update itself after migration.", state.Server.IdentityTag);

            // Monitor the progress of the migration update to alert about
            // success or failure in that
            int numIntervalsWait = 0; // waited for this long
            // Polls every 5 seconds for at most 360 checks, about 30 minutes. The status becomes
            // AwaitingUpdateCompletion after the first sleep.
            while (testUpdate.IsUpdating() && (numIntervalsWait < NumIntervalsToWaitForUpdateToFinish))
            {
                if (CancelIfRequired())
                    return;

                log.InfoFormat("Server {0} is still updating.", state.Server.IdentityTag);
                Thread.Sleep(IntervalWhileWaitingForUpdateToFinish);
                numIntervalsWait++;
                SetCurrentStatus(MigrationServiceStatus.AwaitingUpdateCompletion);
            }

            // The monitor is stopped even when the update is still running after the limit.
            testUpdate.Stop();

            SetCurrentStatus(MigrationServiceStatus.Idle);

            /*
             * Possible results:
             *  UpdatingSucceeded => migration and update succeeded
             *  UpdatingTimeout   => not known whether the update succeeded, treated as failed
             *  anything else     => migration successful, SUM-update failed
             */

            if (testUpdate.UpdateResult == UpdateResult.NotAvailable)
            {
                // this may or may not be an error
                log.ErrorFormat(
                    "Server was taking too long to update after migration so it is not known whether the update was successful.",
                    state.Server.IdentityTag);
                // NotAvailable, which is what a timeout gives, is recorded as Failure.
                // MigrateServer still sends the delete request for a Failure result.
                state.UpdateServerMigrationResult(MigrationResult.Failure);
            }
            else if (testUpdate.UpdateResult == UpdateResult.Succeeded)
            {
                log.InfoFormat("Server {0} has successfully finished updating after migration.",
                    state.Server.IdentityTag);
                // Success only when the server reports that the first update succeeded.
                state.UpdateServerMigrationResult(MigrationResult.SuccessWithSuccessfulFirstUpdate);
            }
            else
            {
                log.ErrorFormat("Server {0} failed to update after migration. The update result was: {1}.",
                    state.Server.IdentityTag, testUpdate.UpdateResult.ToString());
                // Any other update result keeps the migrated policies but marks the result
                // Failure.
                state.UpdateServerMigrationResult(MigrationResult.Failure);
            }
        }

        /// <summary>
        /// Send the migration check request to the migrating server.
        /// </summary>
        private bool SendMigrationCheckRequest()
        {
            // Resets the reply event before sending, so a signal left over from an earlier request
            // cannot end the wait. The status steps through Idle, CheckRequestSent and
            // AwaitingCheckReply. A GeneralException from sending is logged and recorded as a
            // recoverable failure with false returned. Other exceptions reach the catch in
            // MigrateServer.
            Contract.Assert(Sender != null);
            try
            {
                state.ReceivedMigrationCheckReplyEvent.Reset();

                SetCurrentStatus(MigrationServiceStatus.Idle);
                // HandleMigrationCheckReply is called when the reply arrives, possibly on another
                // thread and possibly before the next line runs.
                Sender.SendRequest(new Endpoint(state.Server.EndpointAddress), new MigrationCheckRequest(),
                    new DoActionReplyHandler(HandleMigrationCheckReply));
                SetCurrentStatus(MigrationServiceStatus.CheckRequestSent);
                state.AddActionToMigrationReport(new SentMigrationCheckRequest());
                SetCurrentStatus(MigrationServiceStatus.AwaitingCheckReply);
                log.InfoFormat("Sent migration check request to {0}", state.Server.EndpointAddress);
            }
            catch (GeneralException e)
            {
                log.ErrorFormat("Failed to send migration check request to {0}. Caught exception:\n{1}",
                    state.Server.EndpointAddress, e);
                SetCurrentStatus(MigrationServiceStatus.FailedToSendCheckRequest);
                ProcessingError pe = new ProcessingError();
                pe.type = ProcessingErrorType.FailedToSendMigrationCheckRequest;
                state.SetCompletedWithError(MigrationResult.RecoverableFailure, pe);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Send the delete migration data request to the migrating server.
        /// </summary>
        private bool SendDeleteMigrationDataRequest()
        {
            // Same sequence as SendMigrationCheckRequest, for the delete request and its own reply
            // event.
            Contract.Assert(Sender != null);
            try
            {
                state.RecievedDeleteMigrationDataReplyEvent.Reset();

                SetCurrentStatus(MigrationServiceStatus.Idle);

                Sender.SendRequest(new Endpoint(state.Server.EndpointAddress), new DeleteMigrationDataRequest(),
                    new DoActionReplyHandler(HandleMigrationDataDeletedReply));

                SetCurrentStatus(MigrationServiceStatus.DeleteDataRequestSent);

                state.AddActionToMigrationReport(new SentMigrationDataDeleteRequest());

                SetCurrentStatus(MigrationServiceStatus.AwaitingDeleteDataReply);

                log.InfoFormat("Sent delete migration data request to {0}", state.Server.EndpointAddress);
            }
            catch (GeneralException e)
            {
                log.ErrorFormat(
                    "Failed to send the delete migration data request to {0}. Caught exception:\n{1}",
                    state.Server.EndpointAddress, e);

                SetCurrentStatus(MigrationServiceStatus.FailedToSendDeleteDataRequest);

                ProcessingError pe = new ProcessingError();
                pe.type = ProcessingErrorType.FailedToSendDeleteDataMigrationRequest;

                // The error is recorded under the server's current result, so a successful
                // migration keeps its result when only the delete request fails.
                state.SetCompletedWithError(state.Server.MigrationResult, pe);

                return false;
            }
            return true;
        }

        /// <summary>
        /// Adds a notification error for a recoverable failure, and clears outstanding migration
        /// errors for finished results: abandoned, success, failure or success with a first update.
        /// Any other result neither adds nor clears. The failed-migration clock is ticked in every
        /// case.
        /// </summary>
        private void RaiseOrClearMigrationFailureAlert()
        {
            Contract.Assert(Service != null);

            IUnitOfWork uow = Service.CreateUnitOfWork();
            Contract.Assert(uow != null);

            string errorType = "MigrationFailed";
            string component = "Migration";
            string productName = "SDDMALERT";
            string productLine = "Migration";

            // Recoverable failures raise the alert.
            if (state.Server.MigrationResult == MigrationResult.RecoverableFailure ||
                state.Server.MigrationResult == MigrationResult.RecoverableFailure ||
                state.Server.MigrationResult == MigrationResult.RecoverableFailure)
            {
                // Raise an alert if the migration failed because of a problem related to the server being migrated

                Management.Notifications.IErrorRepository notificationsErrorRepository =
                    NotificationsService.CreateErrorRepository(uow);
                Contract.Assert(notificationsErrorRepository != null);

                ITranslatable translatableMessage = new TranslatableEntity(errorType, component);

                // The error carries the server's endpoint id, the product name and line above, the
                // current UTC time, an empty string, a fixed numeric code, the translatable
                // message and true.
                Management.Notifications.IError error = new Management.Notifications.Error(state.Server.EndpointId,
                    productName,
                    productLine,
                    DateTime.UtcNow,
                    string.Empty,
                    -2147220444,
                    translatableMessage,
                    true);

                notificationsErrorRepository.Add(error);

                // The commit saves only the newly added error.
                uow.Commit();
            }
            else if (state.Server.MigrationResult == MigrationResult.Abandoned ||
                     state.Server.MigrationResult == MigrationResult.Success ||
                     state.Server.MigrationResult == MigrationResult.Failure ||
                     state.Server.MigrationResult == MigrationResult.SuccessWithSuccessfulFirstUpdate)
            {
                // Clear the alert if such has been raised

                NotificationsService.ClearOutstandingErrors(Server.EndpointId, productName, productLine);
            }

            // Ticked whether the alert was raised, cleared or left alone.
            ClockTicker.Tick(ClockName.FailedMigration);
        }

        /// <summary>
        /// Called at checkpoints between long steps. A true result means the cancel has been
        /// recorded and the status is Idle.
        /// </summary>
        private bool CancelIfRequired()
        {
            // When a cancel has been requested, this records the cancellation and resets the
            // status. Callers must skip the remaining steps when it is true.
            if (state.Cancelled)
            {
                state.SetAsHavingBeenCancelled();
                SetCurrentStatus(MigrationServiceStatus.Idle);
                log.InfoFormat("Migration of server {0} was cancelled.", state.Server.IdentityTag);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Assumes state is set
        /// </summary>
        private void MigrateServer(object obj)
        {
            // Worker entry point with the WaitCallback signature, and the argument is ignored. It
            // needs the state set up by Start. It sends the check request, waits up to
            // TimeoutForReply for the reply or a cancel, processes the data, and sends the delete
            // request for finished results. Any exception is turned into a completed, recoverable
            // result, and the local flag and alert are always updated at the end.
            Contract.Assert(state.IsInitialised);

            // if we are dealing with the machines own SVR we store a flag in the registry to indicate to
            // the SVR that a migration is in progress, and then set it to 2 when the migration ends (successfully or
            // not)

            if (state.Server.IsLocal)
            {
                // Marks the local machine's migration as started before any request is sent.
                log.InfoFormat("The server {0} is the local server.", state.Server.IdentityTag);
                // The flag is set to 1 before any request is sent and set to 2 below after the try
                // block. Because that write sits outside the try, it still happens after an
                // exception or a cancel, and so does the alert step.
                if (!SaveLocalServerMigrationStatusInRegistry(1))
                {
                    log.Warn("Failed to write the registry value 'MigrationInProgress'.");
                }
            }

            log.InfoFormat("Starting migration for server {0}.", state.Server.IdentityTag);

            try
            {
                // A failed send already recorded a recoverable failure, so the waiting is skipped.
                if (SendMigrationCheckRequest())
                {
                    // Wait for response to come in, or the job to be cancelled
                    log.InfoFormat("Waiting for migration check reply from {0}", state.Server.EndpointAddress);
                    // Index 0 is the reply event and index 1 the cancel event. WaitAny returns the
                    // index of whichever is set first, or WaitTimeout after 900000 ms.
                    WaitHandle[] waitHandles = new WaitHandle[] { state.ReceivedMigrationCheckReplyEvent, state.CancelledEvent };
    
                    if (WaitHandle.WaitAny(waitHandles, TimeoutForReply) ==
                        WaitHandle.WaitTimeout)
                    {
                        log.ErrorFormat("Timed out waiting for migration check reply from {0}",
                            state.Server.EndpointAddress);
                        SetCurrentStatus(MigrationServiceStatus.FailedToReceiveCheckReply);
                        ProcessingError pe = new ProcessingError();
                        pe.type = ProcessingErrorType.FailedToReceiveMigrationCheckReply;
                        state.SetCompletedWithError(MigrationResult.RecoverableFailure, pe);
                        // Policies are reset on a timeout here, although none have been created by
                        // this run yet.
                        Service.ResetAllPolicies(state.Server);
                    }
                    else
                    {
                        // The cancel event and the reply event share one WaitAny, so this check is
                        // the only thing that stops a cancelled job from processing migration
                        // data. The cancel itself is recorded by the check below.
                        if (!state.Cancelled)
                        {
                            // Reached when the reply event was set. Processing ends with the
                            // status Idle whether it succeeded or returned early.
                            ProcessMigrationData();

                            SetCurrentStatus(MigrationServiceStatus.Idle);
                        }
                    }
                }
                /*
                 * Also send a message to clear migration data off the server after the
                 * migration has been carried out.
                 */
                // A cancelled migration is Abandoned, a result for which no delete request is sent.
                CancelIfRequired();
                // Only completed migrations with a final result of Success,
                // SuccessWithSuccessfulFirstUpdate or Failure ask the server to delete its
                // migration data. Recoverable failures and abandoned runs keep the data on the
                // server for a retry.
                if (state.Server.MigrationStatus == MigrationStatus.Completed
                    && (state.Server.MigrationResult == MigrationResult.Success ||
                        state.Server.MigrationResult == MigrationResult.SuccessWithSuccessfulFirstUpdate ||
                        state.Server.MigrationResult == MigrationResult.Failure))
                {
                    if (SendDeleteMigrationDataRequest())
                    {
                        // Wait for response to come in, or the job to be cancelled
                        WaitHandle[] waitHandles =
                            new WaitHandle[] { state.RecievedDeleteMigrationDataReplyEvent, state.CancelledEvent };
                        // Waits for the delete confirmation or a cancel, with the same 15-minute
                        // timeout.
                        if (WaitHandle.WaitAny(waitHandles, TimeoutForReply) ==
                            WaitHandle.WaitTimeout)
                        {
                            log.ErrorFormat("Timed out waiting for migration data deleted reply from {0}",
                                            state.Server.EndpointAddress);
                            SetCurrentStatus(MigrationServiceStatus.FailedToReceiveDeleteDataReply);
                            ProcessingError pe = new ProcessingError();
                            pe.type =
                                ProcessingErrorType.FailedToReceiveDeleteMigrationDataReply;
                            // A missing delete reply is recorded, but the migration's result is
                            // kept.
                            state.SetCompletedWithError(state.Server.MigrationResult, pe);
                        }
                        else
                        {
                            SetCurrentStatus(MigrationServiceStatus.Idle);
                        }
                    }
                }

            }
            catch (Exception e)
            {
                // Any exception ends the migration as completed. Success, Abandoned and
                // NotAvailable become RecoverableFailure so a retry is offered, and Failure or
                // RecoverableFailure are kept. Example: an exception while watching the first
                // update, after SetCompleted, turns that success into RecoverableFailure.
                log.ErrorFormat("Caught exception while migrating server {0}. Details:\n{1}",
                    Server.IdentityTag, e);
                state.UpdateServerMigrationStatus(MigrationStatus.Completed);
                if (state.Server.MigrationResult == MigrationResult.Success ||
                    state.Server.MigrationResult == MigrationResult.Abandoned ||
                    state.Server.MigrationResult == MigrationResult.NotAvailable)
                {
                    state.UpdateServerMigrationResult(MigrationResult.RecoverableFailure);
                }
            }

            // As above
            if (state.Server.IsLocal)
            {
                // Writes 2 after every run of a local server, whatever the outcome.
                if (!SaveLocalServerMigrationStatusInRegistry(2))
                {
                    log.Warn("Failed to write the registry value 'MigrationInProgress'.");
                }
            }

            log.InfoFormat("Migration of the server {0} is complete. The migration result is {1}.",
                state.Server.IdentityTag,
                state.Server.MigrationResult.ToString("G"));

            // Runs last, so the alert reflects the final result, including one set by the catch
            // above.
            RaiseOrClearMigrationFailureAlert();
        }

        /// <summary>
        /// Loads the server, refuses to start when it is already in progress, and commits
        /// InProgress with a NotAvailable result before any work begins. Because that is stored, a
        /// second Start for the same server, even from another instance, throws instead of running
        /// in parallel. block true runs the migration on the calling thread, and false queues it on
        /// the thread pool.
        /// </summary>
        internal void Start(string serverIdentityTag, bool block)
        {
            Contract.Requires(!string.IsNullOrEmpty(serverIdentityTag));
            Contract.Requires(!state.IsInitialised, "Start can only be called once.");

            Contract.Assert(Service != null);
            IUnitOfWork uow = Service.CreateUnitOfWork();
            Contract.Assert(uow != null);
            IServerRepository serverRepo = Service.CreateServerRepository(uow);
            Contract.Assert(serverRepo != null);
            IServer server = serverRepo.GetByIdentityTag(serverIdentityTag);
            Contract.Assert(server != null);

            if (server.MigrationStatus == MigrationStatus.InProgress)
            {
                // The unit of work is discarded before throwing, so the stored status is left
                // untouched.
                uow.Discard();
                throw new ServerMigrationAlreadyInProgressException(
                    String.Format("Migration for the server with the identity tag {0} is already in progress.",
                        server.IdentityTag));
            }

            server.MigrationStatus = MigrationStatus.InProgress;
            server.MigrationResult = MigrationResult.NotAvailable;
            uow.Commit();

            // The new state is built from the server object just committed, so it starts with
            // InProgress and NotAvailable.
            state = new MigrationState(server, Service);

            Contract.Assert(state.IsInitialised);

            if (!block)
            {
                // Returns at once. Progress is then visible through CurrentStatus, IsInProgress
                // and the server's stored status.
                ThreadPool.QueueUserWorkItem(new WaitCallback(MigrateServer));
            }
            else
            {
                MigrateServer(null);
            }
        }

        /// <summary>
        /// Get the server being migrated, or null if this migration service has
        /// not yet been started.
        /// </summary>
        public IServer Server
        {
            get
            {
                // Null until Start has built an initialised state.
                if (!(state.IsInitialised))
                    return null;
                return state.Server;
            }
        }

        /// <summary>
        /// Start the migration of thw specified server.
        /// </summary>
        /// <remarks>
        /// This method is non-blocking - it will return immediately after having queued up
        /// a request to migrate the server on the thread pool.
        /// </remarks>
        public void Start(string serverIdentityTag)
        {
            // Queues the migration and returns without waiting.
            Start(serverIdentityTag, false);
        }

        /// <summary>
        /// Cancel the migration.
        /// </summary>
        public void Cancel()
        {
            // Only sets the flag. The worker notices it where it checks state.Cancelled or waits
            // on the cancel event, so a step already running finishes first.
            Contract.Assert(state.IsInitialised);
            state.Cancelled = true;
        }

        /// <summary>
        /// Retry the migration so far as the MigrationState is set up to handle this.
        /// 
        /// If IsInRecoverableErrorState is true this should be possible.
        /// </summary>
        public void Retry()
        {
            // Cancels the running migration, waits for it to stop being in progress, then starts
            // again with a fresh state on the thread pool.
            Contract.Assert(state.IsInitialised);

            Cancel();
            int waitIterations = 0;

            // Waits until the running migration has seen the cancel and recorded its end. The
            // limit is 120 one-second sleeps, about two minutes, after which it throws.
            while (IsInProgress)
            {
                // Polls once a second. IsInProgress becomes false once the worker has stored a
                // completed status.
                Thread.Sleep(1000);
                waitIterations++;
                if (waitIterations > 120)
                {
                    throw new ServerMigrationCouldNotBeCancelledException(String.Format("Exceeded the timeout of two minutes while waiting for the migration of the server with the identity tag {0} to be cancelled.", state.Server.IdentityTag));
                }
            }
            // The identity tag is read before the state is replaced, because the new uninitialised
            // state has no server.
            String serverIdTag = state.Server.IdentityTag;
            // Start requires an uninitialised state, so this reset must come before it.
            state = MigrationState.CreateUninitialised();
            Start(serverIdTag);
        }

        /// <summary>
        /// True if migration is in progress.
        /// </summary>
        public bool IsInProgress
        {
            get
            {
                // False before Start. Otherwise the server's stored migration status decides.
                if (!(state.IsInitialised))
                    return false;
                // Locks on the state object while reading the server's status.
                lock (state)
                    return state.Server.MigrationStatus == MigrationStatus.InProgress;
            }
        }

        /// <summary>
        /// If true the server is in an error state that might be recoverable.
        /// 
        /// Call Retry to attempt to retry the migration if this is the case.
        /// </summary>
        public bool IsInRecoverableErrorState
        {
            get
            {
                // True for any of the four request and reply failure statuses, or when an
                // initialised state's server has a RecoverableFailure result. This is the
                // condition under which Retry is meant to be used.
                return CurrentStatus == MigrationServiceStatus.FailedToSendCheckRequest ||
                       CurrentStatus == MigrationServiceStatus.FailedToReceiveCheckReply ||
                       CurrentStatus == MigrationServiceStatus.FailedToSendDeleteDataRequest ||
                       CurrentStatus == MigrationServiceStatus.FailedToReceiveDeleteDataReply ||
                       (state.IsInitialised &&
                        state.Server.MigrationResult == MigrationResult.RecoverableFailure);
            }
        }

        /// <summary>
        /// Current status of the migration service.
        /// If the migration service has not been started it will be NotInitialised.
        /// </summary>
        public MigrationServiceStatus CurrentStatus
        {
            get
            {
                // Holds Idle until the first status change, and is read without a lock.
                return currentStatus;
            }
        }
        #endregion
    }
}
