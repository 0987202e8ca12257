/*
 * Builds the legacy update configuration XML for one updating policy, and reads or sets which
 * subscription policy an updating policy is linked to. GenerateLegacyUpdatingPolicyXml loads the
 * updating policy and the current product-release data through short-lived units of work taken
 * from the Service property. CreateMergedPolicy then builds one configuration entry per
 * subscription group except Other and serializes the set with the scribe. Each entry's connection
 * addresses come from a per-group composer that closes over that group's home folder and the
 * subscription short tag. Service must be assigned before any public method is called, because
 * every load goes through it.
 */
using System.Text;
using Evtenia.Management.DomainInfrastructure;
using Evtenia.Management.Protocol;
using Evtenia.Management.Protocol.Parser;
using Evtenia.Management.Sddma;
using Evtenia.Management.Security;
using Evtenia.Management.Utils;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MacProtocol = Evtenia.Management.Sddma.MacProtocol;
using SubscriptionGroup = Evtenia.Management.Sddma.SubscriptionGroup;

namespace Evtenia.Management.Services.Sddma
{
    internal sealed class LegacyUpdatingPolicyHandler : ILegacyUpdatingPolicyHandler
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(LegacyUpdatingPolicyHandler));

        // the object tasked with serializing to xml to our inane custom xml format
        private SddmaScribe<LegacyAUConfigurations> sddmaScribe;
        /// <summary>
        /// Resolves stored credential references into the passwords written into the server and
        /// proxy sections; both constructors set it and CreateMergedPolicy asserts it is present.
        /// </summary>
        private readonly ISecretStore secretStore;

        // the service we need to retrieve data from the database
        private Evtenia.Management.Sddma.ISddmaService sddmaService;

        /// <summary>
        /// Must be set before any public method runs; every Load method and
        /// SetAssociatedSubscriptionPolicyId use it to open a unit of work and create repositories.
        /// </summary>
        internal ISddmaService Service
        {
            get
            {
                return sddmaService;
            }
            set
            {
                sddmaService = value;
            }
        }

        /// <summary>
        /// The default constructor reads secrets from the registry-backed store; both constructors
        /// build a scribe that writes UTF-16 text (Encoding.Unicode).
        /// </summary>
        public LegacyUpdatingPolicyHandler()
        {
            this.sddmaScribe =
               new SddmaScribe<LegacyAUConfigurations>(Encoding.Unicode);

            secretStore = new RegistrySecretStore();
        }

        /// <summary>
        /// Lets callers supply the secret store, for example a test double; the scribe is set up
        /// exactly as in the default constructor.
        /// </summary>
        internal LegacyUpdatingPolicyHandler(ISecretStore secretStore)
        {
            Contract.Requires(secretStore != null); 

            this.sddmaScribe =
               new SddmaScribe<LegacyAUConfigurations>(Encoding.Unicode);

            this.secretStore = secretStore;
        }
        
        /// <summary>
        /// Returns the home folder of the first subscribed product line, in dictionary enumeration
        /// order, whose subscription group equals the given one, or null when none matches. Each
        /// key is normalized before lookup by dropping braces and hyphens and lowercasing, so a key
        /// {AB-CD} is looked up as abcd.
        /// </summary>
        private static string DefaultHomeFolderForProduct(Dictionary<string, string> productLinesAndHomeFolders, SubscriptionGroup legacyAUPlatform, IProductReleasesData productReleasesData)
        {
            foreach (KeyValuePair<string, string> kvp in productLinesAndHomeFolders)
            {
                string productLine = kvp.Key.Replace("{", "").Replace("}", "").Replace("-", "").ToLower(CultureInfo.InvariantCulture);
                if (productReleasesData.LookupSubscriptionGroup(productLine) == legacyAUPlatform)
                {
                    return kvp.Value;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns an empty string unless the address is UNC, HTTP or HTTPS and a home folder
        /// exists; an empty home folder still counts as existing. Otherwise it appends CIDs, the
        /// short tag and the trimmed home folder, using backslashes for UNC and slashes for
        /// HTTP(S).
        /// </summary>
        private static string ComposeLegacyConnectionAddress(SubscriptionGroup legacyPlatform, MacProtocol macProtocol, string locationAddress, string subscriptionShortTag, string homeFolder)
        {
            LocationProtocol locationProtocol = Location.DeduceProtocolFromAddress(locationAddress);
            if (!(locationProtocol == LocationProtocol.Unc || locationProtocol == LocationProtocol.Http ||
                  locationProtocol == LocationProtocol.Https) || homeFolder == null)
            {
                return string.Empty;
            }

            string segmentDelimiter = locationProtocol == LocationProtocol.Unc ? @"\" : "/";
            char[] trimChars = { '/', '\\' };

            // Trailing delimiters on the base are trimmed first, so UNC base A\ with tag T and
            // folder H gives A\CIDs\T\H; an empty or delimiter-only folder leaves A\CIDs\T.
            string result = locationAddress.TrimEnd(trimChars) + segmentDelimiter + "CIDs" + segmentDelimiter +
                            subscriptionShortTag;
            if (homeFolder.Trim(trimChars).Length > 0)
                result += segmentDelimiter + homeFolder.Trim(trimChars);

            // special case for MacOSX
            if (legacyPlatform == SubscriptionGroup.MacOSX && macProtocol != MacProtocol.UseDefault &&
                locationProtocol == LocationProtocol.Unc)
            {
                result = result.Replace(@"\", @"/");
                if (macProtocol == MacProtocol.Afp) result = "afp:" + result;
                else if (macProtocol == MacProtocol.Smb) result = "smb:" + result;
                else Contract.Assert(false, "Only afp and smb are supported as alternative MacOS protocols.");
            }

            // special case for IPS, which doesn't support customized update-cache paths. Make sure the last element is removed.
            if (legacyPlatform == SubscriptionGroup.Ips)
            {
                // Cuts from the last slash or backslash, dropping the home folder, or the short
                // tag when no folder was appended: A\CIDs\T\H becomes A\CIDs\T. A delimiter is
                // always present because CIDs was appended with one and empty results returned
                // earlier.
                result = result.Substring(0, result.LastIndexOfAny(@"/\".ToCharArray()));
            }

            return result;
        }


        /// <summary>
        /// Turns a raw location address and Mac protocol into a connection address;
        /// CreateMergedPolicy binds the platform, short tag and home folder into each instance.
        /// </summary>
        private delegate string LegacyConnectionAddressComposer(string locationAddress, MacProtocol macProtocol);

        private static LegacyUpdateLocation LegacyLocationFromUpdateLocation(IUpdateLocation location, LegacyConnectionAddressComposer composeLegacyConnectionAddress, ISecretStore secretStore)
        {
            Contract.Requires(secretStore != null);

            LegacyUpdateLocation result = new LegacyUpdateLocation();
            result.server = new LegacyServer
            {
                AllowLocalConfig = false,
                AllowLocalConfigSpecified = true,
                AutoDial = false,
                AutoDialSpecified = true,
                BandwidthLimit = (location != null) ? location.Bandwidth : 0,
                BandwidthLimitSpecified = true
            };

            ILocationSpecification locationSpec = (location != null) ? location.LocationSpecification : null;

            // The default source gets no connection address; UseEvtenia below is set instead, and
            // the two stay mutually exclusive.
            result.server.ConnectionAddress = (locationSpec != null && (!locationSpec.Location.IsDefaultSource))
                ? composeLegacyConnectionAddress(locationSpec.Location.Address, location.MacProtocol)
                : string.Empty;

            if (locationSpec == null)
            {
                result.server.UserName = string.Empty;
                result.server.UserPassword = string.Empty;
            }
            else
            {
                string serverPassword = null;

                if (!string.IsNullOrEmpty(locationSpec.Credentials.Password))
                {
                    serverPassword =
                        Obfuscator.TryDeobfuscate(
                            secretStore.RetrieveSecret(locationSpec.Credentials.Password),
                            null);
                }

                result.server.UserName = locationSpec.Credentials.UserName;
                result.server.UserPassword = serverPassword ?? string.Empty;
            }

            result.server.UseEvtenia = locationSpec != null && locationSpec.Location.IsDefaultSource;
            result.server.UseEvteniaSpecified = true;

            // ProxyType is 2 when the specification uses a proxy and 0 otherwise, including when
            // there is no specification; address and port are copied from the proxy specification
            // even when the proxy is not used.
            result.proxy = new LegacyProxy
            {
                AllowLocalConfig = false,
                AllowLocalConfigSpecified = true,
                ProxyAddress = (locationSpec != null) ? locationSpec.ProxySpecification.Address : string.Empty,
                ProxyPortNumber = (locationSpec != null) ? locationSpec.ProxySpecification.Port : 0,
                ProxyPortNumberSpecified = true,
                ProxyType = (locationSpec != null) ? (locationSpec.UseProxy ? 2 : 0) : 0,
                ProxyTypeSpecified = true,
            };

            if (locationSpec == null)
            {
                result.proxy.ProxyUserName = string.Empty;
                result.proxy.ProxyUserPassword = string.Empty;
            }
            else
            {
                string proxyPassword = null;

                if (!string.IsNullOrEmpty(locationSpec.ProxySpecification.Credentials.Password))
                {
                    proxyPassword =
                        Obfuscator.TryDeobfuscate(
                            secretStore.RetrieveSecret(locationSpec.ProxySpecification.Credentials.Password),
                            null);
                }

                result.proxy.ProxyUserName = locationSpec.ProxySpecification.Credentials.UserName;
                result.proxy.ProxyUserPassword = proxyPassword ?? string.Empty;
            }

            return result;
        }

        /// <summary>
        /// Copies the schedule values straight from the policy; each Specified flag is set true so
        /// every value is written, and local configuration is disallowed.
        /// </summary>
        private static LegacySchedule LegacyScheduleFromUpdatingPolicy(IUpdatingPolicy policy)
        {
            return new LegacySchedule
                {
                    AllowLocalConfig = false,
                    AllowLocalConfigSpecified = true,
                    DetectDialUp = policy.CheckForProductUpdatesOnDialUp,
                    DetectDialUpSpecified = true,
                    Frequency = policy.UpdateFrequency,
                    FrequencySpecified = true,
                    SchedEnable = policy.UpdateAutomatically,
                    SchedEnableSpecified = true
                };
        }

        /// <summary>
        /// Maps Debug to 50 and Verbose to 25; every other level maps to 0.
        /// </summary>
        private static int LegacyLogLevelFromLogLevel(LogLevel level)
        {
            switch (level)
            {
                case LogLevel.Debug: return 50;
                case LogLevel.Verbose: return 25;
            }

            return 0;
        }

        /// <summary>
        /// File name and path stay null; enablement, level and maximum size come from the policy.
        /// </summary>
        private static LegacyLogging LegacyLoggingFromUpdatingPolicy(IUpdatingPolicy policy)
        {
            return new LegacyLogging
                {
                    AllowLocalConfig = false,
                    AllowLocalConfigSpecified = true,
                    LogEnable = policy.LoggingEnabled,
                    LogEnableSpecified = true,
                    LogFileName = null,
                    LogFilePath = null,
                    LogLevel = LegacyLogLevelFromLogLevel(policy.PolicyLogLevel),
                    LogLevelSpecified = true,
                    MaxLogFileSize = policy.LogMaxSize,
                    MaxLogFileSizeSpecified = true
                };
        }

        /// <summary>
        /// With the primary install source, the bootstrap location is the primary location's
        /// already-composed address; otherwise the alternative path goes through the same composer
        /// with the default Mac protocol, so it gets the CIDs suffix and becomes empty for
        /// unsupported protocols or a missing home folder.
        /// </summary>
        private static LegacyBootstrap LegacyBootstrapFromUpdatingPolicy(IUpdatingPolicy policy, LegacyConnectionAddressComposer composeLegacyConnectionAddress, string primaryLocationAddress)
        {
            return new LegacyBootstrap
                {
                    UsePrimaryServerAddress = policy.UsePrimaryInstallSource,
                    UsePrimaryServerAddressSpecified = true,
                    Location = policy.UsePrimaryInstallSource ? primaryLocationAddress : composeLegacyConnectionAddress(policy.AlternativeInstallPath, MacProtocol.UseDefault)
                };
        }

        /// <summary>
        /// Returns the first location whose Order matches, or null; CreateMergedPolicy asks for 1
        /// and 2 as primary and secondary.
        /// </summary>
        private static IUpdateLocation UpdateLocationFromUpdatingPolicy(IUpdatingPolicy policy, int order)
        {
            foreach (IUpdateLocation loc in policy.UpdateLocations.Locations)
            {
                if (loc.Order == order) return loc;
            }
            return null;
        }

        /// <summary>
        /// Merges an updating policy and its subscription policy into the legacy configuration XML.
        /// </summary>
        internal string CreateMergedPolicy(IUpdatingPolicy updatingPolicy, ISubscriptionPolicy subscriptionPolicy, IProductReleasesData productReleasesData)
        {
            IUpdateLocation primaryUpdateLocation = UpdateLocationFromUpdatingPolicy(updatingPolicy, 1);
            IUpdateLocation secondaryUpdateLocation = UpdateLocationFromUpdatingPolicy(updatingPolicy, 2);

            // Maps each subscribed product line to its default home folder; releases without a
            // product instance are skipped, and two releases on the same line make Dictionary.Add
            // throw ArgumentException.
            Dictionary<string, string> productLinesAndHomeFolders = new Dictionary<string, string>();
            foreach (IProductRelease release in subscriptionPolicy.Subscriptions)
            {

                IProductInstance productInstance = productReleasesData.GetProductInstance(release);
                if (productInstance != null)
                {
                    productLinesAndHomeFolders.Add(productInstance.Line, productInstance.DefaultHomeFolder);
                }
            }

            Contract.Assert(secretStore != null);

            List<LegacyAUConfig> policies = new List<LegacyAUConfig>();

            // One entry per subscription group value except Other, in the order Enum.GetValues
            // returns them.
            foreach (
                SubscriptionGroup legacyAUPlatform in
                Enum.GetValues(typeof(SubscriptionGroup)).Cast<SubscriptionGroup>().Where(value => !(value == SubscriptionGroup.Other)))
            {
                // The composer lambda captures this copy together with homeFolder, so each group's
                // composer uses its own platform and folder.
                SubscriptionGroup legacyAUPlatform1 = legacyAUPlatform;

                LegacyAUConfig config = new LegacyAUConfig();

                config.evtenia_address = new LegacyEvteniaAddress
                    {
                        address = "http://updates.vendor.example/update"
                    };

                string homeFolder = DefaultHomeFolderForProduct(productLinesAndHomeFolders, legacyAUPlatform, productReleasesData);
                LegacyConnectionAddressComposer connectionAddressComposer =
                    (address, macProtocol) => ComposeLegacyConnectionAddress(
                        legacyAUPlatform1,
                        macProtocol,
                        address,
                        subscriptionPolicy.ShortTag,
                        homeFolder);

                // A group with no subscribed product gets null locations, so its server and proxy
                // sections are empty and its connection addresses come out empty.
                config.primary_location = LegacyLocationFromUpdateLocation(homeFolder == null ? null : primaryUpdateLocation, connectionAddressComposer, secretStore);
                config.secondary_location = LegacyLocationFromUpdateLocation(homeFolder == null ? null : secondaryUpdateLocation, connectionAddressComposer, secretStore);
                config.schedule = LegacyScheduleFromUpdatingPolicy(updatingPolicy);
                config.logging = LegacyLoggingFromUpdatingPolicy(updatingPolicy);
                // Must follow the primary_location assignment, because it reads that section's
                // connection address.
                config.bootstrap = LegacyBootstrapFromUpdatingPolicy(updatingPolicy, connectionAddressComposer, config.primary_location.server.ConnectionAddress);
                config.platform = legacyAUPlatform.ToString();
                config.version = null;

                policies.Add(config);
            }

            // The intelligent-updating section is shared by all entries and names the subscription
            // policy by its identity tag.
            LegacyAUConfigurations policy = new LegacyAUConfigurations();
            policy.AUConfig = policies.ToArray();
            policy.intelligent_updating = new LegacyIntelligentUpdating
            {
                Enabled = updatingPolicy.UseIntelligentUpdating,
                SubscriptionPolicy = subscriptionPolicy.IdentityTag,
            };

            return sddmaScribe.ToXml(policy);
        }

        /// <summary>
        /// Reads the current product-release data in a unit of work that is discarded rather than
        /// committed; the two Load methods below follow the same pattern.
        /// </summary>
        private IProductReleasesData LoadProductReleasesData()
        {
            IUnitOfWork unitOfWork = Service.CreateUnitOfWork();
            IProductReleasesDataRepository productReleasesDataRepository =
                Service.CreateProductReleasesDataRepository(unitOfWork);
            Contract.Assert(productReleasesDataRepository != null);
            IProductReleasesData productReleasesData = productReleasesDataRepository.GetCurrent();
            Contract.Assert(productReleasesData != null);
            unitOfWork.Discard();
            return productReleasesData;
        }

        private IUpdatingPolicy LoadUpdatingPolicy(int updatingPolicyId)
        {
            IUnitOfWork unitOfWork = Service.CreateUnitOfWork();
            IUpdatingPolicyRepository updatingPolicyRepository = Service.CreateUpdatingPolicyRepository(unitOfWork);
            Contract.Assert(updatingPolicyRepository != null);
            IUpdatingPolicy updatingPolicy = updatingPolicyRepository.GetById(updatingPolicyId);
            Contract.Assert(updatingPolicy != null);
            unitOfWork.Discard();
            return updatingPolicy;
        }

        private ISubscriptionPolicy LoadSubscriptionPolicy(int subscriptionPolicyId)
        {
            IUnitOfWork unitOfWork = Service.CreateUnitOfWork();
            ISubscriptionPolicyRepository subscriptionPolicyRepository =
                Service.CreateSubscriptionPolicyRepository(unitOfWork);
            Contract.Assert(subscriptionPolicyRepository != null);
            ISubscriptionPolicy subscriptionPolicy = subscriptionPolicyRepository.GetById(subscriptionPolicyId);
            Contract.Assert(subscriptionPolicy != null);
            unitOfWork.Discard();
            return subscriptionPolicy;
        }



        /// <exception cref="ObjectNotFoundByIdStoreException">if the identified updating policy cannot be found</exception>
        public int GetAssociatedSubscriptionPolicyId(int updatingPolicyId)
        {
            IUpdatingPolicy updatingPolicy = LoadUpdatingPolicy(updatingPolicyId);
            Contract.Assert(updatingPolicy != null);
            return updatingPolicy.SubscriptionPolicy.Id;
        }

        /// <summary>
        /// Associates the identified subscription policy to the identified updating policy
        /// </summary>
        /// <exception cref="ObjectNotFoundByIdStoreException">if any of the identified policies cannot be found</exception>
        public void SetAssociatedSubscriptionPolicyId(int updatingPolicyId, int subscriptionPolicyId)
        {
            // The updating policy is loaded in this method's own unit of work so the commit below
            // persists the change; the subscription policy comes from LoadSubscriptionPolicy's
            // separate, discarded unit of work.
            IUnitOfWork unitOfWork = Service.CreateUnitOfWork();
            IUpdatingPolicyRepository updatingPolicyRepository = Service.CreateUpdatingPolicyRepository(unitOfWork);
            Contract.Assert(updatingPolicyRepository != null);
            IUpdatingPolicy updatingPolicy = updatingPolicyRepository.GetById(updatingPolicyId);
            Contract.Assert(updatingPolicy != null);
            ISubscriptionPolicy subscriptionPolicy = LoadSubscriptionPolicy(subscriptionPolicyId);
            Contract.Assert(subscriptionPolicy != null);
            // associate the subscription policy to the updating policy
            updatingPolicy.SubscriptionPolicy = subscriptionPolicy;

            // now persist
            unitOfWork.Commit();
        }

        /// <summary>
        /// Takes an updating policy id, including the assicated subscription policy, and
        /// returns a composite string representing the policy
        /// </summary>
        /// <param name="updatingPolicyId"></param>
        public string GenerateLegacyUpdatingPolicyName(int updatingPolicyId)
        {
            IUpdatingPolicy updatingPolicy = LoadUpdatingPolicy(updatingPolicyId);
            Contract.Assert(updatingPolicy != null);

            // Joins both revision ids with asterisks, so revisions 7 and 3 give *7*3.
            return "*" + updatingPolicy.RevisionId + "*" + updatingPolicy.SubscriptionPolicy.RevisionId;
        }

        /// <summary>
        /// Takes an updating policy id, including the assicated subscription policy, and
        /// returns a xml representation suitable for SAV for Mac OS X
        /// </summary>
        /// <param name="updatingPolicyId"></param>
        public string GenerateLegacyUpdatingPolicyXml(int updatingPolicyId)
        {
            IUpdatingPolicy updatingPolicy = LoadUpdatingPolicy(updatingPolicyId);
            Contract.Assert(updatingPolicy != null);
            Contract.Assert(updatingPolicy.SubscriptionPolicy != null);

            IProductReleasesData productReleasesData = LoadProductReleasesData();
            Contract.Assert(productReleasesData != null);

            // Uses the subscription policy attached to the updating policy, together with the
            // current product-release data.
            return CreateMergedPolicy(updatingPolicy, updatingPolicy.SubscriptionPolicy, productReleasesData);
        }
    }
}
