using System;

using Evtenia.Management.Auditing.Interfaces;
using Evtenia.Management.Common.Dali;
using Evtenia.Management.DomainInfrastructure;

namespace Evtenia.Management.Services
{
	/// <summary>
	/// A type specific persister for policies. Concrete policy types are able to register one
	/// of these to persist that particular concrete policy type in a common manner.
	/// </summary>
	internal sealed class PolicyPersister :
		IDomainObjectPersister
	{
		private readonly IPolicyDao dao;
		private readonly IPolicyService service;

		/// <summary>
		/// Initializes a new instance of the <see cref="PolicyPersister"/> class.
		/// </summary>
		/// <param name="dao">
		/// The DAO instance.
		/// </param>
		/// <param name="service">
		/// A policy service instance to use when ticking clocks.
		/// </param>
		internal PolicyPersister(IPolicyDao dao, IPolicyService service)
		{
			Contract.Requires(dao != null);
			Contract.Requires(service != null);
			
			this.dao = dao;
			this.service = service;
		}


		/// <summary>
		/// Maps each policy type to its clock; any type not listed ticks the Alert clock.
		/// </summary>
		private void TickClocks(PolicyType policyType)
		{
			// Each policy type has its own clock.
			ClockName clock;
			switch (policyType)
			{
				case PolicyType.Exclusions: clock = ClockName.Exclusions;
					break;
				case PolicyType.DataControl: clock = ClockName.DataControl;
					break;
				case PolicyType.PatchManagement: clock = ClockName.Patch;
					break;
				default: clock = ClockName.Alert;
					break;
			}

			// Tick associated policy clocks.
			service.ClockTicker.Tick(clock);
		}

		#region Implementation of IDomainObjectPersister

		/// <see cref="IDomainObjectPersister.PersistableType"/>
		public Type PersistableType
		{
			get { return typeof(Policy); }
		}      

		/// <see cref="IDomainObjectPersister.Delete(IDomainObject, AuditEventBatch)"/>
		public void Delete(IDomainObject domainObject, AuditEventBatch auditEventBatch)
		{
			Contract.Requires(domainObject != null);
			// Only exact Policy instances are accepted; a subclass fails this check.
			Contract.Requires(domainObject.GetType().Equals(this.PersistableType));

			IPolicyDto policyDto = dao.GetById(domainObject.Id);
			Contract.Assert(policyDto != null);

			// Deletion is a soft delete: the row is flagged, not removed.
			policyDto.DeletedFlag = true;

			// Tick the associated policy clock.
			TickClocks((PolicyType)policyDto.Type);
		}

		/// <see cref="IDomainObjectPersister.Insert"/>
		public void Insert(IDomainObject domainObject, AuditEventBatch auditEventBatch)
		{
			Contract.Requires(domainObject != null);
			Contract.Requires(domainObject.GetType().Equals(this.PersistableType));

			IPolicyDto policyDto = dao.CreateNew();
			Contract.Assert(policyDto != null);

			// The as-cast relies on the type check above, which guarantees a Policy.
			IPolicy policy = domainObject as IPolicy;

			policyDto.Name = policy.Name;
			policyDto.Type = (int)policy.PolicyType;
			policyDto.IdentityTag = policy.IdentityTag;
			// On insert the domain object's RevisionId is kept as the correlation id.
			policyDto.CorrelationId = policy.RevisionId;
			policyDto.ContentXml = policy.Blob;

			// Tick the associated policy clock.
			TickClocks(policy.PolicyType);
		}

		/// <see cref="IDomainObjectPersister.Update(IDomainObject, AuditEventBatch)"/>
		public void Update(IDomainObject domainObject, AuditEventBatch auditEventBatch)
		{
			Contract.Requires(domainObject != null);
			Contract.Requires(domainObject.GetType().Equals(this.PersistableType));

			IPolicyDto policyDto = dao.GetById(domainObject.Id);
			Contract.Assert(policyDto != null);
			
			IPolicy policy = domainObject as IPolicy;
			
			policyDto.Name = policy.Name;
			policyDto.Type = (int)policy.PolicyType;
            policyDto.IdentityTag = policy.IdentityTag;
			// Every update stamps a fresh GUID as the correlation id, so the stored revision
			// changes even if the content did not.
			policyDto.CorrelationId = System.Guid.NewGuid().ToString();
            policyDto.ContentXml = policy.Blob;
			// The modified flag marks the row as changed for whatever reads it later.
			policyDto.ModifiedFlag = true;

			// Tick the associated policy clock.
			TickClocks(policy.PolicyType);
        }

		#endregion
	}
}
