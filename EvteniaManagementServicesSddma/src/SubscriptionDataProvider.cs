/*
 * Keeps one cached subscription-data object and answers which servers use a subscription policy
 * and which locations it considers. The cache is reloaded from the server DAO when it is empty or
 * when any watched persistence clock has ticked. AfterPropertiesSet has to run before any lookup,
 * because it starts the clock watcher on the three clocks that GetSubscriptionData checks. Both
 * lookup methods first get the cached data. Then, under the shared lock, they open a unit of work,
 * resolve each tag or address through a repository, log and skip the ones not found, and discard
 * the unit of work.
 */
using System.Collections.Generic;
using Evtenia.Management.Data.Sddma;
using Evtenia.Management.Dali;
using Evtenia.Management.DomainInfrastructure;
using Evtenia.Management.Sddma;
using Evtenia.Management.Sddma.Dali;
using Spring.Objects.Factory;
using log4net;

namespace Evtenia.Management.Services.Sddma
{
    /// <summary>
    /// Retrieves subscription data.
    /// </summary>
    internal class SubscriptionDataProvider : ISubscriptionDataProvider, IInitializingObject
    {
        private static readonly ILog log = LogManager.GetLogger(typeof (SubscriptionDataProvider));
        /// <summary>
        /// The lock is static, so cache reloads and repository lookups are serialised across every
        /// instance, even though the cached data itself is held per instance.
        /// </summary>
        private static readonly object locker = new object();

        /// <summary>
        /// Null until the first GetSubscriptionData call; after that it is replaced as a whole by
        /// each reload, never changed in place.
        /// </summary>
        private ISubscriptionData cachedSubscriptionData;
        private ISddmaService service;
        /// <summary>
        /// Must be assigned before AfterPropertiesSet, which asserts it is non-null and starts it
        /// watching.
        /// </summary>
        private ClockWatcher clockWatcher;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="SubscriptionDataProvider"/> class.
        /// </summary>
        public SubscriptionDataProvider()
        {
        }

        internal ISddmaService Service
        {
            get { return service; }
            set { service = value; }
        }

        internal ClockWatcher ClockWatcher
        {
            get { return clockWatcher; }
            set { clockWatcher = value; }
        }

        #region ISubscriptionDataProvider Members

        /// <summary>
        /// Returns the staleness clocks and who-subscribes-to-what data.
        /// </summary>
        public ISubscriptionData GetSubscriptionData()
        {
            lock (locker)
            {
                // A reload happens on first use, or when a watched clock has moved since the last
                // RefreshClocks; otherwise the same object is handed back.
                if (cachedSubscriptionData == null || ClockWatcher.HaveClocksChanged())
                {
                    cachedSubscriptionData = FetchSubscriptionData();
                }

                // Runs on every call, reload or not, so the next HaveClocksChanged compares
                // against the clocks seen now; calling it before the check would hide the change
                // that should trigger a reload.
                ClockWatcher.RefreshClocks();
            }

            Contract.Ensures(cachedSubscriptionData != null);
            return cachedSubscriptionData;
        }

        /// <summary>
        /// Returns the servers using a given subscription policy.
        /// </summary>
        /// <param name="subscriptionPolicyArg">The subscription policy to look up.</param>
        /// <returns>Enumerable set of servers.</returns>
        public System.Collections.IEnumerable GetServersUsingSubscriptionPolicy(ISubscriptionPolicy subscriptionPolicyArg)
        {
            Contract.Requires(subscriptionPolicyArg != null, "subscriptionPolicyArg cannot be null.");

            // GetSubscriptionData takes and releases the lock on its own, so the lock below is a
            // second, separate hold for the repository work.
            ISubscriptionData subscriptionData = GetSubscriptionData();
            Contract.Assert(subscriptionData != null);

            List<IServer> serverList = new List<IServer>();

            lock (locker)
            {
                IUnitOfWork unitOfWork = Service.CreateUnitOfWork();
                IServerRepository repository = Service.CreateServerRepository(unitOfWork);
                try
                {
                    string[] serverIdentityTags =
                        subscriptionData.GetServersUsingSubscription(subscriptionPolicyArg.IdentityTag);

                    foreach (string identityTag in serverIdentityTags)
                    {
                        IServer server = null;

                        // A server that is not found raises ObjectNotFoundException, which is
                        // logged and skipped. The returned array can therefore be shorter than the
                        // tag list; e.g. three tags with one unknown give two servers.
                        try
                        {
                            server = repository.GetByIdentityTag(identityTag);
                        }
                        catch (ObjectNotFoundException)
                        {
                            log.WarnFormat("No server with the identity tag {0} was found.", identityTag);
                        }

                        if (server != null)
                        {
                            serverList.Add(server);
                        }
                    }
                }
                finally
                {
                    // Runs even when a lookup throws something other than ObjectNotFoundException,
                    // so the unit of work is released before the exception leaves the method.
                    unitOfWork.Discard();
                }
            }

            return serverList.ToArray();
        }

