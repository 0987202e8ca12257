/*
 * Converts between UpdatingPolicy domain objects and policy DTOs whose ContentXml holds a policy
 * element of type "UpdatingPolicy" wrapping an UpdatingPolicy block. Copying of the policy's own
 * fields in both directions is delegated to UpdatingPolicyObjectUpdater, built from the two
 * repositories. This class handles the XML envelope, the name, the identity tag, the id and the
 * revision/correlation id. CreateDomainObject sets the name, id and tag, then reuses
 * UpdateDomainObject for the content, so DTO validation happens in one place.
 */
using System;
using log4net;
using Evtenia.Management.Common.Dali;
using Evtenia.Management.DomainInfrastructure;
using Evtenia.Management.Protocol;
using Evtenia.Management.Sddma;
using Evtenia.Management.Utils;

namespace Evtenia.Management.Services.Sddma
{
    /// <summary>
    /// Transforms UpdatingPolicy objects to and from DTO's.
    /// </summary>
    internal sealed class UpdatingPolicyAssembler : IUpdatingPolicyAssembler, IAssembler<UpdatingPolicy, IPolicyDto>
    {
        private static readonly ILog log = LogManager.GetLogger(typeof (UpdatingPolicyAssembler));
        /// <summary>
        /// Serialises and parses ContentXml as UTF-16 (Encoding.Unicode), so both directions of the
        /// round trip use the same encoding.
        /// </summary>
        private readonly SddmaScribe<Evtenia.Management.Protocol.Parser.policy> policyScribe;
        private readonly UpdatingPolicyObjectUpdater objectUpdater;

        /// <summary>
        /// Initializes a new instance of the <see cref="UpdatingPolicyAssembler"/> class.
        /// </summary>
        public UpdatingPolicyAssembler(ILocationRepository locationRepository, ISubscriptionPolicyRepository subscriptionPolicyRepository)
        {
            Contract.Requires(locationRepository != null);
            Contract.Requires(subscriptionPolicyRepository != null);

            policyScribe = new SddmaScribe<Evtenia.Management.Protocol.Parser.policy>(System.Text.Encoding.Unicode);

            objectUpdater = new UpdatingPolicyObjectUpdater(locationRepository, subscriptionPolicyRepository);
        }

        #region IAssembler<UpdatingPolicy,IDto> Members

        /// <summary>
        /// Creates a new domain object from a data transfer object.
        /// </summary>
        public UpdatingPolicy CreateDomainObject(IPolicyDto dataTransferObject)
        {
            Contract.Requires(dataTransferObject != null);
            Contract.Requires(!String.IsNullOrEmpty(dataTransferObject.Name));

            UpdatingPolicy updatingPolicy = new UpdatingPolicy(dataTransferObject.Name);

            // The id and name must be set before UpdateDomainObject is called, because that method
            // requires both to match the DTO.
            DomainObjectHelper.SetObjectId(updatingPolicy, dataTransferObject.Id);
            updatingPolicy.IdentityTag = dataTransferObject.IdentityTag;

            // Beyond the matching id and name, this call also requires a non-empty ContentXml and
            // a ComputerUpdating type, and it throws GeneralException on XML it cannot use.
            UpdateDomainObject(dataTransferObject, updatingPolicy);

            Contract.Ensures(updatingPolicy != null);
            Contract.Ensures(updatingPolicy.Id == dataTransferObject.Id);

            return updatingPolicy;
        }

        /// <summary>
        /// Updates a data transfer object from a domain object.
        /// </summary>
        public void UpdateDataTransferObject(
            UpdatingPolicy domainObject,
            IPolicyDto dataTransferObject)
        {
            Contract.Requires(dataTransferObject != null);
            Contract.Requires(domainObject != null);

            // Holds the parser-side UpdatingPolicy that the object updater fills from the domain
            // object; it becomes the single item inside the policy envelope.
            var dao = new Evtenia.Management.Protocol.Parser.UpdatingPolicy();

            Contract.Assert(objectUpdater != null);
            objectUpdater.UpdateDataFromObject(dao, domainObject);

            // Wrap the UpdatingPolicy in a policy.
            Evtenia.Management.Protocol.Parser.policy policy = new Evtenia.Management.Protocol.Parser.policy
            {
                Comp = null,
                type = "UpdatingPolicy",
                Items = new object[]
                {
                    dao
                }
            };

            dataTransferObject.Name = domainObject.Name;
            dataTransferObject.IdentityTag = domainObject.IdentityTag;
            dataTransferObject.Type = (int)PolicyType.ComputerUpdating;
            dataTransferObject.ContentXml = policyScribe.ToXml(policy);
            // The domain RevisionId goes out as CorrelationId, and UpdateDomainObject copies
            // CorrelationId back, so a full round trip keeps the revision.
            dataTransferObject.CorrelationId = domainObject.RevisionId;
        }

        /// <summary>
        /// Updates an existing domain object from a data transfer object.
        /// </summary>
        public void UpdateDomainObject(
            IPolicyDto dataTransferObject,
            UpdatingPolicy domainObject)
        {
            Contract.Requires(dataTransferObject != null);
            Contract.Requires(dataTransferObject.Type == (int)PolicyType.ComputerUpdating);
            Contract.Requires(domainObject != null);
            Contract.Requires(domainObject.Id == dataTransferObject.Id);
            Contract.Requires(!String.IsNullOrEmpty(dataTransferObject.Name));
            Contract.Requires(domainObject.Name == dataTransferObject.Name);
            Contract.Requires(!String.IsNullOrEmpty(dataTransferObject.ContentXml));

            Evtenia.Management.Protocol.Parser.policy policy = null;
            try
            {
                policy = policyScribe.FromXml(dataTransferObject.ContentXml);
            }
            catch (InvalidOperationException exception)
            {
                log.ErrorFormat("Bad XML in database for updating policy with id={0}.", dataTransferObject.Id);

                throw new GeneralException("Unable to create policy object from stream.", exception);
            }

            Contract.Assert(policy != null);

            if (policy.type != "UpdatingPolicy")
            {
                throw new GeneralException(string.Format("Policy XML is not of type '{0}'.", "UpdatingPolicy"));
            }

            // An empty Items array is rejected here. A null Items passes this check, becomes an
            // empty array in the loop below, and is then rejected by the null-block check with a
            // different message.
            if (policy.Items != null && ((object[])policy.Items).GetLength(0) == 0)
            {
                throw new GeneralException("No UpdatingPolicy blocks found policy XML.");
            }

            Evtenia.Management.Protocol.Parser.UpdatingPolicy dao = null;
            // The first item that is an UpdatingPolicy is used. Items of other types are ignored,
            // and so are any later UpdatingPolicy blocks.
            foreach (object item in ((object[])policy.Items) ?? new object[0])
            {
                dao = item as Evtenia.Management.Protocol.Parser.UpdatingPolicy;

                if (dao != null)
                {
                    break;
                }
            }

            if (dao == null)
            {
                throw new GeneralException("Missing UpdatingPolicy block in policy XML.");
            }

            Contract.Assert(objectUpdater != null);
            objectUpdater.UpdateObjectFromData(domainObject, dao);

            // Copied after the content update, so the domain object's revision matches the DTO its
            // content was read from.
            domainObject.RevisionId = dataTransferObject.CorrelationId;

            Contract.Ensures(domainObject != null);
            Contract.Ensures(domainObject.Id == dataTransferObject.Id);
        }

        #endregion
    }
}
