/*
 * Converts between stored computer-based policy records, whose ContentXml holds a serialized
 * policy envelope, and ServerSubscriptionPolicy domain objects. CreateDomainObject finds the
 * server whose identity tag equals the record's Name, builds the policy around it and sets its id
 * and identity tag, then hands off to UpdateDomainObject. UpdateDomainObject parses the XML,
 * checks the envelope, and passes the first SubscriptionConfiguration it finds to the object
 * updater. UpdateDataTransferObject goes the other way: the updater fills a fresh
 * SubscriptionConfiguration, which is wrapped in an envelope and serialized. The scribe and the
 * updater are built once in the constructor and used by every call.
 */
namespace Evtenia.Management.Services.Sddma
{
    using System.Text;

    using log4net;

    using Evtenia.Management.Common.Dali;
    using Evtenia.Management.DomainInfrastructure;
    using Evtenia.Management.Protocol;
    using Evtenia.Management.Protocol.Parser;
    using Evtenia.Management.Sddma;
    using Evtenia.Management.Utils;

    /// <summary>
    /// Assembler for ServerSubscriptionPolicy.
    /// </summary>
    internal sealed class ServerSubscriptionPolicyAssembler : IServerSubscriptionPolicyAssembler
    {
        /// <summary>
        /// Used only to report XML that fails to parse in UpdateDomainObject.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(ServerSubscriptionPolicyAssembler));

        /// <summary>
        /// Serializes and parses the policy envelope for both directions, so written XML and read
        /// XML go through the same settings.
        /// </summary>
        private readonly SddmaScribe<policy> policyScribe;

        /// <summary>
        /// Holds the subscription, downstream, release and predefined-subscription sources, and
        /// maps between a SubscriptionConfiguration and the domain object in both directions.
        /// </summary>
        private readonly ServerSubscriptionPolicyObjectUpdater objectUpdater;

        /// <summary>
        /// Used only by CreateDomainObject, to turn a record's Name into its server.
        /// </summary>
        private readonly IServerRepository serverRepository;

        /// <summary>
        /// Initializes a new instance of the <see cref="ServerSubscriptionPolicyAssembler"/> class. 
        /// </summary>
        /// <param name="serverRepository">
        /// A server repository.
        /// </param>
        /// <param name="subscriptionPolicyRepository">
        /// A subscription policy repository.
        /// </param>
        /// <param name="downstreamPolicyRepository">
        /// A downstream policy repository.
        /// </param>
        /// <param name="productReleasesDataRepository">
        /// A product releases data repository.
        /// </param>
        /// <param name="predefinedSubscriptionsProvider">
        /// A predefined subscriptions provider.
        /// </param>
        public ServerSubscriptionPolicyAssembler(
            IServerRepository serverRepository, 
            ISubscriptionPolicyRepository subscriptionPolicyRepository, 
            IDownstreamPolicyRepository downstreamPolicyRepository, 
            IProductReleasesDataRepository productReleasesDataRepository, 
            IPredefinedSubscriptionsProvider predefinedSubscriptionsProvider)
        {
            Contract.Requires(serverRepository != null);
            Contract.Requires(subscriptionPolicyRepository != null);
            Contract.Requires(downstreamPolicyRepository != null);
            Contract.Requires(productReleasesDataRepository != null);
            Contract.Requires(predefinedSubscriptionsProvider != null);

            // Unicode encoding is fixed here and applies to both ToXml and FromXml.
            this.policyScribe = new SddmaScribe<policy>(Encoding.Unicode);
            this.serverRepository = serverRepository;
            this.objectUpdater = new ServerSubscriptionPolicyObjectUpdater(
                subscriptionPolicyRepository, 
                downstreamPolicyRepository, 
                productReleasesDataRepository, 
                predefinedSubscriptionsProvider);
        }

        /// <summary>
        /// Create a domain object from data transfer object.
        /// </summary>
        /// <param name="dataTransferObject">
        /// The data transfer object from which to create the domain object.
        /// </param>
        /// <returns>
        /// A server subscription policy.
        /// </returns>
        public ServerSubscriptionPolicy CreateDomainObject(IComputerBasedPolicyDto dataTransferObject)
        {
            Contract.Requires(dataTransferObject != null);
            Contract.Requires(dataTransferObject.Type == (int)PolicyType.UpdateManagerSubscription);
            Contract.Requires(!string.IsNullOrEmpty(dataTransferObject.Name));
            Contract.Requires(!string.IsNullOrEmpty(dataTransferObject.ContentXml));

            // The record's Name is treated as the server's identity tag; a missing server fails
            // the assertion below.
            IServer server = this.serverRepository.GetByIdentityTag(dataTransferObject.Name);
            Contract.Assert(server != null);

            ServerSubscriptionPolicy policy = new ServerSubscriptionPolicy(server);
            // The id must be set before UpdateDomainObject runs, because that method requires the
            // domain object's Id to equal the record's Id and its Name to equal the record's Name.
            DomainObjectHelper.SetObjectId(policy, dataTransferObject.Id);
            policy.IdentityTag = dataTransferObject.IdentityTag;

            this.UpdateDomainObject(dataTransferObject, policy);

            Contract.Ensures(policy != null);
            Contract.Ensures(policy.Id == dataTransferObject.Id);

            return policy;
        }

