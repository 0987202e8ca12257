/*
 * Repository that loads and tracks UpdatingPolicy domain objects within one unit of work. Reads
 * look in the unit of work's identity map first. On a miss they fetch a DTO through the policy
 * DAO, build the domain object with the assembler and register it clean, so each policy id maps to
 * a single instance for the unit of work. Add, Delete and Discard only register changes, and the
 * persister built in the constructor writes them. The filtering queries are lazy iterators over
 * GetAll.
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
    internal sealed class UpdatingPolicyRepository
            : IUpdatingPolicyRepository
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(UpdatingPolicyRepository));

        private readonly IUnitOfWork unitOfWork;
        private readonly IPolicyDao dao;
        private readonly IUpdatingPolicyAssembler assembler;
		
        /// <summary>
        /// The DAO is created on the unit of work's persist session and shared by these reads and
        /// the persister, which is registered so the unit of work can persist UpdatingPolicy
        /// objects.
        /// </summary>
        public UpdatingPolicyRepository(IUnitOfWork unitOfWork, ISddmaService service)
        {
            Contract.Requires(unitOfWork != null);
            this.unitOfWork = unitOfWork;

            ILocationRepository locationRepository = service.CreateLocationRepository(unitOfWork);
            ISubscriptionPolicyRepository subscriptionPolicyRepository = service.CreateSubscriptionPolicyRepository(unitOfWork);
            assembler = new UpdatingPolicyAssembler(locationRepository, subscriptionPolicyRepository);

            TDaoFactory<IPolicyDao> factory = new TDaoFactory<IPolicyDao>(this.unitOfWork.DatabaseSessionHolder.PersistSession);
            this.dao = factory.Create();
            Contract.Assert(dao != null);

            UpdatingPolicyPersister persister = new UpdatingPolicyPersister(assembler, dao, service);
            this.unitOfWork.TypePersistenceRegistrar.RegisterPersister(persister);
        }

        /// <summary>
        /// No row is written here; the persister's Insert creates it.
        /// </summary>
        public void Add(IUpdatingPolicy obj)
        {
            Contract.Requires(obj != null);
            unitOfWork.RegisterNew(obj);
        }

        public void Delete(IUpdatingPolicy obj)
        {
            Contract.Requires(obj != null);
            // The default policy for the object's own type, matched by id, cannot be deleted; the
            // check happens at registration, before anything is persisted.
            if (obj.Id == dao.GetDefaultPolicyId((int)obj.PolicyType))
            {
                throw new InvalidOperationException(
                    string.Format("Cannot delete the default updating policy (id {0}).", obj.Id));
            }
            unitOfWork.RegisterDeleted(obj);
        }

        public void Discard(IUpdatingPolicy obj)
        {
            Contract.Requires(obj != null);
            unitOfWork.Unregister(obj);
        }

        public IUpdatingPolicy GetById(int id)
        {			
            // Returning the mapped instance keeps in-memory changes, whereas reloading from the
            // DAO would create a second object for the same id.
            if (unitOfWork.IdentityMap.Contains<UpdatingPolicy>(id))
            {
                UpdatingPolicy updatingPolicy = unitOfWork.IdentityMap.Find<UpdatingPolicy>(id);
                Contract.Ensures(updatingPolicy != null);
                return updatingPolicy;
            }

            IPolicyDto dto = dao.GetById(id);
            Contract.Assert(dto != null);

            UpdatingPolicy obj = assembler.CreateDomainObject(dto);
            Contract.Assert(obj != null);

            // Registered clean so later lookups find this instance in the identity map.
            unitOfWork.RegisterClean(obj);

            Contract.Ensures(obj != null);
            return obj;
        }

        public IUpdatingPolicy GetByName(string name)
        {
            Contract.Assert(!string.IsNullOrEmpty(name));

     	    // Scanning the map first also finds policies added in this unit of work but not yet
     	    // stored; the scan is linear over all mapped policies.
     	    IEnumerable<IUpdatingPolicy> policies = unitOfWork.IdentityMap.FindAll<UpdatingPolicy>();
            foreach (IUpdatingPolicy policy in policies)
            {
                Contract.Assert(policy != null);
                if (policy.Name == name) return policy;
            }

            // The DAO lookup is limited to ComputerUpdating policies with this exact name.
            IPolicyDto dto = dao.FetchByTypeAndName((int)PolicyType.ComputerUpdating, name);
            Contract.Assert(dto != null);

            UpdatingPolicy obj = assembler.CreateDomainObject(dto);
            Contract.Assert(obj != null);

            unitOfWork.RegisterClean(obj);

        	Contract.Ensures(obj != null);
            return obj;
        }

        public IUpdatingPolicy GetByIdentityTag(string identityTag)
        {
            Contract.Assert(!string.IsNullOrEmpty(identityTag));

			IEnumerable<IUpdatingPolicy> policies = unitOfWork.IdentityMap.FindAll<UpdatingPolicy>();
        	foreach (IUpdatingPolicy policy in policies)
        	{
        		Contract.Assert(policy != null);
                if (policy.IdentityTag == identityTag) return policy;
        	}

            IPolicyDto dto = dao.FetchByIdentityTag(identityTag);
            Contract.Assert(dto != null);

            UpdatingPolicy obj = assembler.CreateDomainObject(dto);
            Contract.Assert(obj != null);

            unitOfWork.RegisterClean(obj);

        	Contract.Ensures(obj != null);
            return obj;
        }

        public IUpdatingPolicy GetDefault()
        {
            // The default id comes from the DAO for ComputerUpdating policies and is then resolved
            // through GetById, so a mapped instance wins.
            int defaultPolicyId = dao.GetDefaultPolicyId((int)PolicyType.ComputerUpdating);
            return GetById(defaultPolicyId);
        }

		/// <summary>
		/// Uses a foreach loop for error isolation.
		/// </summary>
		/// <returns>never null</returns>
        public IEnumerable GetAllUpdatingPolicies()
		{
		    // As an iterator, nothing runs until the caller enumerates; GetAll then loads the full
		    // list once, and policies are handed out one by one.
		    foreach (IUpdatingPolicy policy in GetAll())
		    {
				Contract.Ensures(policy != null);
		        yield return policy;
		    }
		} 

		/// <summary>
		/// Uses a foreach loop for error isolation.
		/// </summary>
		public IEnumerable GetBySubscriptionPolicy(ISubscriptionPolicy subscriptionPolicy)
		{
			Contract.Requires(subscriptionPolicy != null);

			foreach (IUpdatingPolicy updatingPolicy in this.GetAll())
			{
				Contract.Assert(updatingPolicy != null);
				// Matching is by id, not reference, so a different instance of the same
				// subscription policy still matches.
				if (updatingPolicy.SubscriptionPolicy.Id == subscriptionPolicy.Id)
				{
					Contract.Ensures(updatingPolicy != null);
					yield return updatingPolicy;
				}
			}
		}

		/// <summary>
		/// Uses a foreach loop for error isolation.
		/// </summary>
		/// <param name="location">must have a valid address</param>
		public IEnumerable GetByLocation(ILocation location, bool checkPrimaryUpdateLocationOnly)
		{
			Contract.Requires(location != null);

			foreach (IUpdatingPolicy updatingPolicy in this.GetAll())
			{
				Contract.Assert(updatingPolicy != null);
				foreach (IUpdateLocation updateLocation in updatingPolicy.UpdateLocations.Locations)
				{
					Contract.Assert(updateLocation != null);
					Contract.Assert(updateLocation.LocationSpecification != null);
					Contract.Assert(updateLocation.LocationSpecification.Location != null);

					if (updateLocation.LocationSpecification.Location.HasSameAddress(location))
					{
						Contract.Ensures(updatingPolicy != null);
						yield return updatingPolicy;
					}
					// With checkPrimaryUpdateLocationOnly the loop stops after the first update
					// location, whether it matched or not. For locations [A, B] and a location at
					// B's address, the policy is returned only when the flag is false.
					if (checkPrimaryUpdateLocationOnly) break;
				}
			}
		}
		
		public ReadOnlyCollection<IUpdatingPolicy> GetAll()
		{
			ICollection<IPolicyDto> dtoColl = dao.FetchAllByType((int) PolicyType.ComputerUpdating);
			Contract.Assert(dtoColl != null);

			List<IUpdatingPolicy> policyList = new List<IUpdatingPolicy>(dtoColl.Count);

            foreach (IPolicyDto dto in dtoColl)
            {
				Contract.Assert(dto != null);

				UpdatingPolicy policy = null;
                // Mapped instances are reused so unsaved edits win over the database row.
                if (unitOfWork.IdentityMap.Contains<UpdatingPolicy>(dto.Id))
                {
                    policy = unitOfWork.IdentityMap.Find<UpdatingPolicy>(dto.Id);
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
			foreach (UpdatingPolicy policy in unitOfWork.IdentityMap.FindAll<UpdatingPolicy>())
			{
				Contract.Assert(policy != null);
				// List.Contains relies on equality, so instances already added from DAO rows are
				// skipped. Only map entries with no row, such as newly added ones, are appended
				// after the DAO results.
				if (!policyList.Contains(policy))
				{
					policyList.Add(policy);
				}
			}
            
			// A new list is built on each call, so callers get a snapshot wrapped read-only.
			return policyList.AsReadOnly();
        }
    }
}
