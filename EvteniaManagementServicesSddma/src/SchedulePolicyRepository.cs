/*
 * Loads schedule policies through a unit of work, checking its identity map before asking the data
 * access object, and registers each loaded policy as clean so that later lookups return the same
 * instance. The constructor builds a server repository, an assembler that turns data transfer
 * objects into policies, and a policy data access object on the unit of work's persist session. It
 * then registers a persister that shares the same assembler and data access object, so the unit of
 * work's inserts, updates and deletes of policies go through them. Add, Delete and Discard only
 * register or unregister objects with the unit of work.
 */
using System;
using Evtenia.Management.Common.Dali;
using Evtenia.Management.Dali;
using Evtenia.Management.Data.Common.Dali;
using Evtenia.Management.DomainInfrastructure;
using Evtenia.Management.Sddma;
using log4net;

namespace Evtenia.Management.Services.Sddma
{

    /// <summary>
    ///   A <see cref="ISchedulePolicyRepository"/> implementation.
    /// </summary>
    internal sealed class SchedulePolicyRepository : ISchedulePolicyRepository
    {
        /// <summary>
        ///   Logging subsystem.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof (SchedulePolicyRepository));

        private IUnitOfWork unitOfWork;

        private readonly IComputerBasedPolicyDao dao;
        private readonly ISchedulePolicyAssembler assembler;
        private readonly IServerRepository serverRepository;

        public SchedulePolicyRepository(IUnitOfWork unitOfWork, ISddmaService service)
        {
            Contract.Requires(unitOfWork != null);
            Contract.Requires(service != null);

            this.unitOfWork = unitOfWork;

            // The server repository shares this unit of work and is handed to the assembler, so it
            // must exist before the assembler is built.
            this.serverRepository = service.CreateServerRepository(unitOfWork);
            Contract.Assert(serverRepository != null);

            this.assembler = new SchedulePolicyAssembler(serverRepository);

            TDaoFactory<IComputerBasedPolicyDao> factory =
                new TDaoFactory<IComputerBasedPolicyDao>(this.unitOfWork.DatabaseSessionHolder.PersistSession);

            this.dao = factory.Create();
            Contract.Assert(dao != null);

            // Registering here means the unit of work knows how to persist SchedulePolicy objects
            // as soon as this repository exists.
            this.unitOfWork.TypePersistenceRegistrar.RegisterPersister(
                new SchedulePolicyPersister(assembler, dao, service));
        }

        #region ISchedulePolicyRepository Members

        /// <seealso cref="ISchedulePolicyRepository.GetById"/>
        public ISchedulePolicy GetById(int id)
        {
            // first, try in the map.. If this works, we don't have to go to the database, nor need to clone the domain object!
            if (unitOfWork.IdentityMap.Contains<SchedulePolicy>(id))
            {
                // Returning the mapped instance keeps one object per id in the unit of work, so
                // changes made through other references are not lost.
                SchedulePolicy policy = unitOfWork.IdentityMap.Find<SchedulePolicy>(id);
                Contract.Ensures(policy != null);
                return policy;
            }

            // retrieve from the database.
            IComputerBasedPolicyDto dto = dao.GetById(id);
            Contract.Assert(dto != null);

            // After the clean registration below, a second call with the same id is served from
            // the identity map.
            SchedulePolicy domain = assembler.CreateDomainObject(dto);
            Contract.Assert(domain != null);

            // register the clean object with the unit of work, to *assume control*
            unitOfWork.RegisterClean(domain);

            Contract.Ensures(domain != null);
            return domain;
        }

        public ISchedulePolicy GetByName(string policyName)
        {
            // The identity map is scanned linearly and the first policy whose name matches wins;
            // the database is only queried on a miss.
            Contract.Assert(string.IsNullOrEmpty(policyName) == false);		

            // see if it's already in the identitymap
            foreach (SchedulePolicy item in unitOfWork.IdentityMap.FindAll<SchedulePolicy>())
            {
                Contract.Assert(item != null);		
                // The == comparison is exact and case-sensitive, so "Alpha" does not match
                // "alpha".
                if (item.Name == policyName)
                    return item;
            }

            // The query is restricted to the UpdateManagerSchedule policy type, so a policy of
            // another type with the same name is not returned.
            IComputerBasedPolicyDto dto = dao.FetchByTypeAndName((int)PolicyType.UpdateManagerSchedule, policyName);
            Contract.Assert(dto != null);

            SchedulePolicy policy = assembler.CreateDomainObject(dto);
            Contract.Assert(policy != null);
                
            unitOfWork.RegisterClean(policy);
            Contract.Ensures(policy != null);

            return policy;
        }

        public ISchedulePolicy GetByIdentityTag(string identityTag)
        {
            Contract.Assert(string.IsNullOrEmpty(identityTag) == false);

            // see if it's already in the identitymap
            foreach (SchedulePolicy item in unitOfWork.IdentityMap.FindAll<SchedulePolicy>())
            {
                Contract.Assert(item != null);
                if (item.IdentityTag == identityTag)
                    return item;
            }

            IComputerBasedPolicyDto dto = dao.FetchByIdentityTag(identityTag);
            Contract.Assert(dto != null);

            SchedulePolicy policy = assembler.CreateDomainObject(dto);
            Contract.Assert(policy != null);

            unitOfWork.RegisterClean(policy);
            Contract.Ensures(policy != null);

            return policy;
        }

        public ISchedulePolicy GetByServer(IServer server)
        {
            Contract.Requires(server != null);
            Contract.Requires(string.IsNullOrEmpty(server.IdentityTag) == false);

            ISchedulePolicy policy = null;

            try
            {
                // The server's identity tag is used as the policy name.
                policy = GetByName(server.IdentityTag);
            }
            catch (ObjectNotFoundException)
            {
                // there is no object with that name in the database.. return the default.
                log.WarnFormat("GetByName for {0} didn't work. Returning default policy.",
                               server.IdentityTag);

                // Example: a server whose tag matches no stored policy name makes the lookup throw
                // ObjectNotFoundException, so a default policy is created here. Exceptions of
                // other types propagate to the caller.
                policy = SchedulePolicy.CreateDefault(server);
                Contract.Assert(policy != null);

                // The default is registered as new rather than clean, so the unit of work handles
                // it through the persister's Insert path.
                unitOfWork.RegisterNew(policy);
            }

            Contract.Ensures(policy != null);
            return policy;
        }


        public void Add(ISchedulePolicy obj)
        {
            Contract.Requires(obj != null);
            unitOfWork.RegisterNew(obj);
        }

        public void Delete(ISchedulePolicy obj)
        {
            Contract.Requires(obj != null);
            // The persister handles deletion by setting DeletedFlag on the stored record rather
            // than removing it.
            unitOfWork.RegisterDeleted(obj);
        }

        public void Discard(ISchedulePolicy obj)
        {
            Contract.Requires(obj != null);
            // Unregistering stops the unit of work from tracking or persisting this object's
            // pending changes.
            unitOfWork.Unregister(obj);
        }
        #endregion


    }

}
