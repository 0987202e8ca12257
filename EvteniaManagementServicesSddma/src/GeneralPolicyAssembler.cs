/*
 * Converts between GeneralPolicy domain objects and IComputerBasedPolicyDto rows whose ContentXml
 * holds a serialized policy element of type "sddm" wrapping a GeneralConfiguration block.
 * CreateDomainObject finds the owning server from the row's Name, builds the object, copies its Id
 * and IdentityTag, and then fills the rest through UpdateDomainObject. UpdateDomainObject parses
 * and checks the XML, hands the first GeneralConfiguration block to GeneralPolicyObjectUpdater and
 * copies CorrelationId into RevisionId. UpdateDataTransferObject goes the other way, and writes
 * RevisionId back as CorrelationId. One serializer and one updater are created per assembler and
 * reused by both directions.
 */
namespace Evtenia.Management.Services.Sddma
{
    using System;
    using System.Text;
    using Evtenia.Management.Dali;
    using Evtenia.Management.Protocol;
    using Evtenia.Management.Protocol.Parser;
    using Evtenia.Management.DomainInfrastructure;
    using Evtenia.Management.Common.Dali;
    using Evtenia.Management.Sddma;
    using Evtenia.Management.Utils;
    using log4net;
    using ParserGeneralConfiguration = Evtenia.Management.Protocol.Parser.GeneralConfiguration;

    /// <summary>
    /// Assembles a <see cref="GeneralPolicy"/> domain object.
    /// </summary>
    internal sealed class GeneralPolicyAssembler : IGeneralPolicyAssembler
    {
        /// <summary>
        /// Type id of a general policy in the policy table.
        /// </summary>
        internal const int GeneralPolicyTypeId = (int)Evtenia.Management.PolicyType.UpdateManagerGeneral;

        /// <summary>
        /// Written into the policy element's type attribute and required on read, so XML that this
        /// class writes always passes its own type check.
        /// </summary>
        private const string PolicyType = "sddm";

        #region Internal Logging Methods

        private static readonly ILog log = LogManager.GetLogger(typeof(GeneralPolicyAssembler));
        /// <summary>
        /// Handles both ToXml and FromXml, so stored ContentXml is read with the same encoding it
        /// was written with.
        /// </summary>
        private SddmaScribe<policy> policyScribe;
        private readonly IServerRepository serverRepository;
        private readonly GeneralPolicyObjectUpdater objectUpdater;

        #endregion

        /// <summary>
        /// Initializes a new instance of the GeneralPolicyAssembler class.
        /// </summary>
        /// <param name="serverRepository">Reference to a server repository.</param>
        public GeneralPolicyAssembler(IServerRepository serverRepository)
        {
            Contract.Requires(!Object.ReferenceEquals(serverRepository, null));

            this.policyScribe = new SddmaScribe<policy>(Encoding.Unicode);
            this.serverRepository = serverRepository;
            this.objectUpdater = new GeneralPolicyObjectUpdater();
        }

        #region IAssembler Members

        #region CreateDomainObject implementation

        /// <summary>
        /// Builds a new GeneralPolicy from a stored row. The row's Name is used as the identity tag
        /// of the owning server, so a general policy row is named after its server, and the server
        /// must be found before the object can be constructed.
        /// </summary>
        public GeneralPolicy CreateDomainObject(IComputerBasedPolicyDto dataTransferObject)
        {
            Contract.Requires(!Object.ReferenceEquals(dataTransferObject, null));
            Contract.Requires(dataTransferObject.Type == GeneralPolicyTypeId);
            Contract.Requires(!String.IsNullOrEmpty(dataTransferObject.Name));
            Contract.Requires(!String.IsNullOrEmpty(dataTransferObject.ContentXml));

            IServer policyOwner = serverRepository.GetByIdentityTag(dataTransferObject.Name);
            Contract.Assert(!Object.ReferenceEquals(policyOwner, null));

            GeneralPolicy obj = new GeneralPolicy(policyOwner);

            //Get object identity from dto and assign it to created object.
            DomainObjectHelper.SetObjectId(obj, dataTransferObject.Id);

            // Id and IdentityTag are set before the shared update runs, because UpdateDomainObject
            // requires the object's Id to equal the row's Id.
            obj.IdentityTag = dataTransferObject.IdentityTag;

            // Loading and refreshing share this path, so both parse the XML and set RevisionId the
            // same way.
            UpdateDomainObject(dataTransferObject, obj);

            Contract.Ensures(!Object.ReferenceEquals(obj, null));
            Contract.Ensures(obj.Id == dataTransferObject.Id);

            return obj;
        }

        #endregion

        #region UpdateDataTransferObject implementation

