using System;
using System.Collections;
using System.Collections.Generic;

using Evtenia.Management.Common;
using Evtenia.Management.Common.Dali;
using Evtenia.Management.DomainInfrastructure;
using Evtenia.Management.Notifications;

namespace Evtenia.Management.Services.Notifications
{
	/// <summary>
	/// Repository for error notifications backed by a unit of work; every object it hands out is
	/// registered with that unit of work, so flushing it persists changes.
	/// </summary>
	internal sealed class ErrorRepository :
		IErrorRepository
	{
		private readonly IUnitOfWork uow;

		private readonly IErrorDao dao;

		public ErrorRepository(IUnitOfWork uow)
		{
			Contract.Requires(uow != null);

			this.uow = uow;
			
			// Create DAO with session from unit of work and register new type persister.
			var daoObjectCreator = new Evtenia.Management.Data.Common.Dali.DaoObjectCreator(this.uow.DatabaseSessionHolder.PersistSession);
			// The DAO shares the unit of work's database session, so reads here see the same
			// connection and transaction as the flush.
			this.dao = daoObjectCreator.Create(typeof(IErrorDao)) as IErrorDao;
			Contract.Assert(this.dao != null);

			// Registering the persister in the constructor means any error added or deleted
			// through this repository can be written when the unit of work flushes.
			this.uow.TypePersistenceRegistrar.RegisterPersister(new ErrorPersister(this.dao));
		}

		/// <seealso cref="Evtenia.Management.DomainInfrastructure.IRepository&lt;IDomainObject&gt;.Add"/>
		public void Add(IError obj)
		{
			Contract.Requires(obj != null);
			uow.RegisterNew(obj);
		}

		/// <seealso cref="Evtenia.Management.DomainInfrastructure.IRepository&lt;IDomainObject&gt;.Delete"/>
		public void Delete(IError obj)
		{
			Contract.Requires(obj != null);
			uow.RegisterDeleted(obj);
		}

		/// <seealso cref="Evtenia.Management.DomainInfrastructure.IRepository&lt;IDomainObject&gt;.Discard"/>
		public void Discard(IError obj)
		{
			Contract.Requires(obj != null);
			uow.Unregister(obj);
		}

		/// <seealso cref="Evtenia.Management.Notifications.IErrorRepository.GetById"/>
		public IError GetById(int id)
		{
			// The identity map is checked first so one id always maps to one object within a unit
			// of work, keeping pending edits visible.
			var errorObj = GetCachedDomainObject(id);

			if (errorObj == null)
			{
				var errorDto = dao.GetById(id);
				// An unknown id fails this assertion rather than returning null.
				Contract.Assert(errorDto != null);
				errorObj = GetDomainObjectFromDto(errorDto);
			}

			Contract.Ensures(errorObj != null);
			return errorObj;
		}

		/// <summary>
		/// Fetches the worst error for each endpoint with a matching application and group.
		/// When group is not specified (null or zero-length) then matches on any group.
		/// Yields empty errors when no match for an endpoint is found.
		/// </summary>
		/// <param name="endpointIds">The endpoint ids.</param>
		/// <param name="application">The application.</param>
		/// <param name="group">The group.</param>
		/// <returns></returns>
		public IEnumerable GetWorstErrorForEachEndpoint(int[] endpointIds, string application, string group)
		{
			Contract.Requires(endpointIds != null);
			Contract.Requires(!string.IsNullOrEmpty(application));

			if (endpointIds.Length > 0)
			{
				// Fetch list of potentially interesting outstanding errors from storage.
				// Applications and groups will be compared on case-insensitive basis.
				// Errors are ordered by importance and then date so we can stop at the first error matching
				// application and group for each endpoint.
				var idList = new List<int>(endpointIds);
				var errors = dao.FetchLatestErrors(idList, application);

				foreach (var endpointId in endpointIds)
				{
					IErrorDto worst = null;
					foreach (var errorDto in errors)
					{
						Contract.Assert(errorDto != null);

						// If a group is specified, make sure it matches.
						if (errorDto.ComputerId == endpointId &&
							(string.IsNullOrEmpty(group) || string.Equals(group, errorDto.EntityInfo, StringComparison.OrdinalIgnoreCase)))
						{
							worst = errorDto;
							break;
						}
					}

					if (worst == null)
					{
						yield return Error.CreateEmpty(endpointId);
						continue;
					}

					// Reuses an object already tracked by the unit of work; otherwise a new one is
					// built and registered clean.
					var errorObj = GetCachedDomainObject(worst.Id) ?? GetDomainObjectFromDto(worst);
					yield return errorObj;
				}
			}
		}

		private IError GetCachedDomainObject(int id)
		{
			if (uow.IdentityMap.Contains<Error>(id))
			{
				var errorObj = uow.IdentityMap.Find<Error>(id);
				Contract.Ensures(errorObj != null);
				return errorObj;
			}

			return null;
		}

		private IError GetDomainObjectFromDto(IErrorDto errorDto)
		{
			Contract.Requires(errorDto != null);

			var errorObj = CreateDomainObject(errorDto);
			Contract.Assert(errorObj != null);
			// Registered clean so the unit of work only writes it if it is later changed or
			// deleted.
			uow.RegisterClean(errorObj);

			Contract.Ensures(errorObj != null);
			return errorObj;
		}

		private static IError CreateDomainObject(IErrorDto dto)
		{
			ITranslatable additionalInfo = null;

			if (!string.IsNullOrEmpty(dto.MessageCode))
			{
				// When a message code is present, Insert1 and Insert5 are both required: Insert1
				// is the first insert and Insert5 holds the serialized insert list.
				Contract.Assert(!string.IsNullOrEmpty(dto.Insert1));
				Contract.Assert(!string.IsNullOrEmpty(dto.Insert5));

				additionalInfo = new TranslatableEntity(dto.MessageCode, dto.Insert1);
				additionalInfo.Inserts.Deserialize(dto.Insert5);
			}
				
			var errorObj = new Error(dto.ComputerId, dto.Source, dto.EntityInfo, dto.AlertTime, dto.UserName, dto.Number, 
				additionalInfo, dto.Outstanding);
			Evtenia.Management.Utils.DomainObjectHelper.SetObjectId(errorObj, dto.Id);

			return errorObj;
		}
	}
}
