/*
 * Persists one concrete Policy type through a DAO of its DTOs. Insert and Update copy the policy
 * into a DTO via the assembler, and Delete only sets the DTO's DeletedFlag. Each of the three ends
 * by ticking the Policy clock. Update also records an audit entry when a batch is given and stamps
 * a fresh correlation id.
 */
using System;
using Evtenia.Management.DomainInfrastructure;
using Evtenia.Management.Dali;
using Evtenia.Management.Common.Dali;
using Evtenia.Management.Auditing.Interfaces;

namespace Evtenia.Management.Services
{
	/// <summary>
	/// Implements the IPolicyPersister for a given policy type.
	/// </summary>
	public class TypedPolicyPersister<P, D, DTO> : IDomainObjectPersister
		where P : Policy
		where D : IDao<DTO>
		where DTO : IPolicyDto
	{
		private readonly IAssembler<P, DTO> assembler;
		private readonly D dao;		
		private IClockTicker ticker;

		/// <summary>
		/// Constructor for the TypedPolicyPersister
		/// </summary>
		/// <param name="assembler">The assembler used to convert Policy to DTO and visa versa.</param>
		/// <param name="dao">The DAO used to retrieve DTO's</param>
		/// <param name="ticker">The ticker used to increment the necessary clocks.</param>
		public TypedPolicyPersister(IAssembler<P, DTO> assembler, D dao, IClockTicker ticker)
		{
			Contract.Requires(assembler != null);
			Contract.Requires(dao != null);
			Contract.Requires(ticker != null);
			this.assembler = assembler;
			this.dao = dao;
			this.ticker = ticker;
		}

		/// <see cref"Evtenia.Management.DomainInfrastructure.IDomainObjectPersister.PersistableType"/>
		public Type PersistableType
		{
			get { return typeof(P); }
		}

		/// <see cref"Evtenia.Management.DomainInfrastructure.IDomainObjectPersister.Delete"/>
		public void Delete(IDomainObject domainObject, AuditEventBatch auditEventBatch)
		{
			Contract.Requires(domainObject != null);
			// The match must be exact: a subclass of P fails this check, because it compares
			// runtime types rather than assignability.
			Contract.Requires(domainObject.GetType().Equals(PersistableType));

			DTO dto = dao.GetById(domainObject.Id);
			Contract.Assert(dto != null);
			// Deletion is a flag on the fetched DTO; no removal call is made on the DAO.
			dto.DeletedFlag = true;
			this.ticker.Tick(ClockName.Policy);
		}

		/// <see cref"Evtenia.Management.DomainInfrastructure.IDomainObjectPersister.Insert"/>
		public void Insert(IDomainObject domainObject, AuditEventBatch auditEventBatch)
		{
			Contract.Requires(domainObject != null);
			Contract.Requires(domainObject.GetType().Equals(PersistableType));

			// A blank DTO from the DAO is filled from the policy by the assembler, in that order.
			DTO dto = dao.CreateNew();
			Contract.Assert(dto != null);
			P policy = domainObject as P;
			Contract.Assert(policy != null);
			assembler.UpdateDataTransferObject(policy, dto);
			this.ticker.Tick(ClockName.Policy);
		}

		/// <see cref"Evtenia.Management.DomainInfrastructure.IDomainObjectPersister.Update"/>
		public void Update(IDomainObject domainObject, AuditEventBatch auditEventBatch)
		{
			Contract.Requires(domainObject != null);
			Contract.Requires(domainObject.GetType().Equals(PersistableType));

			DTO dto = dao.GetById(domainObject.Id);
			Contract.Assert(dto != null);
			P policy = domainObject as P;
			Contract.Assert(policy != null);
			assembler.UpdateDataTransferObject(policy, dto);

			// Update also needs the DAO to implement IPolicyDao, so a D that only implements
			// IDao<DTO> fails this assertion.
			IPolicyDao policyDao = dao as IPolicyDao;
			Contract.Assert(policyDao != null);

			// The audit entry names the policy "Default" when its id equals the default policy id
			// for its type; otherwise it uses the policy's own name.
			bool policyIsDefaultPolicy = policyDao.GetDefaultPolicyId(dto.Type) == dto.Id;
			if (null != auditEventBatch)
			{
				auditEventBatch.Add(AuditAction.Update, AuditTargetType.DataProtectionPolicy, 
					policyIsDefaultPolicy ? "Default" : policy.Name,
					AuditParameterType.None, String.Empty, dto.Type, dto.ContentXml);
			}
			// Each update gets a new random correlation id and sets ModifiedFlag, so two updates
			// of the same policy carry different ids.
			Guid id = Guid.NewGuid();
			dto.CorrelationId = id.ToString();
			dto.ModifiedFlag = true;
			this.ticker.Tick(ClockName.Policy);
		}
	}
}
