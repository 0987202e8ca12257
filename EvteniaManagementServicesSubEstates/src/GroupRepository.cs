/*
 * Gives callers Group objects scoped to one unit of work. Lookups by Id or identity tag first scan
 * the unit of work's identity map and return an instance already held there. Otherwise they load
 * the DTO, build a group through GroupAssembler and register it as clean. Add, Delete and Discard
 * only register or unregister the object with the unit of work.
 */
using System;
using System.Collections.ObjectModel;
using Evtenia.Management.DomainInfrastructure;
using Evtenia.Management.SubEstates;
using Evtenia.Management.SubEstates.DomainInfrastructure;
using Evtenia.Management.SubEstates.Dali;
using Evtenia.Management.Data.SubEstates;


namespace Evtenia.Management.Services.SubEstates
{
    internal sealed class GroupRepository : IGroupRepository
    {

        public GroupRepository(IUnitOfWork unitOfWork)
        {
            Contract.Requires(unitOfWork != null);
            this.unitOfWork = unitOfWork;

            // The DAO is bound to the unit of work's persist session, so loads through this
            // repository share that session.
            DaoFactory daoFactory = new DaoFactory(this.unitOfWork.DatabaseSessionHolder.PersistSession);

            this.groupDao = daoFactory.CreateGroupDao();
            Contract.Assert(groupDao != null);

            this.assembler = new GroupAssembler();

            // Registering a GroupPersister over the same DAO and assembler lets the unit of work
            // save changed groups through this repository's data access.
            this.unitOfWork.TypePersistenceRegistrar.RegisterPersister(new GroupPersister(assembler, groupDao));
        }

        public void Add(IGroup objArg)
        {
            Contract.Requires(objArg != null);
            // Nothing is written here. The object is only registered as new with the unit of work.
            this.unitOfWork.RegisterNew(objArg);
        }

        public void Delete(IGroup objArg)
        {
            Contract.Requires(objArg != null);
            this.unitOfWork.RegisterDeleted(objArg);
        }

        public void Discard(IGroup objArg)
        {
            Contract.Requires(objArg != null);
            this.unitOfWork.Unregister(objArg);
        }

        
        public IGroup GetById(int idArg)
        {
            // The scan is linear over every cached Group. A match returns the existing instance,
            // so callers in one unit of work get the same object rather than a second copy.
            foreach (var group in unitOfWork.IdentityMap.FindAll<Group>())
            {
                if (group.Id == idArg)
                {
                    return group;
                }
            }


            IGroupDto groupDto = this.groupDao.GetById(idArg);
            Contract.Assert(groupDto != null);
            var objArg = this.assembler.CreateDomainObject(groupDto);
            Contract.Assert(objArg != null);
            // RegisterClean rather than RegisterNew is used because the group was just read from
            // the store, not created.
            this.unitOfWork.RegisterClean(objArg);
            Contract.Ensures(objArg != null);
            return objArg;
        }

        public IGroup GetByIdentityTag(string identityTagArg)
        {
            foreach (var obj in unitOfWork.IdentityMap.FindAll<Group>())
            {
                // String equality here is ordinal and case-sensitive, so "Tag" and "tag" do not
                // match.
                if (obj.IdentityTag == identityTagArg)
                {
                    return obj;
                }
            }


            IGroupDto groupDto = this.groupDao.FetchByIdentityTag(identityTagArg);
            Contract.Assert(groupDto != null);
            var objArg = this.assembler.CreateDomainObject(groupDto);
            Contract.Assert(objArg != null);
            this.unitOfWork.RegisterClean(objArg);
            Contract.Ensures(objArg != null);
            return objArg;

        }

        public ReadOnlyCollection<IGroup> GetAll()
        {
            throw new NotSupportedException();
        }


        private readonly IUnitOfWork unitOfWork;
        private readonly IGroupDao groupDao;
        private readonly IGroupAssembler assembler;
    }
}
