using System;
using System.Collections.Generic;
using System.Collections;
using System.Collections.ObjectModel;

using log4net;

using Evtenia.Management.Common.Dali;
using Evtenia.Management.DomainInfrastructure;
using Evtenia.Management.Utils;

using Evtenia.Management.Data.Common.Dali;

namespace Evtenia.Management.Services
{
	/// <summary>
	/// Non type specific policy repository implementation.
	/// </summary>
	public class PolicyRepository :
		IPolicyRepository
	{
		private static readonly ILog log = LogManager.GetLogger(typeof(PolicyRepository));
		private readonly IUnitOfWork unitOfWork;

		private readonly IPolicyDao dao;

		/// <summary>
		/// Initializes a new instance of the <see cref="PolicyRepository"/> class.
		/// </summary>
		/// <param name="unitOfWork">The unit of work.</param>
		/// <param name="service"></param>
		public PolicyRepository(IUnitOfWork unitOfWork, IPolicyService service)
		{
			Contract.Requires(unitOfWork != null);
			this.unitOfWork = unitOfWork;

			// Create DAO with session from unit of work and register type persister.
			TDaoFactory<IPolicyDao> daoFactory = 
				new TDaoFactory<IPolicyDao>(this.unitOfWork.DatabaseSessionHolder.PersistSession);
			this.dao = daoFactory.Create();
			Contract.Assert(this.dao != null);

			// The persister is registered here so the unit of work can write policies this
			// repository hands out; clocks tick through the given service.
			this.unitOfWork.TypePersistenceRegistrar.RegisterPersister(new PolicyPersister(this.dao, service));
		}

		/// <summary>
		/// Creates a policy object from a policy DTO.
		/// </summary>
		/// <param name="dto"></param>
		/// <returns></returns>
		private static IPolicy CreatePolicyObject(IPolicyDto dto)
		{
			Contract.Requires(dto != null);

			// Builds a generic Policy with the raw blob; content XML is not parsed here.
			Policy policy =  new Policy(dto.Name, (PolicyType)dto.Type, dto.IdentityTag, dto.CorrelationId);
			policy.Blob = dto.ContentXml;

            DomainObjectHelper.SetObjectId(policy, dto.Id);

			return policy;
		}

		#region Implementation of IRepository<Policy>

		/// <summary>
		/// Registers IDomainObject argument to be inserted to storage on call to
		/// flush on it's <see cref="Evtenia.Management.DomainInfrastructure.IUnitOfWork"/>.
		/// </summary>
		/// <param name="objArg">
		/// Domain object to be persisted.
		/// </param>
		public void Add(IPolicy objArg)
		{
			Contract.Requires(objArg != null);
			this.unitOfWork.RegisterNew(objArg);
		}

		/// <summary>
		/// Registers IDomainObject argument to be deleted from storage on call to
		/// flush on it's <see cref="Evtenia.Management.DomainInfrastructure.IUnitOfWork"/>.
		/// </summary>
		/// <param name="objArg">
		/// Domain object to be deleted.
		/// </param>
		/// <exception cref="System.InvalidOperationException">
		/// When the argument to be deleted is the default policy.
		/// </exception>
		public void Delete(IPolicy objArg)
		{
			Contract.Requires(objArg != null);

			// Prevent deletion of any default policy - the identifiers are a bit of a hack - see PolicyDao.
			// A policy type without a default has no policy to protect.
			int defaultPolicyId;
			try
			{
				defaultPolicyId = this.dao.GetDefaultPolicyId((int)objArg.PolicyType);
			}
			catch (Evtenia.Management.Dali.ObjectNotFoundException)
			{
				defaultPolicyId = 0;
			}

			if (objArg.Id == defaultPolicyId)
			{
				throw new InvalidOperationException(string.Format("Cannot delete the default policy (id {0}).", objArg.Id));
			}

			this.unitOfWork.RegisterDeleted(objArg);
		}

		/// <summary>
		/// Unregisters IDomainObject argument from being inserted, modified or removed in storage
		/// on call to flush on it's IUnitOfWork.
		/// </summary>
		/// <param name="objArg">Argument to be discarded.</param>
		public void Discard(IPolicy objArg)
		{
			Contract.Requires(objArg != null);
			this.unitOfWork.Unregister(objArg);
		}

		#endregion

		#region Implementation of IReadOnlyRepository<Policy>

		/// <summary>
		/// Gets the policy corresponding to the id argument.
		/// </summary>
		/// <param name="idArg">The id to look up the policy by.</param>
		/// <returns>
		/// An instance of policy that has id <paramref name="idArg"/>.
		/// </returns>
		/// <exception cref="ObjectNotFoundException">
		/// Thrown when no policy instance is found with that id.
		/// </exception>
		public IPolicy GetById(int idArg)
		{
			if (this.unitOfWork.IdentityMap.Contains<Policy>(idArg))
			{
				Policy polObject = this.unitOfWork.IdentityMap.Find<Policy>(idArg);
				Contract.Ensures(polObject != null);
				return polObject;
			}
			else
			{
				// A cache miss loads every policy of every type and scans them, so a lookup by id
				// costs a full fetch.
				foreach (IPolicy p in this.GetAll())
				{
					Contract.Assert(p != null);
					if (p.Id == idArg) return p;
				}

				// Thrown only after every policy type has been searched without a match.
				throw new Evtenia.Management.Dali.ObjectNotFoundException(string.Format("No policy found with id {0}", idArg));
			}
		}

		/// <summary>
		/// Returns all policy instances.
		/// </summary>
		/// <remarks>
		/// Accepted policies for a specific endpoint can be retrieved via
		/// <see cref="IEndpoint.GetAcceptedPolicies"/>.
		/// </remarks>
		public ReadOnlyCollection<IPolicy> GetAll()
		{
			// Get all non-deleted policies.
			List<IPolicy> output = new List<IPolicy>();
			// One DAO call per PolicyType value; adding an enum value adds a fetch.
			foreach (PolicyType pt in Enum.GetValues(typeof(PolicyType)))
			{
				foreach (IPolicyDto dto in this.dao.FetchAllByType((int)pt))
				{
					Contract.Assert(dto != null);

					IPolicy polObject = null;
					// Tracked instances are reused so callers see uncommitted edits and no
					// duplicate objects per id.
					if (this.unitOfWork.IdentityMap.Contains<Policy>(dto.Id))
					{
						polObject = this.unitOfWork.IdentityMap.Find<Policy>(dto.Id);
					}
					else
					{
						polObject = CreatePolicyObject(dto);
						Contract.Assert(polObject != null);
						// New objects are registered clean so they are written only if later
						// changed.
						this.unitOfWork.RegisterClean(polObject);
					}

					output.Add(polObject);
				}
			}

			return output.AsReadOnly();
		}
		#endregion

		#region Implementation of IPolicyRepository

		/// <summary>
		/// Returns an enumerable of all policies. Enumerates <see cref="Policy"/> but items are <see cref="object"/>;
		/// useful when enumerating across non-generic enumerable collections.</summary>
		/// <remarks>
		/// Policy type is selectable at runtime using the <see cref="IPolicy.PolicyType"/> property.
		/// 
		/// Accepted policies for a specific endpoint can be accessed via
		/// <see cref="IEndpoint.GetAcceptedPolicies"/>.
		/// </remarks>
		/// <returns>
		/// An enumerable of all policies.
		/// </returns>
		public IEnumerable GetAllPolicies()
		{
			foreach (IPolicy policy in this.GetAll())
			{
				Contract.Ensures(policy != null);
				yield return policy;
			}
		}
		#endregion

		#region Implementation of IPolicyRepository<IPolicy>
		/// <summary>
		/// Gets the policy corresponding to the identity tag argument.
		/// </summary>
		/// <param name="identityTagArg">The identifier tag to look up the policy by.</param>
		/// <returns>
		/// An instance of policy that has identity tag <paramref name="identityTagArg"/>.
		/// </returns>
		/// <exception cref="ObjectNotFoundException">
		/// Thrown when no policy instance is found with that identity tag.
		/// </exception>
		public IPolicy GetByIdentityTag(string identityTagArg)
		{
			Contract.Assert(!string.IsNullOrEmpty(identityTagArg));
			// Tracked policies are searched first so a pending tag change in this unit of work
			// takes precedence.
			foreach (IPolicy pol in unitOfWork.IdentityMap.FindAll<Policy>())
			{
				Contract.Assert(pol != null);
				if (pol.IdentityTag == identityTagArg)
					return pol;
			}

			IPolicyDto polDto = this.dao.FetchByIdentityTag(identityTagArg);
			// A tag not found in storage fails this assertion rather than returning null.
			Contract.Assert(polDto != null);

			IPolicy polObject = PolicyRepository.CreatePolicyObject(polDto);
			this.unitOfWork.RegisterClean(polObject);
			Contract.Ensures(polObject != null);
			return polObject;
		}

		#endregion
		#region Implementation of IPolicyRepository

		/// <summary>
		/// Gets the policy corresponding to the name argument.
		/// </summary>
		/// <param name="nameArg">The name to look up the policy by.</param>
		/// <returns>
		/// An instance of policy that has name <paramref name="nameArg"/>.
		/// </returns>
		/// <exception cref="System.NotSupportedException">
		/// Use function GetByNameAndType instead.
		/// </exception>
		public IPolicy GetByName(string nameArg)
		{
			// Always throws, because names are only unique together with a policy type.
			throw new NotSupportedException("The method or operation is not supported. Call GetByNameAndType instead.");
		}

		/// <summary>
		/// Gets the policy corresponding to the policy type and name arguments.
		/// </summary>
		/// <param name="policyTypeArg">The policy type of policy to look for.</param>
		/// <param name="nameArg">The name of policy to look for.</param>
		/// <returns>
		/// An instance of policy that has policy type <paramref name="policyTypeArg"/> and 
		/// name <paramref name="nameArg"/>.
		/// </returns>
		/// <exception cref="System.ArgumentException">
		/// The policy type is not a valid enum element.
		/// </exception>
		/// <exception cref="ObjectNotFoundException">
		/// Thrown when no policy is found with that id.
		/// </exception>
		public IPolicy GetByTypeAndName(PolicyType policyTypeArg, string nameArg)
		{
			Contract.Requires(!string.IsNullOrEmpty(nameArg));
			// Names are compared case-sensitively against tracked policies before storage is
			// queried.
			foreach (IPolicy pol in unitOfWork.IdentityMap.FindAll<Policy>())
			{
				Contract.Assert(pol != null);
				if (pol.Name == nameArg && pol.PolicyType == policyTypeArg)
					return pol;
			}

			IPolicyDto polDto = this.dao.FetchByTypeAndName((int)policyTypeArg, nameArg);
			Contract.Assert(polDto != null);

			IPolicy polObject = PolicyRepository.CreatePolicyObject(polDto);
			unitOfWork.RegisterClean(polObject);
			Contract.Ensures(polObject != null);
			return polObject;
		}

		#endregion
	}
}
