/*
 * Copies an updating policy between its parsed protocol form and the UpdatingPolicy domain object,
 * in both directions. Reading rebuilds the update locations in search order, copies the logging,
 * schedule, bootstrap and intelligent updating settings, and resolves the subscription reference
 * through the repository, falling back to its default policy. Writing replaces every section of
 * the parsed object with fresh instances and stores the subscription policy by identity tag, so a
 * written policy resolves to the same reference when read back. Source sites in both directions go
 * through one shared SourceSiteObjectUpdater.
 */
using System;
using System.Collections.Generic;

using log4net;

namespace Evtenia.Management.Sddma
{
    using Evtenia.Management.Dali;
    using Evtenia.Management.DomainInfrastructure;
    using Evtenia.Management.Protocol;
    using Parser = Evtenia.Management.Protocol.Parser;

    /// <summary>
    /// Used to match parameter types to the way they're actually stored
    /// in the document and manage the transformation between the two.
    /// </summary>
    [CLSCompliant(false)]
    public class UpdatingPolicyObjectUpdater : IObjectUpdater<UpdatingPolicy, Parser.UpdatingPolicy>
    {
        #region Constructor

        /// <summary>
        /// Constructor.
        /// </summary>
        public UpdatingPolicyObjectUpdater(
            ILocationRepository locationRepository,
            ISubscriptionPolicyRepository subscriptionPolicyRepository
        )
        {
            Contract.Requires(locationRepository != null);
            Contract.Requires(subscriptionPolicyRepository != null);

            // Built once here and shared by both conversion methods for the source site of each
            // location.
            objectUpdater = new SourceSiteObjectUpdater(locationRepository, true);
            this.subscriptionPolicyRepository = subscriptionPolicyRepository;
        }

        private static readonly ILog log = LogManager.GetLogger(typeof(UpdatingPolicyObjectUpdater));

        #endregion

        #region Public Members

        /// <inheritdoc/>
        public void UpdateObjectFromData(UpdatingPolicy domainObject, Parser.UpdatingPolicy data)
        {
            Contract.Requires(domainObject != null);
            Contract.Requires(data != null);

            // Keyed by search order, so locations are added below in ascending order whatever
            // their order in the document; two locations sharing a search order make
            // SortedList.Add throw ArgumentException.
            var sortedLocations = new SortedList<int, UpdateLocation>();
            foreach (Parser.UpdateLocation location in data.updateLocation ?? new Parser.UpdateLocation[0])
            {
                Contract.Assert(location != null);
                Contract.Assert(location.sourceSite != null);

                var sourceSite = new SourceSite();
                // Fills the new source site from the parsed one before it is wrapped in an
                // UpdateLocation.
                objectUpdater.UpdateObjectFromData(sourceSite, location.sourceSite);

                sortedLocations.Add(location.sourceSite.searchOrder, new UpdateLocation(
                        sourceSite,
                    location.bandwidth,
                    location.sourceSite.searchOrder,
                    (MacProtocol)location.macProtocol));
            }

            // Existing locations are dropped only after every parsed location has been converted,
            // so a failure in the loop above leaves them in place.
            domainObject.UpdateLocations.RemoveAllLocations();
            foreach (IUpdateLocation location in sortedLocations.Values)
            {
                Contract.Assert(location != null);
                domainObject.UpdateLocations.AddLocation(location);
            }

            // The logging, schedule and bootstrap sections are dereferenced without a null check,
            // so they must be present; the range checks in the setters throw ArgumentException
            // for, say, a maxSize of 0 or an updateFrequency of 10000, and by then the locations
            // have already been replaced.
            domainObject.LoggingEnabled = data.logging.enabled;
            domainObject.LogMaxSize = data.logging.maxSize;
            domainObject.PolicyLogLevel = (LogLevel)data.logging.logLevel;
            domainObject.NumberOfDaysToKeepLog = data.logging.numDaysToKeep;
    
            domainObject.UpdateAutomatically = data.schedule.autoUpdate;
            domainObject.UpdateFrequency = data.schedule.updateFrequency;  
            domainObject.CheckForProductUpdatesOnDialUp = data.schedule.useDialUp;

            domainObject.UsePrimaryInstallSource = data.bootstrap.usePrimary;
            domainObject.AlternativeInstallPath = data.bootstrap.alternativePath;

            // The intelligent updating element is optional; when it is absent the feature is
            // turned off.
            domainObject.UseIntelligentUpdating = ((data.intelligentUpdating != null) && data.intelligentUpdating.enabled);

            ISubscriptionPolicy subscriptionPolicy = null;
            if (data.subscription != null)
            {
                Contract.Assert(!string.IsNullOrEmpty(data.subscription.identityTag));
                try
                {
                    // Only ObjectNotFoundException is caught; any other repository failure
                    // propagates to the caller with the policy already partly updated.
                    subscriptionPolicy =
                        subscriptionPolicyRepository.GetByIdentityTag(data.subscription.identityTag);
                }
                catch (ObjectNotFoundException)
                {
                    log.WarnFormat(
                        "Updating policy named {0} is referencing unknown subscription policy {1}",
                        domainObject.Name, data.subscription.identityTag);
                }
            }

            if (subscriptionPolicy == null)
            {
                // Substitutes the default if none has been set
                // or if the subscription policy that was referenced
                // does not exist.
                subscriptionPolicy = subscriptionPolicyRepository.GetDefault();
            }

            Contract.Assert(subscriptionPolicy != null);
            // The setter rejects null, and the assert above fails first if the repository's
            // default is null.
            domainObject.SubscriptionPolicy = subscriptionPolicy;
        }

