namespace Evtenia.Management.Services.Sddma
{
    using System;
    using System.Globalization;
    using Evtenia.Management;
    using Evtenia.Management.DomainInfrastructure;
    using Evtenia.Management.Protocol;
    using Evtenia.Management.Protocol.Parser;
    using Evtenia.Management.Sddma;
    using Evtenia.Management.Utils;
    using log4net;
    using SubscriptionPolicy = Evtenia.Management.Sddma.SubscriptionPolicy;

    /// <summary>
    /// Assembles SubscriptionPolicy between its domain and data representations.
    /// </summary>
    internal sealed class SubscriptionPolicyAssembler : ISubscriptionPolicyAssembler
    {
        /// <summary>
        /// Logging object.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(SubscriptionPolicyAssembler));
        /// <summary>
        /// Object used to parse SDDMA XML.
        /// </summary>
        private readonly SddmaScribe<policy> policyScribe;
        /// <summary>
        /// Object used to update domain objects.
        /// </summary>
        private readonly SubscriptionPolicyObjectUpdater objectUpdater;
        /// <summary>
        /// Initializes a new instance of the <see cref="SubscriptionPolicyAssembler"/> class.
        /// </summary>
        public SubscriptionPolicyAssembler()
        {
            // Stored policy XML is read and written as Unicode, so GetParsedPolicy expects content
            // produced by UpdateDataTransferObject.
            this.policyScribe = new SddmaScribe<policy>(System.Text.Encoding.Unicode);
            this.objectUpdater = new SubscriptionPolicyObjectUpdater();
        }
        /// <summary>
        /// Creates a domain object.
        /// </summary>
        /// <param name="dataTransferObject">Data transfer object.</param>
        /// <returns>The subscription policy information stored by the data transfer object.</returns>
        public SubscriptionPolicy CreateDomainObject(Management.Common.Dali.IPolicyDto dataTransferObject)
        {
            Contract.Requires(dataTransferObject != null);
            Contract.Requires(!string.IsNullOrEmpty(dataTransferObject.Name));
            SubscriptionPolicy domainObject = null;

            // Parse the policy XML held by the data transfer object.
            Management.Protocol.Parser.SubscriptionPolicy subscriptionPolicy = this.GetParsedPolicy(dataTransferObject);

            // Create an object with the required looked-up arguments.
            domainObject = new SubscriptionPolicy(dataTransferObject.Name, subscriptionPolicy.shortTag);

            // Set the unique ID assigned to this object by the database.
            DomainObjectHelper.SetObjectId(domainObject, dataTransferObject.Id);
            // Only the name, the short tag, the database Id and the identity tag are set here;
            // every other property comes from the object updater below.
            domainObject.IdentityTag = dataTransferObject.IdentityTag;

            // Use the object updater to correct everything namely, all the EXTRA properties.
            // Everything that is not set in the constructors will surely be updated here.
            this.objectUpdater.UpdateObjectFromData(domainObject, subscriptionPolicy);

            // Update the revision.
            domainObject.RevisionId = dataTransferObject.CorrelationId;
            Contract.Ensures(domainObject != null);
            Contract.Ensures(domainObject.Id == dataTransferObject.Id);

            return domainObject;
        }
        /// <summary>
        /// Updates a data transfer object from its domain object.
        /// </summary>
        /// <param name="domainObject">The domain object.</param>
        /// <param name="dataTransferObject">The data transfer object.</param>
        public void UpdateDataTransferObject(SubscriptionPolicy domainObject, Management.Common.Dali.IPolicyDto dataTransferObject)
        {
            Contract.Requires(dataTransferObject != null);
            Contract.Requires(domainObject != null);
            Management.Protocol.Parser.SubscriptionPolicy subscriptionPolicy = new Management.Protocol.Parser.SubscriptionPolicy();
            this.objectUpdater.UpdateDataFromObject(subscriptionPolicy, domainObject);
            policy updatePolicy = new policy();
            // The policy is wrapped with type "SubscriptionPolicy" and a single item, which is the
            // shape GetParsedPolicy requires when reading it back.
            updatePolicy.Comp = null;
            updatePolicy.type = "SubscriptionPolicy";
            updatePolicy.Items = new object[] { subscriptionPolicy };

            // IPolicyDto properties.
            dataTransferObject.Name = domainObject.Name;
            dataTransferObject.IdentityTag = domainObject.IdentityTag;
            dataTransferObject.Type = (int)PolicyType.ComputerSubscription;
            dataTransferObject.ContentXml = this.policyScribe.ToXml(updatePolicy);
            // RevisionId round-trips through CorrelationId, as in CreateDomainObject.
            dataTransferObject.CorrelationId = domainObject.RevisionId;
        }
        /// <summary>
        /// Updates a domain object from a data transfer object.
        /// </summary>
        /// <param name="dataTransferObject">The data transfer object.</param>
        /// <param name="domainObject">The domain object.</param>
        public void UpdateDomainObject(Management.Common.Dali.IPolicyDto dataTransferObject, SubscriptionPolicy domainObject)
        {
            Contract.Requires(dataTransferObject != null);
            Contract.Requires(dataTransferObject.Type == (int)PolicyType.ComputerSubscription);
            Contract.Requires(domainObject != null);
            Contract.Requires(domainObject.Id == dataTransferObject.Id);
            Contract.Requires(!string.IsNullOrEmpty(dataTransferObject.Name));
            Contract.Requires(dataTransferObject.Name == domainObject.Name);
            Contract.Requires(!string.IsNullOrEmpty(dataTransferObject.ContentXml));
            // Name and Id are not changed here; the preconditions require them to already match.
            Management.Protocol.Parser.SubscriptionPolicy parsedPolicy = this.GetParsedPolicy(dataTransferObject);
            this.objectUpdater.UpdateObjectFromData(domainObject, parsedPolicy);
            domainObject.RevisionId = dataTransferObject.CorrelationId;
            Contract.Ensures(domainObject != null);
            Contract.Ensures(domainObject.Id == dataTransferObject.Id);
        }
        /// <summary>
        /// Parses the serialized policy XML of a data transfer object into a
        /// <see cref="Management.Protocol.Parser.SubscriptionPolicy"/> infoset object.
        /// </summary>
        /// <param name="dataTransferObject">
        /// A data-transfer object whose content must be an XML document in the SDDMA format.
        /// </param>
        /// <returns>Top level object from the policy content.</returns>
        private Management.Protocol.Parser.SubscriptionPolicy GetParsedPolicy(
            Management.Common.Dali.IPolicyDto dataTransferObject)
        {
            policy policy = null;
            try
            {
                policy = this.policyScribe.FromXml(dataTransferObject.ContentXml);
            }
            catch (InvalidOperationException ioe)
            {
                log.ErrorFormat("Bad XML in database for subscription policy with id={0}.", dataTransferObject.Id);
                throw new GeneralException("Unable to create policy object from stream.", ioe);
            }

            Contract.Assert(policy != null);
            // The type check compares exactly and is case-sensitive.
            if (policy.type != "SubscriptionPolicy")
            {
                throw new GeneralException(
                    string.Format(
                    CultureInfo.InvariantCulture,
                    "Policy XML is not of type '{0}'.",
                    "SubscriptionPolicy"));
            }

            // We expect only one of these blocks in the SDDMA data.  Still use
            // a loop.
            if (policy.Items.GetLength(0) == 0)
            {
                throw new GeneralException("No SubscriptionPolicy blocks found policy XML.");
            }

            Management.Protocol.Parser.SubscriptionPolicy subscriptionPolicy = null;
            // The first SubscriptionPolicy item wins; items of other types are skipped, and any
            // later policy items are ignored.
            foreach (object thing in policy.Items)
            {
                subscriptionPolicy = thing as Management.Protocol.Parser.SubscriptionPolicy;
                if (subscriptionPolicy != null)
                {
                    break;
                }
            }

            if (subscriptionPolicy == null)
            {
                throw new GeneralException("Missing SubscriptionPolicy block in policy XML.");
            }

            return subscriptionPolicy;
        }
    }
}
