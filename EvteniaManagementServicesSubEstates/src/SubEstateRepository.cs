/*
 * Gives a unit of work repository-style access to sub-estates: reads go through a DAO that returns
 * DTOs, an assembler turns those into domain objects, and the unit of work's identity map makes
 * sure each Id maps to one shared instance. Writes are not done here; Add, Delete and Discard only
 * record the object with the unit of work, and the persister registered at construction is what
 * the unit of work is given for sub-estates. User-based queries load the user's DTO, take its
 * sub-estates and can narrow them to those tied to a group. The result is then converted through
 * the same identity-map-aware path.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Reflection;

using log4net;

using Evtenia.Management.Data.SubEstates;
using Evtenia.Management.DomainInfrastructure;
using Evtenia.Management.SubEstates;
using Evtenia.Management.SubEstates.Dali;
using Evtenia.Management.SubEstates.DomainInfrastructure;

namespace Evtenia.Management.Services.SubEstates
{
    internal sealed class SubEstateRepository : ISubEstateRepository
    {
        #region Construction/destruction/initialisation

        /// <summary>
        /// Builds its DAO and assembler from the unit of work's persist session, so every read made
        /// by this repository uses that unit of work's database session.
        /// </summary>
        public SubEstateRepository(IUnitOfWork unitOfWork)
        {
            Contract.Requires(unitOfWork != null);

            this.unitOfWork = unitOfWork;

            IDaoFactory daoFactory = new DaoFactory(this.unitOfWork.DatabaseSessionHolder.PersistSession);
            dao = daoFactory.CreateSubEstateDao();
            Contract.Ensures(dao != null);

            // The group repository is bound to the same unit of work, so groups resolved while
            // assembling sub-estates share its identity map.
            IGroupRepository groupRepository = new GroupRepository(unitOfWork);
            assembler = new SubEstateAssembler(groupRepository, daoFactory.CreateGroupDao(), daoFactory.CreateUserDao());
            Contract.Ensures(assembler != null);

            // Registers a persister built from the same assembler and DAO, so sub-estates recorded
            // through Add or Delete have a persister known to the unit of work.
            this.unitOfWork.TypePersistenceRegistrar.RegisterPersister(new SubEstatePersister(assembler, dao));
        }

        /// <summary>
        /// Takes an already made DAO and assembler instead of deriving them from the session, but
        /// still registers a persister exactly as the public constructor does.
        /// </summary>
        internal SubEstateRepository(IUnitOfWork unitOfWork, ISubEstateDao dao, ISubEstateAssembler assembler)
        {
            Contract.Requires(unitOfWork != null);
            Contract.Requires(dao != null);
            Contract.Requires(assembler != null);

            this.unitOfWork = unitOfWork;
            this.dao = dao;
            this.assembler = assembler;

            this.unitOfWork.TypePersistenceRegistrar.RegisterPersister(new SubEstatePersister(assembler, dao));
        }

        #endregion

        #region Public-API methods

        public void Add(ISubEstate objArg)
        {
            Contract.Requires(objArg != null);

            // Only marks the object as new in the unit of work; nothing reaches the database from
            // this call.
            unitOfWork.RegisterNew(objArg);
        }

        public void Delete(ISubEstate objArg)
        {
            Contract.Requires(objArg != null);

            unitOfWork.RegisterDeleted(objArg);
        }

        public void Discard(ISubEstate objArg)
        {
            Contract.Requires(objArg != null);

            // Removes the object from the unit of work's tracking, undoing an earlier Add or
            // Delete registration.
            unitOfWork.Unregister(objArg);
        }

        public ISubEstate GetById(int idArg)
        {
            // A sub-estate already loaded in this unit of work is returned as is, so callers share
            // one instance per Id.
            if (unitOfWork.IdentityMap.Contains<SubEstate>(idArg))
            {
                return unitOfWork.IdentityMap.Find<SubEstate>(idArg);
            }

            try
            {
                ISubEstateDto subEstateDto = dao.GetById(idArg);
                Contract.Assert(subEstateDto != null);

                // A freshly assembled object is registered as clean, so later lookups of this Id
                // return it from the identity map rather than rebuilding it.
                ISubEstate subEstate = assembler.CreateDomainObject(subEstateDto);
                Contract.Assert(subEstate != null);

                unitOfWork.RegisterClean(subEstate);

                return subEstate;
            }
            catch (Dali.ObjectNotFoundException e)
            {
                log.InfoFormat("Sub-estate with id {0} was not found", idArg);
                // The DAO's not-found exception is logged at info level and rethrown as the domain
                // exception, with the original kept as the inner exception.
                throw new SubEstateNotFoundException(String.Format(CultureInfo.InvariantCulture, "Sub-estate with id {0} was not found", idArg), e);
            }
        }

        public ReadOnlyCollection<ISubEstate> GetAll()
        {
            // Every sub-estate DTO is fetched, but DTOs whose Id is already in the identity map
            // are replaced by the tracked instance during conversion.
            ICollection<ISubEstateDto> subEstateDtos = dao.FetchAll();
            Contract.Assert(subEstateDtos != null);

            ReadOnlyCollection<ISubEstate> result = ConvertDtoCollectionOfSubEstatesToCollectionOfDomainObjects(subEstateDtos);

            log.DebugFormat("GetAll sub-estates: number retrieved = {0}", result.Count);

            return result;
        }

        /// <summary>
        /// As an iterator, GetAll runs only when enumeration starts, not when this method is
        /// called.
        /// </summary>
        public IEnumerable GetAllSubEstates()
        {
            foreach (ISubEstate subEstate in GetAll())
            {
                yield return subEstate;
            }
        }

        /// <summary>
        /// Returns the collection of sub-estates that <para>userNameArg</para>, a SEC user, is a member of
        /// </summary>
        public IEnumerable GetByUser(string userNameArg)
        {
            // Because the method is an iterator, this check and the lookup run only on the first
            // MoveNext, not at the call itself.
            Contract.Requires(!String.IsNullOrEmpty(userNameArg), "User name passed to GetAllSubEstatesByUser() is null or empty");

            foreach (ISubEstate subEstate in GetAll(userNameArg, null))
            {
                yield return subEstate;
            }
        }
    
        #endregion

        #region Helpers

        /// <summary>
        /// Returns one domain object per DTO in the input order; an empty input gives an empty
        /// read-only collection.
        /// </summary>
        private ReadOnlyCollection<ISubEstate> ConvertDtoCollectionOfSubEstatesToCollectionOfDomainObjects(ICollection<ISubEstateDto> subEstateDtos)
        {
            Contract.Ensures(subEstateDtos != null);

            List<ISubEstate> result = new List<ISubEstate>(subEstateDtos.Count);
            foreach (ISubEstateDto subEstateDto in subEstateDtos)
            {
                ISubEstate subEstate;
                // An instance already tracked is reused instead of rebuilt from the DTO, so any
                // in-memory changes on it are kept and not overwritten by database values.
                if (unitOfWork.IdentityMap.Contains<SubEstate>(subEstateDto.Id))
                {
                    subEstate = unitOfWork.IdentityMap.Find<SubEstate>(subEstateDto.Id);
                }
                else
                {
                    subEstate = assembler.CreateDomainObject(subEstateDto);
                    Contract.Assert(subEstate != null);

                    unitOfWork.RegisterClean(subEstate);
                }

                result.Add(subEstate);
            }

            return result.AsReadOnly();
        }

        /// <summary>
        /// A null group means no filtering; a non-null group must be non-empty and restricts the
        /// user's sub-estates to those the group belongs to.
        /// </summary>
        private ReadOnlyCollection<ISubEstate> GetAll(string userName, string group)
        {
            Contract.Requires(!string.IsNullOrEmpty(userName), "User name passed to GetAll() is null or empty");

            if (group != null)
            {
                Contract.Requires(group.Length > 0, "If group identity tag is specified, it must not be empty");
            }

            // A separate DAO factory is built here on the same persist session, rather than
            // reusing the repository's DAO.
            IDaoFactory daoFactory = new DaoFactory(unitOfWork.DatabaseSessionHolder.PersistSession);

            IUserDao userDao = daoFactory.CreateUserDao();
            Contract.Ensures(userDao != null);

            try
            {
                IUserDto userDto = userDao.FetchByName(userName);
                Contract.Ensures(userDto != null);

                // The user's sub-estates are copied into a list so the group filter can search
                // them by Id with Exists.
                List<ISubEstateDto> subEstateDtos = new List<ISubEstateDto>(userDto.SubEstates);

                if (group != null)
                {
                    ISubEstateDao subEstateDao = daoFactory.CreateSubEstateDao();
                    Contract.Ensures(subEstateDao != null);

                    List<ISubEstateDto> filteredSubEstateDtos = new List<ISubEstateDto>();
                    ISubEstateDto subEstateDtoContainingGroup;
                    // Keeps group results whose Id appears among the user's sub-estates, in the
                    // order FetchByGroup returns them; for example, user sub-estates with Ids 1, 2
                    // and 3 and group results with Ids 2 and 5 give just Id 2.
                    foreach (ISubEstateDto candidateSubEstateDtoAssociatedWithGiveGroup in subEstateDao.FetchByGroup(group))
                    {
                        subEstateDtoContainingGroup = candidateSubEstateDtoAssociatedWithGiveGroup;
                        if (subEstateDtos.Exists(match => match.Id == subEstateDtoContainingGroup.Id))
                        {
                            filteredSubEstateDtos.Add(subEstateDtoContainingGroup);
                        }
                    }

                    return ConvertDtoCollectionOfSubEstatesToCollectionOfDomainObjects(filteredSubEstateDtos);
                }
                else
                {
                    return ConvertDtoCollectionOfSubEstatesToCollectionOfDomainObjects(subEstateDtos);
                }
            }
            catch (Dali.ObjectNotFoundException)
            {
                log.DebugFormat("User with name {0} is not known to SEC", userName);

                // An unknown user name yields an empty collection rather than an exception, unlike
                // GetById.
                return new List<ISubEstate>().AsReadOnly();
            }
        }

        #endregion

        /// <summary>
        /// Returns the collection of sub-estates that <para>userNameArg</para>, a SEC user, is a member of
        /// and that contain <para>groupIdentityTag</para> as one of their groups.
        /// </summary>
        public IEnumerable GetByUserAndGroup(string userNameArg, string groupIdentityTagArg)
        {
            Contract.Requires(!String.IsNullOrEmpty(userNameArg), "User name passed to GetByUserAndGroup() is null or empty");
            Contract.Requires(!String.IsNullOrEmpty(groupIdentityTagArg), "Group identity tag passed to GetByUserAndGroup() is null or empty");

            foreach (ISubEstate subEstate in GetAll(userNameArg, groupIdentityTagArg))
            {
                yield return subEstate;
            }
        }

        private readonly IUnitOfWork unitOfWork;
        private readonly ISubEstateDao dao;
        private readonly ISubEstateAssembler assembler;

        /// <summary>
        /// The logger is named after the declaring type, found through reflection.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