        /// <summary>
        /// Returns the locations considered by a given subscription policy.
        /// </summary>
        /// <param name="subscriptionPolicyArg">The subscription policy to look up.</param>
        /// <returns>Enumerable set of locations.</returns>
        public System.Collections.IEnumerable GetLocationsForSubscriptionPolicy(ISubscriptionPolicy subscriptionPolicyArg)
        {
            Contract.Requires(subscriptionPolicyArg != null, "subscriptionPolicyArg cannot be null.");

            ISubscriptionData subscriptionData = GetSubscriptionData();
            Contract.Assert(subscriptionData != null);

            List<ILocation> locationList = new List<ILocation>();

            lock (locker)
            {
                IUnitOfWork unitOfWork = Service.CreateUnitOfWork();
                ILocationRepository repository = Service.CreateLocationRepository(unitOfWork);
                try
                {
                    string[] locationAddresses =
                        subscriptionData.GetLocationsForSubscription(subscriptionPolicyArg.IdentityTag);

                    foreach (string address in locationAddresses)
                    {
                        ILocation location = null;

                        // Here any GeneralException from the address lookup is treated as "not
                        // found", logged and skipped, so those addresses are left out of the
                        // result.
                        try
                        {
                            location = repository.GetByAddress(address);
                        }
                        catch (GeneralException)
                        {
                            log.WarnFormat("No location with the address {0} was found.", address);
                        }

                        if (location != null)
                        {
                            locationList.Add(location);
                        }
                    }
                }
                finally
                {
                    unitOfWork.Discard();
                }
            }

            return locationList.ToArray();
        }
        
        #endregion

        /// <summary>
        /// Called only from GetSubscriptionData while the lock is held. It builds the whole
        /// subscription data from a single DAO read.
        /// </summary>
        internal virtual ISubscriptionData FetchSubscriptionData()
        {
            IUnitOfWork unitOfWork = Service.CreateUnitOfWork();
            DaoFactory daoFactory = new DaoFactory(unitOfWork.DatabaseSessionHolder.PersistSession);
            IServerDao serverDao = daoFactory.ServerDao;

            // Create a subscription data object. Store that in the cache.
            SubscriptionData subscriptionData = new SubscriptionData(serverDao.GetSubscriptionData());

            // Discard all these reads. Otherwise the persist session sticks around for a while
            // holding onto connections etc...
            unitOfWork.Discard();

            log.Info("Loaded subscription data from persistence into cache.");

            return subscriptionData;
        }

        #region IInitializingObject Members

        /// <summary>
        /// Called after the container has set the properties; it registers the three clocks whose
        /// ticks make GetSubscriptionData reload.
        /// </summary>
        public void AfterPropertiesSet()
        {
            Contract.Assert(ClockWatcher != null, "ClockWatcher is unexpectedly null.");

            // The clocks that the persisters tick when the servers' subscription policies, the servers and the
            // subscription policies change.
            ClockWatcher.StartWatching(
                ClockName.UpdateManagerServerSubscriptionPolicyChange, 
                ClockName.UpdateManager,
                ClockName.Subscriptions);
        }

        #endregion
    }
}
