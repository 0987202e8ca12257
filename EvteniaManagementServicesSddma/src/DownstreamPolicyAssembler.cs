using System.Text;
using log4net;
using Evtenia.Management.Common;
using Evtenia.Management.Common.Dali;
using Evtenia.Management.DomainInfrastructure;
using Evtenia.Management.Protocol;
using Evtenia.Management.Protocol.Parser;
using Evtenia.Management.Sddma;
using Evtenia.Management.Utils;

namespace Evtenia.Management.Services.Sddma
{
    /// <summary>
    /// Assembler for <c>DownstreamPolicy</c>.
    /// </summary>
    internal sealed class DownstreamPolicyAssembler : IDownstreamPolicyAssembler
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <exception cref="AssertionException"></exception>
        /// <exception cref="PreConditionException"></exception>
        /// <param name="serverRepository">
        /// The serverrepository to use to find servers for the assembled works.
        /// </param>
        /// <param name="locationRepository">
        /// The repostiroy to use to find items related to location
        /// </param>
        public DownstreamPolicyAssembler(IServerRepository serverRepository, ILocationRepository locationRepository)
        {
            Contract.Requires(serverRepository != null);
            Contract.Requires(locationRepository != null);
            // Unicode encoding for policy XML, the same encoding the bootstrap data scribe uses.
            this.policyScribe = new SddmaScribe<policy>(Encoding.Unicode);
            this.serverRepository = serverRepository;
            this.locationRepository = locationRepository;
            // The updater gets the location repository so configuration fields can be resolved to
            // location objects.
            this.objectUpdater = new DownstreamPolicyObjectUpdater(this.locationRepository);
        }

        /// <inheritdoc/>
        public DownstreamPolicy CreateDomainObject(IComputerBasedPolicyDto dataTransferObject)
        {
            Contract.Requires(dataTransferObject != null);
            // Only Sddm10 records are valid here; other policy types in the same table are not
            // handled.
            Contract.Requires(dataTransferObject.Type == (int) PolicyType.UpdateManagerDownstream);

            // The Name of the policy is the Name of the computer, specified in XML as
            // <Policy.Name> <-- the policy name <-- the computer name here, in dtod.Name
            Contract.Requires(!string.IsNullOrEmpty(dataTransferObject.Name));
            Contract.Requires(!string.IsNullOrEmpty(dataTransferObject.ContentXml));

            // get the server object
            IServer server = serverRepository.GetByIdentityTag(dataTransferObject.Name);
            // The DTO name holds the server's identity tag, so the server is looked up by that
            // name.
            Contract.Assert(server != null);

            // create an empty downstream policy
            DownstreamPolicy policy = new DownstreamPolicy(server);

            // set the id
            DomainObjectHelper.SetObjectId(policy, dataTransferObject.Id);
            // Id and identity tag are copied before UpdateDomainObject because its preconditions
            // compare ids.
            policy.IdentityTag = dataTransferObject.IdentityTag;

            // now use the other method to actually set the policy properties
            UpdateDomainObject(dataTransferObject, policy);

            Contract.Ensures(policy != null);
            Contract.Ensures(policy.Id == dataTransferObject.Id);
            return policy;
        }

        /// <inheritdoc/>
        public void UpdateDataTransferObject(DownstreamPolicy domainObject,
                                             IComputerBasedPolicyDto dataTransferObject)
        {
            Contract.Requires(dataTransferObject != null);
            Contract.Requires(domainObject != null);

            // create a config object
            DownstreamConfiguration dsConfig = new DownstreamConfiguration();

            // assemble
            Contract.Assert(this.objectUpdater != null);
            // The updater copies domain object settings into the new configuration block.
            this.objectUpdater.UpdateDataFromObject(dsConfig, domainObject);

            // update the policy
            policy pd = new policy();
            // The wrapper always holds exactly one DownstreamConfiguration block of type "sddm",
            // which UpdateDomainObject insists on when reading it back.
            pd.Comp = null;
            pd.type = "sddm";
            pd.Items = new object[] { dsConfig };
            dataTransferObject.Name = domainObject.Name;
            dataTransferObject.IdentityTag = domainObject.IdentityTag;
            dataTransferObject.Type = (int) PolicyType.UpdateManagerDownstream;

            // send the results
            dataTransferObject.ContentXml = this.policyScribe.ToXml(pd);
            // The revision id travels as the correlation id; UpdateDomainObject copies it back the
            // other way.
            dataTransferObject.CorrelationId = domainObject.RevisionId;
        }