        /// <summary>
        /// Update a data transfer object from a domain object.
        /// </summary>
        /// <param name="domainObject">
        /// The domain object from which to update the data transfer object.
        /// </param>
        /// <param name="dataTransferObject">
        /// The data transfer object to update.
        /// </param>
        public void UpdateDataTransferObject(
            ServerSubscriptionPolicy domainObject, 
            IComputerBasedPolicyDto dataTransferObject)
        {
            Contract.Requires(dataTransferObject != null);
            Contract.Requires(domainObject != null);

            // Starts empty and is filled only by the updater, so the stored XML is fully rebuilt
            // from the domain object and nothing from the old ContentXml is kept.
            SubscriptionConfiguration subscriptionConfiguration = new SubscriptionConfiguration();

            Contract.Assert(this.objectUpdater != null);
            this.objectUpdater.UpdateDataFromObject(subscriptionConfiguration, domainObject);

            policy parsePolicy = new policy();
            parsePolicy.Comp = null;
            // UpdateDomainObject rejects any envelope whose type is not "sddm", so this value must
            // stay in step with that check.
            parsePolicy.type = "sddm";
            // A single item; reading back picks the first SubscriptionConfiguration, so this
            // round-trips.
            parsePolicy.Items = new object[] { subscriptionConfiguration };

            dataTransferObject.Name = domainObject.Name;
            dataTransferObject.IdentityTag = domainObject.IdentityTag;
            dataTransferObject.Type = (int)PolicyType.UpdateManagerSubscription;
            dataTransferObject.ContentXml = this.policyScribe.ToXml(parsePolicy);
            // The revision id travels as CorrelationId and UpdateDomainObject copies it back into
            // RevisionId.
            dataTransferObject.CorrelationId = domainObject.RevisionId;
        }

        /// <summary>
        /// Update the domain object from the data transfer object.
        /// </summary>
        /// <param name="dataTransferObject">
        /// The data transfer object from which to update the domain object.
        /// </param>
        /// <param name="domainObject">
        /// The domain object to update.
        /// </param>
        public void UpdateDomainObject(
            IComputerBasedPolicyDto dataTransferObject, 
            ServerSubscriptionPolicy domainObject)
        {
            Contract.Requires(dataTransferObject != null);
            Contract.Requires(dataTransferObject.Type == (int)PolicyType.UpdateManagerSubscription);
            Contract.Requires(domainObject != null);
            Contract.Requires(domainObject.Id == dataTransferObject.Id);
            Contract.Requires(!string.IsNullOrEmpty(dataTransferObject.Name));
            Contract.Requires(dataTransferObject.Name == domainObject.Name);
            Contract.Requires(!string.IsNullOrEmpty(dataTransferObject.ContentXml));

            policy parsePolicy = null;
            try
            {
                // Only InvalidOperationException from parsing is caught; it is logged with the
                // record id and rethrown as GeneralException with the original as inner exception,
                // while other exception types pass through unchanged.
                parsePolicy = this.policyScribe.FromXml(dataTransferObject.ContentXml);
            }
            catch (System.InvalidOperationException e)
            {
                log.ErrorFormat(
                    "Bad XML in database for server subscription policy with id={0}.", 
                    dataTransferObject.Id);
                throw new GeneralException("Unable to create policy object from stream.", e);
            }

            Contract.Assert(parsePolicy != null);

            // The comparison is exact and case-sensitive, so a type of "SDDM" is rejected.
            if (parsePolicy.type != "sddm")
            {
                throw new GeneralException("Policy XML is not of type 'sddm'.");
            }

            // GetLength(0) is the length of the one-dimensional Items array; an envelope with
            // Items null or empty fails here, before the search below.
            if (parsePolicy.Items == null || parsePolicy.Items.GetLength(0) == 0)
            {
                throw new GeneralException("No SubscriptionConfiguration blocks found policy XML.");
            }

            // Find the subscription configuration.
            SubscriptionConfiguration subscriptionConfig = null;
            foreach (object commandOrSubscriptionConfiguration in parsePolicy.Items ?? new object[0])
            {
                // Items may mix kinds; the as-cast yields null for anything that is not a
                // SubscriptionConfiguration, and the loop stops at the first match. For Items =
                // {other, config1, config2} the result is config1; if no item matches, the
                // variable ends null.
                subscriptionConfig = commandOrSubscriptionConfiguration as SubscriptionConfiguration;
                if (subscriptionConfig != null)
                {
                    break;
                }
            }

            if (subscriptionConfig == null)
            {
                throw new GeneralException("Missing SubscriptionConfiguration block in policy XML.");
            }

            Contract.Assert(this.objectUpdater != null);
            // The configuration's contents are applied before the revision id, and the revision
            // always comes from the record's CorrelationId.
            this.objectUpdater.UpdateObjectFromData(domainObject, subscriptionConfig);
            domainObject.RevisionId = dataTransferObject.CorrelationId;

            Contract.Ensures(domainObject != null);
            Contract.Ensures(domainObject.Id == dataTransferObject.Id);
        }
    }
}
