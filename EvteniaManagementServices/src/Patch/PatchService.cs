/*
 * Creates units of work, patch policy repositories and new patch policies for the current user.
 * The Spring container supplies ObjectFactory, and UserSession must be set before
 * CreateUnitOfWork, which pulls a UnitOfWork object from the container and hands that user session
 * to its database session holder.
 */
using System;
using System.Diagnostics.Contracts;
using log4net;
using Spring.Objects.Factory;
using Evtenia.Management.Dali;
using Evtenia.Management.Data.Common.Dali;
using ObjectHelper = Spring.Util.ObjectUtils;

namespace Evtenia.Management.Services.Patch
{
    internal sealed class PatchService : Evtenia.Management.Patch.IPatchService, IUserSessionAware, IObjectFactoryAware
    {
        private readonly static ILog Logger = LogManager.GetLogger(typeof(PatchService));

        private DatabaseSessionHolder databaseSessionHolder;

        internal DatabaseSessionHolder DatabaseSessionHolder
        {
            get { return this.databaseSessionHolder; }
            set { this.databaseSessionHolder = value; }
        }

        private Spring.Objects.Factory.IObjectFactory objectFactory;

        public Spring.Objects.Factory.IObjectFactory ObjectFactory
        {
            get { return this.objectFactory; }
            set { this.objectFactory = value; }
        }

        public Evtenia.Management.DomainInfrastructure.IUnitOfWork CreateUnitOfWork()
        {
            Logger.Debug("PatchService::CreateUnitOfWork");

            // Reading PersistSession here creates the holder's session on first use if it does not
            // exist yet.
            Contract.Assert(this.DatabaseSessionHolder.PersistSession != null);
            Contract.Assert(this.UserSession != null);

            Evtenia.Management.DomainInfrastructure.IUnitOfWork uow = (Evtenia.Management.DomainInfrastructure.IUnitOfWork)ObjectFactory.GetObject("UnitOfWork");

            // The unit of work's session holder receives this user's session; with
            // DatabaseSessionHolder that replaces its persist session with one for the user's sub
            // estate and session id.
            uow.DatabaseSessionHolder.UserSession = this.UserSession;

            return uow;
        }

        public Evtenia.Management.Patch.IPatchPolicyRepository CreatePatchPolicyRepository(Evtenia.Management.DomainInfrastructure.IUnitOfWork unitOfWork)
        {
            Logger.Debug("PatchService::CreatePatchPolicyRepository");

            Contract.Requires(unitOfWork != null);

            // Each call builds a new repository, which registers another persister with the given
            // unit of work.
            return new PatchPolicyRepository(unitOfWork);
        }

        public Evtenia.Management.Patch.IPatchPolicy CreatePatchPolicy(string name)
        {
            Logger.Debug("PatchService::CreatePatchPolicyRepository");

            Contract.Requires(!String.IsNullOrEmpty(name));

            // The new policy is not registered anywhere; passing it to a repository's Add
            // registers it with that repository's unit of work.
            return new Evtenia.Management.Patch.PatchPolicy(name);
        }

        public Evtenia.Management.Patch.IPatchPolicy CreateDuplicatePatchPolicy(Evtenia.Management.Patch.IPatchPolicy existingPolicy, string name)
        {
            Logger.Debug("PatchService::CreateDuplicatePatchPolicy");

            throw new NotSupportedException();
        }

        #region IUserSessionAware Members

        private IUserSession userSession;
        public IUserSession UserSession
        {
            get { return this.userSession; }
            set { this.userSession = value; }
        }

        #endregion
    }
}
