/*
 * Loads subscription policies from policy rows and keeps one in-memory instance per id through the
 * unit of work's identity map. Lookups check the map before the DAO, and an object built from a
 * row is registered clean, so later lookups in the same unit of work return it with any unsaved
 * edits. Add, Delete and Discard only register the change; the persister built in the constructor
 * does the writing. Short tags come from a counter kept in the service's system variables.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using log4net;

using Evtenia.Management.Common.Dali;
using Evtenia.Management.Dali;
using Evtenia.Management.DomainInfrastructure;
using Evtenia.Management.Sddma;
using Evtenia.Management.Data.Common.Dali;
using Evtenia.Management.Utils;

namespace Evtenia.Management.Services.Sddma
{
    /// <summary>
    /// Repository type, for use with the managed domain object layer
    /// for loading and storing domain object data.
    /// </summary>
    internal sealed class SubscriptionPolicyRepository
            : ISubscriptionPolicyRepository
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(SubscriptionPolicyRepository));

        private readonly IUnitOfWork unitOfWork;
        private readonly IPolicyDao dao;
        private readonly ISubscriptionPolicyAssembler assembler;
        private readonly ISddmaService service;
		
        /// <summary>
        /// Building the repository also registers its persister with the unit of work, so one
        /// repository must exist before the unit of work can save subscription policies.
        /// </summary>
        public SubscriptionPolicyRepository(IUnitOfWork unitOfWork, ISddmaService service)
        {
            Contract.Requires(unitOfWork != null);
            Contract.Requires(service != null);
            this.unitOfWork = unitOfWork;
            this.service = service;

            // The assembler is created here rather than injected, and the same instance goes to
            // the persister, so loading and saving use one mapping.
            assembler = new SubscriptionPolicyAssembler();

            // The DAO sits on the unit of work's persist session and is shared with the persister,
            // so reads and writes go through the same session.
            TDaoFactory<IPolicyDao> factory = new TDaoFactory<IPolicyDao>(this.unitOfWork.DatabaseSessionHolder.PersistSession);
            this.dao = factory.Create();
            Contract.Assert(dao != null);

            SubscriptionPolicyPersister persister = new SubscriptionPolicyPersister(assembler, dao, service);
            this.unitOfWork.TypePersistenceRegistrar.RegisterPersister(persister);
        }

        public void Add(ISubscriptionPolicy obj)
        {
            Contract.Requires(obj != null);
            unitOfWork.RegisterNew(obj);
        }

        public void Delete(ISubscriptionPolicy obj)
        {
            Contract.Requires(obj != null);
            // The default is looked up for the object's own policy type: if the DAO reports
            // default id 7 and obj.Id is 7, the call throws and nothing is registered.
            if (obj.Id == dao.GetDefaultPolicyId((int)obj.PolicyType))
            {
                throw new InvalidOperationException(
                    string.Format("Cannot delete the default subscription policy (id {0}).", obj.Id));
            }
            unitOfWork.RegisterDeleted(obj);
        }

        public void Discard(ISubscriptionPolicy obj)
        {
            Contract.Requires(obj != null);
            // No delete is registered here, so the object's row is not flagged by this call.
            unitOfWork.Unregister(obj);
        }

        public ISubscriptionPolicy GetById(int id)
        {			
            // Checking the identity map first keeps one instance per id, so a second GetById
            // returns the same object, including its unsaved changes.
            if (unitOfWork.IdentityMap.Contains<SubscriptionPolicy>(id))
            {
                SubscriptionPolicy subscriptionPolicy = unitOfWork.IdentityMap.Find<SubscriptionPolicy>(id);
                Contract.Ensures(subscriptionPolicy != null);
                return subscriptionPolicy;
            }

            IPolicyDto dto = dao.GetById(id);
            Contract.Assert(dto != null);

            SubscriptionPolicy obj = assembler.CreateDomainObject(dto);
            Contract.Assert(obj != null);

            unitOfWork.RegisterClean(obj);

            Contract.Ensures(obj != null);
            return obj;
        }

        public ISubscriptionPolicy GetByName(string name)
        {
            Contract.Assert(!string.IsNullOrEmpty(name));

     	    // Only objects already in the identity map are scanned, with exact, case-sensitive
     	    // name matching; a miss falls through to a DAO lookup restricted to the
     	    // ComputerSubscription type.
     	    IEnumerable<ISubscriptionPolicy> policies = unitOfWork.IdentityMap.FindAll<SubscriptionPolicy>();
            foreach (ISubscriptionPolicy policy in policies)
            {
                Contract.Assert(policy != null);
                if (policy.Name == name) return policy;
            }

            IPolicyDto dto = dao.FetchByTypeAndName((int)PolicyType.ComputerSubscription, name);
            Contract.Assert(dto != null);

            SubscriptionPolicy obj = assembler.CreateDomainObject(dto);
            Contract.Assert(obj != null);

            unitOfWork.RegisterClean(obj);

        	Contract.Ensures(obj != null);
            return obj;
        }

        public ISubscriptionPolicy GetByIdentityTag(string identityTag)
        {
            Contract.Assert(!string.IsNullOrEmpty(identityTag));

			IEnumerable<ISubscriptionPolicy> policies = unitOfWork.IdentityMap.FindAll<SubscriptionPolicy>();
        	foreach (ISubscriptionPolicy policy in policies)
        	{
        		Contract.Assert(policy != null);
                if (policy.IdentityTag == identityTag) return policy;
        	}

            // Unlike GetByName, the DAO lookup here takes no policy type.
            IPolicyDto dto = dao.FetchByIdentityTag(identityTag);
            Contract.Assert(dto != null);

            SubscriptionPolicy obj = assembler.CreateDomainObject(dto);
            Contract.Assert(obj != null);

            unitOfWork.RegisterClean(obj);

        	Contract.Ensures(obj != null);
            return obj;
        }

        public ISubscriptionPolicy GetDefault()
        {
            // The default id is looked up for the subscription type specifically, then resolved
            // through GetById so a cached instance is reused.
            int defaultPolicyId = dao.GetDefaultPolicyId((int)PolicyType.ComputerSubscription);
            return GetById(defaultPolicyId);
        }

		/// <summary>
		/// Uses a foreach loop for error isolation.
		/// </summary>
		/// <returns>never null</returns>
        public IEnumerable GetAllSubscriptionPolicies()
		{
		    // The iterator is lazy: GetAll runs only when enumeration starts and runs again for
		    // each new enumeration.
		    foreach (ISubscriptionPolicy policy in GetAll())
		    {
				Contract.Ensures(policy != null);
		        yield return policy;
		    }
		} 

		/// <summary>
		/// Takes the next short tag from the SubscriptionShortTagPrefix and SubscriptionShortTagCounter
		/// system variables, skipping any that a subscription policy already carries, and stores
		/// the advanced counter.
		/// </summary>
		public string GetNextAvailableShortTag()
		{
			ISystemEnvironment environment = service.SystemEnvironment;
			Contract.Assert(environment != null);
			string prefix = environment.GetStringValue(SystemVariableName.SubscriptionShortTagPrefix.ToString());
			int counter = environment.GetNumericValue(SystemVariableName.SubscriptionShortTagCounter.ToString());

			// Tags are gathered through GetAll, so policies added in this unit of work but not yet
			// saved also block their tags.
			List<string> usedShortTags = new List<string>();
			foreach (ISubscriptionPolicy policy in GetAll())
			{
				usedShortTags.Add(policy.ShortTag);
			}

			string shortTag;
			do
			{
				// The counter advances before the first try, so the stored value is the last tag
				// issued. Example: prefix "SP", stored counter 4, SP5 and SP6 taken; both are
				// skipped, SP7 is returned and 7 is stored. Invariant culture keeps the digits
				// independent of the current locale.
				counter++;
				shortTag = prefix + counter.ToString(System.Globalization.CultureInfo.InvariantCulture);
			}
			while (usedShortTags.Contains(shortTag));

			// The counter is saved even if the tag is never used, so two calls in a row return
			// different tags.
			environment.SetNumericValue(SystemVariableName.SubscriptionShortTagCounter.ToString(), counter);
			return shortTag;
		}

		/// <summary>
		/// Returns every subscription policy: database rows merged with identity map objects, so
		/// instances are shared with other lookups in the same unit of work.
		/// </summary>
		public ReadOnlyCollection<ISubscriptionPolicy> GetAll()
		{
			ICollection<IPolicyDto> dtoColl = dao.FetchAllByType((int) PolicyType.ComputerSubscription);
			Contract.Assert(dtoColl != null);

			List<ISubscriptionPolicy> policyList = new List<ISubscriptionPolicy>(dtoColl.Count);

            foreach (IPolicyDto dto in dtoColl)
            {
				Contract.Assert(dto != null);

				SubscriptionPolicy policy = null;
                // A row whose id is already mapped yields the mapped instance, so unsaved edits
                // take precedence over the stored row and no second object is created.
                if (unitOfWork.IdentityMap.Contains<SubscriptionPolicy>(dto.Id))
                {
                    policy = unitOfWork.IdentityMap.Find<SubscriptionPolicy>(dto.Id);
                }
                else
                {
                    policy = assembler.CreateDomainObject(dto);
                    Contract.Assert(policy != null);

                    unitOfWork.RegisterClean(policy);
                }			
 
				Contract.Assert(policy != null);
				policyList.Add(policy);
            }

			// add new inserted objects to the list, they don't return from the dao yet
			foreach (SubscriptionPolicy policy in unitOfWork.IdentityMap.FindAll<SubscriptionPolicy>())
			{
				Contract.Assert(policy != null);
				// Contains skips instances already added from rows, so each object appears once,
				// and objects not yet in the database end up after the stored ones.
				if (!policyList.Contains(policy))
				{
					policyList.Add(policy);
				}
			}
            
			// Callers cannot add or remove entries, though the policies themselves can still be
			// changed.
			return policyList.AsReadOnly();
        }
    }
}