        /// <inheritdoc/>
        public void UpdateDataFromObject(Parser.UpdatingPolicy data, UpdatingPolicy domainObject)
        {
            Contract.Requires(data != null);
            Contract.Requires(domainObject != null);

            var locations = new List<Parser.UpdateLocation>();
            // Locations are written in the order the domain collection yields them.
            foreach (IUpdateLocation location in domainObject.UpdateLocations.Locations)
            {
                Contract.Assert(location != null);
                var updateLocation = new Parser.UpdateLocation();
                updateLocation.bandwidth = location.Bandwidth;
                updateLocation.macProtocol= (Parser.MacProtocol)location.MacProtocol;

                var sourceSite = new Parser.SourceSite();
                objectUpdater.UpdateDataFromObject(sourceSite, location.LocationSpecification);
                updateLocation.sourceSite = sourceSite;
                // Set after the source site updater has filled the element, so the location's own
                // Order decides the search order written out.
                updateLocation.sourceSite.searchOrder = location.Order;
                locations.Add(updateLocation);
            }
            data.updateLocation = locations.ToArray();

            data.logging = new Parser.UpdateLogging();
            data.logging.enabled = domainObject.LoggingEnabled;
            data.logging.maxSize = domainObject.LogMaxSize;
            // The casts here and on reading map enum values by number, so the domain and parser
            // enums must keep matching numeric values.
            data.logging.logLevel = (Parser.UpdateLoggingLogLevel)domainObject.PolicyLogLevel;
            data.logging.numDaysToKeep = domainObject.NumberOfDaysToKeepLog;

            data.schedule = new Parser.UpdateSchedule();
            data.schedule.autoUpdate = domainObject.UpdateAutomatically;
            data.schedule.updateFrequency = domainObject.UpdateFrequency;
            data.schedule.useDialUp = domainObject.CheckForProductUpdatesOnDialUp;

            data.bootstrap = new Parser.UpdateBootstrap();
            data.bootstrap.usePrimary = domainObject.UsePrimaryInstallSource;
            data.bootstrap.alternativePath = domainObject.AlternativeInstallPath;

            // Always written, so a document read without this element is written back with it
            // present and enabled set to false.
            data.intelligentUpdating = new Parser.IntelligentUpdating();
            data.intelligentUpdating.enabled = domainObject.UseIntelligentUpdating;

            data.subscription = new Parser.SubscriptionPolicySelector();
            Contract.Assert(domainObject.SubscriptionPolicy != null);
            Contract.Assert(!string.IsNullOrEmpty(domainObject.SubscriptionPolicy.Name));
            // Only the identity tag is stored; reading resolves it through the repository again
            // and falls back to the default if it is unknown.
            data.subscription.identityTag = domainObject.SubscriptionPolicy.IdentityTag;
        }

        #endregion Public Members

        #region Private Data      

        private readonly SourceSiteObjectUpdater objectUpdater;
        private readonly ISubscriptionPolicyRepository subscriptionPolicyRepository;

        #endregion
    }
}