        /// <inheritdoc/>
        public void UpdateDomainObject(IComputerBasedPolicyDto dataTransferObject, DownstreamPolicy domainObject)
        {
            Contract.Requires(dataTransferObject != null);
            Contract.Requires(dataTransferObject.Type == (int) PolicyType.UpdateManagerDownstream);
            Contract.Requires(domainObject != null);
            Contract.Requires(domainObject.Id == dataTransferObject.Id);
            Contract.Requires(!string.IsNullOrEmpty(dataTransferObject.Name));
            // Name equality ties this DTO to the same server the domain object was made for.
            Contract.Requires(dataTransferObject.Name == domainObject.Name);
            Contract.Requires(!string.IsNullOrEmpty(dataTransferObject.ContentXml));

            // create an object from the policy XML
            policy policyObject = null;
            try
            {
                // A parse failure is logged with the record id and rethrown as GeneralException,
                // so callers never see the raw XML exception.
                policyObject = this.policyScribe.FromXml(dataTransferObject.ContentXml);
            }
            catch (System.InvalidOperationException exception)
            {
                if (log.IsErrorEnabled)
                {
                    log.ErrorFormat("Bad XML in database for downstream policy with id={0}.", dataTransferObject.Id);
                }

                throw new GeneralException("Unable to create policy object from stream.", exception);
            }

            Contract.Assert(policyObject != null);
            // The type check, the empty check and the block search below each throw
            // GeneralException with their own message, so bad stored XML fails loudly instead of
            // giving an empty policy.
            if (policyObject.type != "sddm")
            {
                throw new GeneralException("Policy XML is not of type 'sddm'.");
            }

            if (policyObject.Items == null || policyObject.Items.Length == 0)
            {
                throw new GeneralException("No sddm configuration blocks found in policy XML.");
            }

            // pull the configuration object out of the policy
            object item;
            DownstreamConfiguration config = null;
            object[] items = policyObject.Items;
            // The first DownstreamConfiguration wins; other item types and any later blocks are
            // ignored.
            for (int j = 0; j < items.Length; j++)
            {
                item = items[j];
                config = item as DownstreamConfiguration;
                if (config != null)
                {
                    break;
                }
            }

            if (config == null)
            {
                throw new GeneralException("Missing DownstreamConfiguration block in policy XML.");
            }

            Contract.Assert(config != null);
            Contract.Assert(this.objectUpdater != null);
            this.objectUpdater.UpdateObjectFromData(domainObject, config);

            // copy over the correlation id
            domainObject.RevisionId = dataTransferObject.CorrelationId;

            Contract.Ensures(domainObject != null);
            Contract.Ensures(domainObject.Id == dataTransferObject.Id);
        }

        /// <summary>
        /// The scribe that will write the configuration elements inside the policy blob.
        /// </summary>
        private SddmaScribe<policy> policyScribe;

        /// <summary>
        /// The object updater to do the updates and parsing between domain objects and configuration objects.
        /// </summary>
        private readonly DownstreamPolicyObjectUpdater objectUpdater;

        /// <summary>
        /// The server repository.
        /// </summary>
        private readonly IServerRepository serverRepository;

        /// <summary>
        /// The repository to get locations from
        /// </summary>
        private readonly ILocationRepository locationRepository;

        /// <summary>
        /// The log for this class.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof (DownstreamPolicyAssembler));
    }
}
