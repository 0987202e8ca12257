using System;

using Evtenia.Management.Common.Dali;
using Evtenia.Management.Data.Common.Dali;
using Evtenia.Management.DomainInfrastructure;
using Evtenia.Management.Notifications;

using Spring.Objects.Factory;

namespace Evtenia.Management.Services.Notifications
{
	/// <summary>
	/// Spring-configured service; DatabaseSessionHolder must be set before AfterPropertiesSet runs,
	/// and the DAO is only usable after that.
	/// </summary>
	internal sealed class NotificationsService :
		INotificationsService,
		IInitializingObject
	{
		private IErrorDao dao;
		private DatabaseSessionHolder databaseSessionHolder;

		public NotificationsService()
		{
		}

		/// <seealso cref="Evtenia.Management.Notifications.INotificationsService.CreateUnitOfWork"/>
		public IUnitOfWork CreateUnitOfWork()
		{
			// Fails if Spring has not injected the session holder yet.
			Contract.Assert(databaseSessionHolder != null);
			return new Evtenia.Management.Services.DomainInfrastructure.UnitOfWork(databaseSessionHolder);
		}

		/// <seealso cref="Evtenia.Management.Notifications.INotificationsService.CreateErrorRepository"/>
		public IErrorRepository CreateErrorRepository(IUnitOfWork unitOfWork)
		{
			Contract.Requires(unitOfWork != null);
			return new ErrorRepository(unitOfWork);
		}

		public void ClearOutstandingErrors(int endpointId, string entityName, string group)
		{
			Contract.Requires(!string.IsNullOrEmpty(entityName));
			Contract.Assert(dao != null);
			// A null or empty group acknowledges every error for the computer and source;
			// otherwise only errors whose entity info equals the group.
			if (String.IsNullOrEmpty(group))
				dao.AcknowledgeAllForComputerAndSource(endpointId, entityName);
			else
				dao.AcknowledgeAllForComputerAndSourceAndEntityInfo(endpointId, entityName, group);
		}		

		/// <summary>
		/// Getter and setter for session holder. This is used for making sure we always have the strict minimum set 
		/// of object dependencies. 
		/// By setting this reference in the configuration of the service in Spring the DAOs that are used have 
		/// precedence. DAO creation is done within this service.
		/// After the references to other objects are set for this service (DAOs etc) we must call AfterPropertiesSet 
		/// that will create DAOs etc with the re-used references from the session holder. The needed session holder 
		/// will create the database session that will be used. The network session is null.
		/// </summary>
		internal DatabaseSessionHolder DatabaseSessionHolder
		{
			get { return this.databaseSessionHolder; }
			set { this.databaseSessionHolder = value; }
		}

		/// <see cref="IInitializingObject.AfterPropertiesSet"/>
		public void AfterPropertiesSet()
		{
			// Create the needed DAO using the session's re-used from the surrounding application.
			Contract.Assert(databaseSessionHolder != null);
			// The DAO is built from the session holder's persist session, so this service shares
			// the surrounding application's database session.
			var daoObjectCreator = new Evtenia.Management.Data.Common.Dali.DaoObjectCreator(databaseSessionHolder.PersistSession);
			dao = daoObjectCreator.Create(typeof(IErrorDao)) as IErrorDao;
			Contract.Assert(dao != null);
		}
	}
}
