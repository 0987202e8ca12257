using System;
using System.Reflection;
using System.Text;
using log4net;
using Evtenia.Management.Common.Dali;
using Evtenia.Management.DomainInfrastructure;
using Evtenia.Management.Protocol;
using Evtenia.Management.Protocol.Parser;
using Evtenia.Management.Sddma;
using Evtenia.Management.Utils;

namespace Evtenia.Management.Services.Sddma
{
    /// <summary>
    /// Assembles domain objects to/from data transfer objects.
    /// </summary>
    internal sealed class SchedulePolicyAssembler : ISchedulePolicyAssembler
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(SchedulePolicyAssembler));

        private SddmaScribe<policy> policyScribe;

        private readonly IServerRepository serverRepository;
        private readonly SchedulePolicyObjectUpdater objectUpdater;

        /// <param name="serverRepository">never null</param>
        public SchedulePolicyAssembler(IServerRepository serverRepository)
        {
            Contract.Requires(serverRepository != null);

            policyScribe = new SddmaScribe<policy>(Encoding.Unicode);

            this.serverRepository = serverRepository;
            objectUpdater = new SchedulePolicyObjectUpdater();
        }

        /// <summary>
        /// Creates a new domain object based on the data from a data transfer object.
        /// </summary>
        /// <exception cref="GeneralException"/>
        public SchedulePolicy CreateDomainObject(IComputerBasedPolicyDto dataTransferObject)
        {
            Contract.Requires(dataTransferObject != null);
            Contract.Requires(dataTransferObject.Type == (int)PolicyType.UpdateManagerSchedule);
            Contract.Requires(!string.IsNullOrEmpty(dataTransferObject.Name));
            Contract.Requires(!string.IsNullOrEmpty(dataTransferObject.ContentXml));

            // The DTO name is used as the identity tag of the owning server, so a schedule
            // policy's name must match a server known to the repository.
            IServer parentServer = serverRepository.GetByIdentityTag(dataTransferObject.Name);
            Contract.Assert(parentServer != null);

            SchedulePolicy newPolicy = new SchedulePolicy(parentServer);
            // The id is set before UpdateDomainObject runs, because that method requires the
            // domain object and DTO ids to match.
            DomainObjectHelper.SetObjectId(newPolicy, dataTransferObject.Id);
            newPolicy.IdentityTag = dataTransferObject.IdentityTag;
			
			UpdateDomainObject(dataTransferObject, newPolicy);

            Contract.Ensures(newPolicy != null);
            Contract.Ensures(newPolicy.Id == dataTransferObject.Id);

            return newPolicy;
        }

        /// <summary>
        /// Updates an existing data transfer object based on data from a domain object.
        /// This updates all values including system values, and is used on create (insert) and
        /// save (update) operations to persistence layer.
        /// </summary>
        /// <remarks>
        /// Note, policies are "files" so there is no policy type specific data to persist here, unless
        /// global settings are to be saved to a separate database table.
        /// </remarks>
        public void UpdateDataTransferObject(SchedulePolicy domainObject, IComputerBasedPolicyDto dataTransferObject)
        {
            Contract.Requires(dataTransferObject != null);
            Contract.Requires(domainObject != null);

            // Get actual policy configuration data
            ScheduleConfiguration configData = new ScheduleConfiguration();

            Contract.Assert(objectUpdater != null);
            // The configuration block is filled from the domain object first, then wrapped as the
            // single item of an "sddm" policy.
            objectUpdater.UpdateDataFromObject(configData, domainObject);


            // Update the policy with the configuration
            policy p = new policy();

            p.Comp = null;
            // This type string must stay "sddm": UpdateDomainObject rejects any stored XML with a
            // different type.
            p.type = "sddm";
            p.Items = new object[] { configData };

            dataTransferObject.Name = domainObject.Name;
            dataTransferObject.IdentityTag = domainObject.IdentityTag;
            dataTransferObject.Type = (int)PolicyType.UpdateManagerSchedule;
            // The whole policy is stored as XML in the content column; reading it back needs the
            // same scribe and encoding.
            dataTransferObject.ContentXml = policyScribe.ToXml(p);

            // revision id is a correlation id in mcs
            dataTransferObject.CorrelationId = domainObject.RevisionId;
        }

        /// <summary>
        /// Gets data from a data transfer object and updates a new or existing domain object.
        /// </summary>
        /// <exception cref="GeneralException">Thrown if the policy XML cannot be read, is not of the expected
        /// type or is missing the schedule configuration block</exception>
        public void UpdateDomainObject(IComputerBasedPolicyDto dataTransferObject, SchedulePolicy domainObject)
        {
            Contract.Requires(dataTransferObject != null);
            Contract.Requires(dataTransferObject.Type == (int)PolicyType.UpdateManagerSchedule);
            Contract.Requires(domainObject != null);
            Contract.Requires(domainObject.Id == dataTransferObject.Id);
            Contract.Requires(!string.IsNullOrEmpty(dataTransferObject.Name));
            Contract.Requires(dataTransferObject.Name == domainObject.Name);
            Contract.Requires(!string.IsNullOrEmpty(dataTransferObject.ContentXml));

            // Get the policy
            policy p = null;

            try
            {
                // Only InvalidOperationException is turned into a GeneralException, with the
                // policy id logged; other exceptions from parsing propagate unchanged.
                p = policyScribe.FromXml(dataTransferObject.ContentXml);
            }
            catch (InvalidOperationException ex)
            {
                log.ErrorFormat("Bad XML in database for schedule policy with id={0}.", dataTransferObject.Id);

                throw new GeneralException("Unable to create policy object from stream.", ex);
            }

            Contract.Assert(p != null);

            if (p.type != "sddm")
            {
                throw new GeneralException("Policy XML is not of type 'sddm'.");
            }

            // A null or empty item list is rejected here, before the search, so the two faults get
            // distinct messages.
            if (p.Items == null || p.Items.Length == 0)
            {
                throw new GeneralException("No sddm configuration blocks found in policy XML.");
            }

            // Loop through policy configuration block(s) to find this tab's data
            ScheduleConfiguration configData = null;

            // Only the first ScheduleConfiguration item is used; any further ones and items of
            // other types are ignored.
            foreach (object o in p.Items)
            {
                configData = o as ScheduleConfiguration;
                if (configData != null)
                {
                    break;
                }
            }

            if (configData == null)
            {
                throw new GeneralException("Missing ScheduleConfiguration block in policy XML.");
            }

            // Update the object with the data from the configuration
            Contract.Assert(configData != null);

            Contract.Assert(objectUpdater != null);
            objectUpdater.UpdateObjectFromData(domainObject, configData);

            // The stored correlation id becomes the revision id, the reverse of the mapping in
            // UpdateDataTransferObject.
            domainObject.RevisionId = dataTransferObject.CorrelationId;

            Contract.Ensures(domainObject != null);
            Contract.Ensures(domainObject.Id == dataTransferObject.Id);
        }
    }
}
