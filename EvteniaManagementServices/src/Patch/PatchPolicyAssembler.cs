/*
 * Converts patch policies between domain objects and stored policy DTOs whose content is XML
 * validated against the patch management schema. Writing a DTO maps the domain object into a
 * PatchConfiguration, wraps it in a policy element of type patch and serializes it; reading parses
 * and validates the XML, picks its PatchConfiguration block and applies it to the domain object.
 * Name and identity tag travel outside the XML, on the DTO itself.
 */
using System;
using System.Diagnostics.Contracts;
using log4net;
using Evtenia.Management.Common.Dali;
using Evtenia.Management.DomainInfrastructure;
using Evtenia.Management.Protocol;
using Evtenia.Management.Protocol.Parser;
using Evtenia.Management.Utils;
using Evtenia.Management.Dali;

namespace Evtenia.Management.Services.Patch
{
    internal class PatchPolicyAssembler : IAssembler<Evtenia.Management.Patch.PatchPolicy, IPolicyDto>
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(PatchPolicyAssembler));

        private const string PolicyTypeName = "patch";

        private DocumentScribe<Evtenia.Management.Protocol.Parser.policy> scribe;
        private Evtenia.Management.Patch.PolicyObjectUpdater policyObjectUpdater;

        #region Constructors

        /// <summary>
        /// Builds the schema set once per assembler, resolving schema includes from embedded
        /// resources, and compiles it before the scribe uses it; every parse and serialization by
        /// this instance uses that set with UTF-16 (Unicode) encoding.
        /// </summary>
        public PatchPolicyAssembler()
        {
            System.Xml.Schema.XmlSchemaSet schemaSet = new System.Xml.Schema.XmlSchemaSet();
            schemaSet.XmlResolver = new XmlResourceResolver(XmlResourceType.Schema);
            schemaSet.Add(XmlResources.Schemas.PatchManagement);
            schemaSet.Compile();

            this.scribe = new DocumentScribe<Evtenia.Management.Protocol.Parser.policy>(schemaSet, System.Text.Encoding.Unicode);

            this.policyObjectUpdater = new Evtenia.Management.Patch.PolicyObjectUpdater();
        }

        #endregion

        #region IAssembler<PatchPolicy,IPolicyDTO> Members

        /// <summary>
        /// Create a domain object from its DTO representation.
        /// </summary>
        /// <param name="dataTransferObject"></param>
        /// <returns></returns>
        public Evtenia.Management.Patch.PatchPolicy CreateDomainObject(IPolicyDto dataTransferObject)
        {
            Contract.Requires(dataTransferObject != null);

            Evtenia.Management.Patch.PatchPolicy policy = new Evtenia.Management.Patch.PatchPolicy(dataTransferObject.Name);

            // The DTO's id is copied through a helper, since the constructor takes only the name.
            Evtenia.Management.Utils.DomainObjectHelper.SetObjectId(policy, dataTransferObject.Id);
            
            // Parsing the content can throw GeneralException, in which case no policy is returned.
            UpdateDomainObject(dataTransferObject, policy);

            return policy;
        }

        /// <summary>
        /// Update an existing PatchPolicy's DTO representation from its PatchPolicy domain object.
        /// </summary>
        /// <param name="domainObject"></param>
        /// <param name="dataTransferObject"></param>
        public void UpdateDataTransferObject(Evtenia.Management.Patch.PatchPolicy domainObject, IPolicyDto dataTransferObject)
        {
            Contract.Requires(domainObject != null);
            Contract.Requires(dataTransferObject != null);

            Evtenia.Management.Protocol.Parser.PatchConfiguration configuration = new Evtenia.Management.Protocol.Parser.PatchConfiguration();

            this.policyObjectUpdater.UpdateDataFromObject(configuration, domainObject);

            Evtenia.Management.Protocol.Parser.policy policyData = new Evtenia.Management.Protocol.Parser.policy();
            // The wrapper carries exactly one item, the configuration, and a type tag that
            // GetParsedPolicy checks when reading back.
            policyData.Comp = null;
            policyData.type = PolicyTypeName;
            policyData.Items = new object[] { configuration };

            dataTransferObject.ContentXml = this.scribe.ToXml(policyData);

            // The domain revision id is stored as the correlation id; UpdateDomainObject does not
            // copy it back.
            dataTransferObject.CorrelationId = domainObject.RevisionId;
            dataTransferObject.IdentityTag = domainObject.IdentityTag;
            dataTransferObject.Name = domainObject.Name;
            dataTransferObject.Type = (int)PolicyType.PatchManagement;
        }

        /// <summary>
        /// Update an existing PatchPolicy domain object from its DTO representation.
        /// </summary>
        /// <param name="dataTransferObject"></param>
        /// <param name="domainObject"></param>
        public void UpdateDomainObject(IPolicyDto dataTransferObject, Evtenia.Management.Patch.PatchPolicy domainObject)
        {
            Contract.Requires(dataTransferObject != null);
            Contract.Requires(domainObject != null);

            Evtenia.Management.Protocol.Parser.PatchConfiguration configuration = GetParsedPolicy(dataTransferObject);

            this.policyObjectUpdater.UpdateObjectFromData(domainObject, configuration);

            // Identity tag and name come from the DTO fields, not from the XML, and are set after
            // the configuration has been applied.
            domainObject.IdentityTag = dataTransferObject.IdentityTag;
            domainObject.Name = dataTransferObject.Name;
        }

        #endregion

        private Evtenia.Management.Protocol.Parser.PatchConfiguration GetParsedPolicy(IPolicyDto dataTransferObject)
        {
            Evtenia.Management.Protocol.Parser.policy policyData = null;

            try
            {
                // FromXml failures surface as InvalidOperationException and are rewrapped as
                // GeneralException with the original as inner exception, after logging the DTO id.
                policyData = this.scribe.FromXml(dataTransferObject.ContentXml);
                Contract.Assert(policyData != null);
            }
            catch (InvalidOperationException ex)
            {
                log.ErrorFormat("Bad XML in database for subscription policy with id={0}.", dataTransferObject.Id);
                throw new GeneralException("Unable to create policy object from stream.", ex);
            }

            // The type comparison is exact and case-sensitive, so a policy typed Patch is
            // rejected.
            if (policyData.type != PolicyTypeName)
            {
                throw new GeneralException(String.Format("Policy XML is not of type '{0}'.", PolicyTypeName));
            }

            if (policyData.Items == null || policyData.Items.Length == 0)
            {
                throw new GeneralException("No PatchConfiguration blocks found policy XML.");
            }

            Evtenia.Management.Protocol.Parser.PatchConfiguration configuration = null;
            // The first PatchConfiguration wins: for items {other, configuration A, configuration
            // B} the loop stops at A and B is ignored; items of other types are skipped.
            foreach (object item in policyData.Items)
            {
                configuration = item as Evtenia.Management.Protocol.Parser.PatchConfiguration;
                if (configuration != null) break;
            }

            if (configuration == null)
            {
                throw new GeneralException("Missing PatchConfiguration block in policy XML.");
            }

            return configuration;
        }
    }
}
