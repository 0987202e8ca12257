/*
 * Gives callers a single BootstrapData object per unit of work, read from the data-source entry
 * named BootstrapData or created empty when no entry is stored. The constructor builds a
 * data-source dao on the unit of work's persist session and an assembler wired to product-release
 * and location repositories from the same unit of work. It then registers a BootstrapDataPersister
 * that shares that dao and assembler. Loaded objects are registered with the unit of work as clean
 * and created ones as new, and lookups check the identity map first, so repeated calls within one
 * unit of work return the same instance.
 */
using System.Collections.ObjectModel;
using Evtenia.Management.Common.Dali;
using Evtenia.Management.Data;
using Evtenia.Management.Data.Common.Dali;
using Evtenia.Management.DomainInfrastructure;
using Evtenia.Management.Sddma;
using Evtenia.Management.Utils;

namespace Evtenia.Management.Services.Sddma
{
    internal sealed class BootstrapDataRepository : IBootstrapDataRepository
    {
        private IUnitOfWork unitOfWork;
        private DataSourceDao dao;
        private BootstrapDataAssembler assembler;

        public BootstrapDataRepository(IUnitOfWork unitOfWork, ISddmaService service)
        {
            Contract.Requires(unitOfWork != null);
            Contract.Requires(service != null);
            this.unitOfWork = unitOfWork;
            var factory = new DaoObjectCreator(this.unitOfWork.DatabaseSessionHolder.PersistSession);
            // The factory result is cast to the concrete DataSourceDao; the assertion below
            // catches a result of any other IDataSourceDao type.
            dao = factory.Create(typeof(IDataSourceDao)) as DataSourceDao;
            Contract.Assert(dao != null);
            IProductReleasesDataRepository productReleasesDataRepository = service.CreateProductReleasesDataRepository(unitOfWork);
            ILocationRepository locationRepository = service.CreateLocationRepository(unitOfWork);
            assembler = new BootstrapDataAssembler(productReleasesDataRepository, locationRepository);
            // The persister receives this repository's dao and assembler, so reads and writes of
            // BootstrapData in this unit of work use the same session objects.
            this.unitOfWork.TypePersistenceRegistrar.RegisterPersister(new BootstrapDataPersister(assembler, dao, service));
        }

        #region IBootstrapDataRepository

        public IBootstrapData GetLatest()
        {
            ReadOnlyCollection<BootstrapData> all = unitOfWork.IdentityMap.FindAll<BootstrapData>();
            Contract.Assert(!(all == null));
            // At most one BootstrapData is expected per unit of work, and the copy already in the
            // identity map is preferred over the stored entry, so a second call does not reload it
            // and drop unsaved changes.
            if (all.Count > 0)
            {
                Contract.Assert(all.Count == 1);
                BootstrapData ret = all[0];
                Contract.Ensures(ret != null);
                return ret;
            }
            BootstrapData retObj = null;
            IDataSourceEntryDto entry = null;
            if (dao.TryGetByName("BootstrapData", out entry))
            {
                Contract.Assert(entry != null);
                retObj = assembler.CreateDomainObject(entry);
                Contract.Assert(retObj != null);
                unitOfWork.RegisterClean(retObj);
            }
            else
            {
                // With nothing stored, an empty object is registered as new, which pairs with the
                // persister's Insert, the path that creates the entry when none exists.
                retObj = new BootstrapData();
                unitOfWork.RegisterNew(retObj);
            }
            Contract.Ensures(retObj != null);
            return retObj;
        }

        #endregion

        #region IRepository<IBootstrapData>

        public void Add(IBootstrapData obj)
        {
            Contract.Requires(obj != null);
            unitOfWork.RegisterNew((IDomainObject)obj);
        }

        public void Delete(IBootstrapData obj)
        {
            Contract.Assert(false, "This operation is not supported.");
            throw new System.NotImplementedException("This operation is not supported.");
        }

        public void Discard(IBootstrapData obj)
        {
            Contract.Requires(obj != null);
            unitOfWork.Unregister((IDomainObject)obj);
        }

        public ReadOnlyCollection<IBootstrapData> GetAll()
        {
            IBootstrapData latest = GetLatest();
            Contract.Assert(latest != null);
            // GetAll always returns exactly one element, because GetLatest creates an object when
            // none is stored.
            return new System.Collections.Generic.List<IBootstrapData>() { latest }.AsReadOnly();
        }

        public IBootstrapData GetById(int id)
        {
            // Unlike GetLatest, this reads by numeric id: a cached object is returned without
            // touching the dao, and a miss loads the entry by id and registers the result as
            // clean.
            if (unitOfWork.IdentityMap.Contains<BootstrapData>(id))
            {
                var ret = unitOfWork.IdentityMap.Find<BootstrapData>(id);
                Contract.Ensures(ret != null);
                return ret;
            }
            var entry = dao.GetById(id);
            Contract.Assert(entry != null);
            var retObj = assembler.CreateDomainObject(entry);
            Contract.Assert(retObj != null);
            unitOfWork.RegisterClean(retObj);
            Contract.Ensures(retObj != null);
            return retObj;
        }

        #endregion
    }
}
