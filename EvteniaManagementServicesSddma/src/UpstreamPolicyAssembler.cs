/*
 * Maps UpstreamPolicy domain objects to and from computer-based policy DTOs. The DTO's ContentXml
 * holds a serialized policy of type "sddm" that wraps an UpstreamConfiguration block.
 * CreateDomainObject looks up the owning server by treating the DTO's Name as an identity tag,
 * then sets Id and IdentityTag. It then hands off to UpdateDomainObject, which parses and
 * validates the XML and lets the object updater fill the policy. UpdateDataTransferObject reverses
 * this, building a fresh configuration and policy wrapper on each call. RevisionId and
 * CorrelationId are carried across as the revision marker.
 */
using System;
using Evtenia.Management;
using Evtenia.Management.Common.Dali;
using Evtenia.Management.DomainInfrastructure;
using Evtenia.Management.Protocol;
using Evtenia.Management.Protocol.Parser;
using Evtenia.Management.Sddma;
using Evtenia.Management.Utils;
using log4net;

namespace Evtenia.Management.Services.Sddma
{
    internal sealed class UpstreamPolicyAssembler : IUpstreamPolicyAssembler
    {
        private SddmaScribe<policy> policyScribe;
        private readonly UpstreamPolicyObjectUpdater objectUpdater;
        /// <summary>
        /// The server repository is used only by CreateDomainObject, to resolve the policy's
        /// server.
        /// </summary>
        readonly IServerRepository serverRepository;
        readonly ILocationRepository locationRepository;
        
        private static readonly ILog log = LogManager.GetLogger(typeof(UpstreamPolicyAssembler));

        public UpstreamPolicyAssembler(IServerRepository serverRepository, ILocationRepository locationRepository)
        {
            Contract.Requires(serverRepository != null);
            Contract.Requires(locationRepository != null);

            this.policyScribe = new SddmaScribe<policy>(System.Text.Encoding.Unicode);
            this.serverRepository = serverRepository;
            this.locationRepository = locationRepository;
            // The updater gets the location repository, not the server repository, and does the
            // field-level mapping in both directions.
            this.objectUpdater = new UpstreamPolicyObjectUpdater(this.locationRepository);
        }

        #region IAssembler<UpstreamPolicy,IComputerBasedPolicyDto> Members

        public UpstreamPolicy CreateDomainObject(IComputerBasedPolicyDto dataTransferObject)
        {
            Contract.Requires(dataTransferObject != null);
            // Only DTOs of the UpdateManagerUpstream policy type are accepted here and in
            // UpdateDomainObject.
            Contract.Requires(dataTransferObject.Type == (int)PolicyType.UpdateManagerUpstream);
            Contract.Requires(!String.IsNullOrEmpty(dataTransferObject.Name));
            Contract.Requires(!String.IsNullOrEmpty(dataTransferObject.ContentXml));

            // The DTO's Name field is treated as the server's identity tag.
            IServer server = this.serverRepository.GetByIdentityTag(dataTransferObject.Name);
            Contract.Assert(server != null);
            UpstreamPolicy policy = new UpstreamPolicy(server);

            DomainObjectHelper.SetObjectId(policy, dataTransferObject.Id);
            policy.IdentityTag = dataTransferObject.IdentityTag;

            this.UpdateDomainObject(dataTransferObject, policy);

            Contract.Ensures(policy != null);
            Contract.Ensures(policy.Id == dataTransferObject.Id);
            return policy;
        }


        public void UpdateDataTransferObject(UpstreamPolicy domainObject, IComputerBasedPolicyDto dataTransferObject)
        {
            Contract.Requires(dataTransferObject != null);
            Contract.Requires(domainObject != null);

            // A new configuration is built on every call and filled entirely from the domain
            // object by the updater.
            UpstreamConfiguration upstreamConfiguration = new UpstreamConfiguration();
            this.objectUpdater.UpdateDataFromObject(upstreamConfiguration, domainObject);

            policy policyXml = new policy();
            policyXml.Comp = null;
            // The type "sddm" and a single configuration in Items are exactly what
            // UpdateDomainObject checks for when reading the XML back.
            policyXml.type = "sddm";
            policyXml.Items = new object[] { upstreamConfiguration };

            // UpdateDomainObject later requires the DTO's Name to equal domainObject.Name, which
            // this copy satisfies.
            dataTransferObject.Name = domainObject.Name;
            dataTransferObject.IdentityTag = domainObject.IdentityTag;
            dataTransferObject.Type = (int)PolicyType.UpdateManagerUpstream;
            dataTransferObject.ContentXml = this.policyScribe.ToXml(policyXml);
            // The persister's Update replaces this value with a new GUID right after this call, so
            // only inserts keep RevisionId here.
            dataTransferObject.CorrelationId = domainObject.RevisionId;
        }



        public void UpdateDomainObject(IComputerBasedPolicyDto dataTransferObject, UpstreamPolicy domainObject)
        {
            Contract.Requires(dataTransferObject != null);
            Contract.Requires(dataTransferObject.Type == (int)PolicyType.UpdateManagerUpstream);
            Contract.Requires(domainObject != null);
            Contract.Requires(domainObject.Id == dataTransferObject.Id);
            Contract.Requires(!String.IsNullOrEmpty(dataTransferObject.Name));
            Contract.Requires(dataTransferObject.Name == domainObject.Name);
            Contract.Requires(!String.IsNullOrEmpty(dataTransferObject.ContentXml));

            policy policyXml = null;
            // Parse failures surfacing as InvalidOperationException are logged with the policy id
            // and rethrown as GeneralException, with the original exception kept as the inner
            // exception.
            try
            {
                policyXml = this.policyScribe.FromXml(dataTransferObject.ContentXml);
            }
            catch (InvalidOperationException ex)
            {
                log.ErrorFormat( "Bad XML in database for upstream policy with id={0}.", dataTransferObject.Id);
                throw new GeneralException("Unable to create policy object from stream.", ex);
            }
            Contract.Assert(policyXml != null);

            // This is an exact, case-sensitive string comparison.
            if (policyXml.type != "sddm")
            {
                throw new GeneralException( "Policy XML is not of type 'sddm'.");
            }
            if (policyXml.Items == null || policyXml.Items.Length == 0)
            {
                throw new GeneralException( "No UpstreamConfiguration blocks found in policy XML.");
            }

            UpstreamConfiguration upstreamConfiguration = null;
            // The loop takes the first UpstreamConfiguration and skips items of other types. For
            // Items [other, cfgA, cfgB] it uses cfgA and ignores cfgB.
            foreach (object item in policyXml.Items)
            {
                upstreamConfiguration = item as UpstreamConfiguration;
                if (upstreamConfiguration != null) break;
            }
            if (upstreamConfiguration == null)
            {
                throw new GeneralException("Missing UpstreamConfiguration block in policy XML.");
            }

            this.objectUpdater.UpdateObjectFromData(domainObject, upstreamConfiguration);
            // RevisionId is set after the updater runs, so the DTO's CorrelationId always wins.
            domainObject.RevisionId = dataTransferObject.CorrelationId;

            Contract.Ensures(domainObject != null);
            Contract.Ensures(domainObject.Id == dataTransferObject.Id);
        }
        #endregion
    }
}