        /// <summary>
        /// Updates the policy DTO to be consistent with its general policy.
        /// </summary>
        /// <param name="domainObject">The general policy object.</param>
        /// <param name="dataTransferObject">The policy dto.</param>
        public void UpdateDataTransferObject(GeneralPolicy domainObject, IComputerBasedPolicyDto dataTransferObject)
        {
            Contract.Requires(!Object.ReferenceEquals(dataTransferObject, null));
            Contract.Requires(!Object.ReferenceEquals(domainObject, null));

            // A new configuration block is filled from the domain object and becomes the only item
            // of the policy wrapper built below.
            ParserGeneralConfiguration policy = new ParserGeneralConfiguration();

            Contract.Assert(!Object.ReferenceEquals(objectUpdater, null));

            this.objectUpdater.UpdateDataFromObject(policy, domainObject);

            Evtenia.Management.Protocol.Parser.policy parserPolicy =
            new Evtenia.Management.Protocol.Parser.policy();

            // The type and the one-element Items array meet every check UpdateDomainObject makes,
            // so a row written here can be read back.
            parserPolicy.Comp = null;
            parserPolicy.type = PolicyType;
            parserPolicy.Items = new object[] { policy };

            dataTransferObject.Name = domainObject.Name;
            dataTransferObject.IdentityTag = domainObject.IdentityTag;
            dataTransferObject.Type = GeneralPolicyTypeId;
            dataTransferObject.ContentXml = this.policyScribe.ToXml(parserPolicy);
            // RevisionId goes out as CorrelationId and UpdateDomainObject copies it back, so a
            // write followed by a read keeps the revision.
            dataTransferObject.CorrelationId = domainObject.RevisionId;
        }

        #endregion

        #region UpdateDomainObject implementation

        /// <summary>
        /// Updates the specified domain object with data from a general policy data transfer object.
        /// </summary>
        /// <param name="dataTransferObject">The data transfer object.</param>
        /// <param name="domainObject">The policy to be updated.</param>
        public void UpdateDomainObject(IComputerBasedPolicyDto dataTransferObject, GeneralPolicy domainObject)
        {
            Contract.Requires(!Object.ReferenceEquals(dataTransferObject, null));
            Contract.Requires(dataTransferObject.Type == GeneralPolicyTypeId);
            Contract.Requires(!Object.ReferenceEquals(domainObject, null));
            Contract.Requires(domainObject.Id == dataTransferObject.Id);
            Contract.Requires(!String.IsNullOrEmpty(dataTransferObject.Name));
            Contract.Requires(dataTransferObject.Name == domainObject.Name);
            Contract.Requires(!String.IsNullOrEmpty(dataTransferObject.ContentXml));

            policy p = null;

            try
            {
                // Only InvalidOperationException is caught here: it is logged with the row id and
                // rethrown as GeneralException, keeping the original as the inner exception.
                p = this.policyScribe.FromXml(dataTransferObject.ContentXml);
            }
            catch (InvalidOperationException invalidOperationException)
            {
                log.ErrorFormat("Bad XML in database for general policy with id={0}.", dataTransferObject.Id);
                throw new GeneralException("Unable to create policy object from stream.", invalidOperationException);
            }

            Contract.Assert(!Object.ReferenceEquals(p, null));

            // String equality is ordinal and case-sensitive, so a type of "SDDM" is rejected.
            if (p.type != PolicyType)
            {
                throw new GeneralException("Policy XML is not of type '" + PolicyType + "'.");
            }

            // A null Items array and an empty one are both rejected.
            if ((p.Items == null) || (p.Items.Length == 0))
            {
                throw new GeneralException("No sddm configuration blocks found in policy XML.");
            }

            ParserGeneralConfiguration generalPolicyParserObj = null;
            // Items may hold other block types. The first GeneralConfiguration wins and later ones
            // are ignored: for Items {X, GC1, GC2} the result is GC1.
            foreach (object o in p.Items)
            {
                generalPolicyParserObj = o as ParserGeneralConfiguration;
                if (generalPolicyParserObj != null)
                {
                    break;
                }
            }

            if (generalPolicyParserObj == null)
            {
                throw new GeneralException("Missing GeneralConfiguration block in policy XML.");
            }

            Contract.Assert(!Object.ReferenceEquals(generalPolicyParserObj, null));
            Contract.Assert(!Object.ReferenceEquals(objectUpdater, null));

            // Every structural check has already passed, so rejected XML throws before any field
            // of domainObject changes.
            this.objectUpdater.UpdateObjectFromData(domainObject, generalPolicyParserObj);

            // Set only after the updater returns, so if the updater throws, the revision keeps its
            // old value.
            domainObject.RevisionId = dataTransferObject.CorrelationId;

            Contract.Ensures(!Object.ReferenceEquals(domainObject, null));
            Contract.Ensures(domainObject.Id == dataTransferObject.Id);
        }

        #endregion

        #endregion
    }
}
