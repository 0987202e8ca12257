namespace Evtenia.Management.Services.Sddma
{
    using System;

    using Common.Dali;

    using Evtenia.Management.DomainInfrastructure;

    using Evtenia.Management.Sddma;


    /// <summary>
    /// Repository for product releases data domain objects.
    /// </summary>
    internal sealed class ProductReleasesDataRepository : IProductReleasesDataRepository
    {
        private readonly IUnitOfWork unitOfWork;
        private readonly IDataSourceDao dao;
        private readonly ProductReleasesDataAssembler assembler;

        /// <summary>
        /// Creates the Product Releases Data Repository object, initializing its
        /// <c>UnitOfWork</c> and <c>DataSourceDao</c> properties.
        /// </summary>
        /// <param name="unitOfWork">Provides access to the domain object state.</param>
        /// <param name="service">The SDDMA service context.</param>
        public ProductReleasesDataRepository(IUnitOfWork unitOfWork, ISddmaService service)
        {
            // Only the unit of work is checked here; a null service is passed on to the persister
            // unchecked.
            Contract.Requires(unitOfWork != null);

            this.unitOfWork = unitOfWork;
            // The DAO is built on the unit of work's persist session, so reads and the registered
            // persister share that session's transaction.
            var creator = new Data.Common.Dali.DaoObjectCreator(this.unitOfWork.DatabaseSessionHolder.PersistSession);
            this.dao = creator.Create(typeof(IDataSourceDao)) as IDataSourceDao;
            Contract.Assert(this.dao != null);

            // Register the assembler for DomainObjectManager to use for the Product Releases data domain object.
            this.assembler = new ProductReleasesDataAssembler();
            // Registering the persister lets the unit of work write ProductReleasesData objects
            // when it commits; without it, objects registered by GetByName could not be persisted.
            this.unitOfWork.TypePersistenceRegistrar.RegisterPersister(
                new ProductReleasesDataPersister(this.assembler, this.dao, service));
        }

        /// <summary>
        /// Creates the Product Releases Data Repository object with a supplied <c>DataSourceDao</c> object.
        /// </summary>
        /// <param name="unitOfWork">Provides access to the domain object state</param>
        /// <param name="dao">The DAO to use for this repository</param>
        /// <param name="service">The SDDMA service context.</param>
        internal ProductReleasesDataRepository(IUnitOfWork unitOfWork, IDataSourceDao dao, ISddmaService service)
        {
            // This overload accepts the DAO as given and checks neither argument, so callers must
            // supply non-null values.
            this.unitOfWork = unitOfWork;
            this.dao = dao;

            // Register the assembler for DomainObjectManager to use for the Product Releases data domain object.
            this.assembler = new ProductReleasesDataAssembler();
            this.unitOfWork.TypePersistenceRegistrar.RegisterPersister(
                new ProductReleasesDataPersister(this.assembler, this.dao, service));
        }

        #region IProductReleasesDataRepository Members

        /// <summary>
        /// Adds a product releases data domain object to this repository.
        /// </summary>
        /// <param name="obj">product releases data domain object to add</param>
        public void Add(IProductReleasesData obj)
        {
            // Product releases data cannot be added or deleted through this repository; GetByName
            // creates missing objects and the unit of work persists them.
            Contract.Assert(false, "This operation is not supported.");

            throw new NotImplementedException("This operation is not supported.");
        }

        /// <summary>
        /// Deletes a product releases data domain object from this repository.
        /// </summary>
        /// <param name="obj">product releases data domain object to delete</param>
        public void Delete(IProductReleasesData obj)
        {
            Contract.Assert(false, "This operation is not supported.");

            throw new NotImplementedException("This operation is not supported.");
        }

        /// <summary>
        /// Removes an object from the repository.
        /// </summary>
        /// <param name="obj">the domain object to remove from the repository</param>
        public void Discard(IProductReleasesData obj)
        {
            // Unregistering only drops the object from the unit of work's tracking; nothing is
            // deleted from the data source.
            Contract.Requires(obj != null);
            
            // Remove the object from the domain object maintained by the UnitOfWork
            unitOfWork.Unregister(obj);
        }

        /// <summary>
        /// Retrieves a product release data object from this repository by its ID.
        /// </summary>
        /// <param name="id">The <see cref="ProductReleasesData"/> object ID of interest</param>
        /// <returns>The <see cref="ProductReleasesData"/> object of interest</returns>
        public IProductReleasesData GetById(int id)
        {
            // The identity map is checked first so that a second lookup of the same id returns the
            // tracked instance instead of a fresh copy that would hide pending changes.
            if (this.unitOfWork.IdentityMap.Contains<ProductReleasesData>(id))
            {
                var domainObject = this.unitOfWork.IdentityMap.Find<ProductReleasesData>(id);
                Contract.Ensures(domainObject != null);
                return domainObject;
            }

            // An id that is neither tracked nor stored fails the assertion below; there is no
            // create-on-miss path by id.
            var daoEntryDto = this.dao.GetById(id);
            Contract.Assert(daoEntryDto != null);

            // Use assembler to get proper product release data domain object from Data Source DAO
            // entry Data-Transfer-Object.
            var prodRelData = this.assembler.CreateDomainObject(daoEntryDto);

            // Register the object with the unit of work.
            Contract.Assert(prodRelData != null);
            // Registered clean because the object matches the stored entry, so a commit writes it
            // only if it is changed later.
            this.unitOfWork.RegisterClean(prodRelData);

            Contract.Ensures(prodRelData != null);
            return prodRelData;
        }

        /// <summary>
        /// Retrieves a product release data object from its name.
        /// </summary>
        /// <param name="name">name associated with the product release data domain object</param>
        /// <returns>The product release data domain object of interest</returns>
        /// <remarks>
        /// The LUCAN code base extends the functionality of the standard Hibernate "Get" method to only return
        /// an object of the desired type.  The aforementioned code ensures the object returned will cast
        /// properly.
        /// </remarks>
        public IProductReleasesData GetByName(string name)
        {
            // The identity map is scanned before the DAO so an object registered new in this unit
            // of work is found again instead of being created a second time.
            var objects = this.unitOfWork.IdentityMap.FindAll<ProductReleasesData>();
            Contract.Assert(objects != null);

            foreach (var domainObject in objects)
            {
                Contract.Assert(domainObject != null);
                // Names are compared exactly with ordinal equality; a name differing only in case
                // is treated as a different object.
                if (domainObject.Name == name)
                {
                    return domainObject;
                }
            }

            ProductReleasesData prodRelData = null;

            IDataSourceEntryDto daoEntryDto;
            // Stored entry names carry a type prefix, so the name "Current" is looked up as
            // "ProductReleaseData/Current".
            var returnIsOk = this.dao.TryGetByName("ProductReleaseData/" + name, out daoEntryDto);
            // When no entry exists, a new object is created and registered new, so this method
            // never returns null and a miss leads to an insert on commit.
            if (returnIsOk == true)
            {
                // Object already existed in DB
                Contract.Assert(daoEntryDto != null);

                // Use assembler to get proper product release data domain object from Data Source DAO
                // entry Data-Transfer-Object.
                prodRelData = this.assembler.CreateDomainObject(daoEntryDto);

                // Register the object with the unit of work.
                Contract.Assert(prodRelData != null);
                this.unitOfWork.RegisterClean(prodRelData);
            }
            else
            {
                // Object doesn't yet exist, create a new one
                prodRelData = new ProductReleasesData(name);
                this.unitOfWork.RegisterNew(prodRelData);
            }

            Contract.Ensures(prodRelData != null);

            return prodRelData;
        }

        /// <summary>
        /// Retrieves the product release data current object
        /// </summary>
        /// <returns>Product release data object of interest</returns>
        public IProductReleasesData GetCurrent()
        {
            // "Current" and "Previous" are the two fixed names; if one does not exist yet, it is
            // created by GetByName.
            return this.GetByName("Current");
        }

        /// <summary>
        /// Retrieves the product release data previous object
        /// </summary>
        /// <returns>Product release data object of interest</returns>
        public IProductReleasesData GetPrevious()
        {
            return this.GetByName("Previous");
        }

        #endregion
    }
}
