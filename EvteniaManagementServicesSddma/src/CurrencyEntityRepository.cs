using System;
using Evtenia.Management.Data.Sddma.Dali;
using Evtenia.Management.DomainInfrastructure;
using Evtenia.Management.Sddma;
using Evtenia.Management.Sddma.Dali;

namespace Evtenia.Management.Services.Sddma
{
    /// <summary>
    /// An implementation of <c>ICurrencyEntityRepository</c> for storing and retrieving
    /// <c>ICurrencyEntity</c>.
    /// </summary>
    internal sealed class CurrencyEntityRepository : ICurrencyEntityRepository
    {
        /// <summary>
        /// A constructor that all instances must use.
        /// </summary>
        /// <param name="unitOfWork">the unit of work in which this repository will work</param>
        /// <param name="service">the service that is creating this object</param>
        public CurrencyEntityRepository(IUnitOfWork unitOfWork, ISddmaService service)
        {
            // The repository is bound to one unit of work; the DAO and persister both come from
            // its session.
            Contract.Requires(unitOfWork != null);
            Contract.Requires(service != null);
            this.unitOfWork = unitOfWork;

            // get the DAO from the UnitOfWork through the factory
            DaoObjectCreator factory =
                new DaoObjectCreator(this.unitOfWork.DatabaseSessionHolder.PersistSession);
            // The cast gives null if the factory returns another type, which the assert below
            // catches.
            dao = factory.Create(typeof (ISddmPackageDao)) as ISddmPackageDao;
            Contract.Assert(dao != null);

            // create and register a persister
            this.unitOfWork.TypePersistenceRegistrar.RegisterPersister(new CurrencyEntityPersister(dao, service));
        }

        /// <summary>
        /// Add an <c>ICurrencyEntity</c> to the repository.
        /// </summary>
        /// <param name="obj">the <c>ICurrencyEntity</c> to add</param>
        public void Add(ICurrencyEntity obj)
        {
            Contract.Requires(obj != null);
            // Registration only queues the insert; CurrencyEntityPersister.Insert runs when the
            // unit of work is committed.
            this.unitOfWork.RegisterNew(obj);
        }

        /// <summary>
        /// Delete operation is not supported and will assert.
        /// </summary>
        /// <param name="obj">unused</param>
        /// <exception cref="NotImplementedException">thrown in release builds and asserted in debug builds</exception>
        public void Delete(ICurrencyEntity obj)
        {
            Contract.Assert(false, "This operation is not supported.");
            throw new NotImplementedException("This operation is not supported.");
        }

        /// <summary>
        /// Discard the object from the unit of work, if you don't want changes saved.
        /// </summary>
        /// <param name="obj">the object to be discarded</param>
        public void Discard(ICurrencyEntity obj)
        {
            Contract.Requires(obj != null);
            // Unregistering drops pending changes for this object; it deletes nothing already
            // stored.
            this.unitOfWork.Unregister(obj);
        }

        /// <summary>
        /// GetById operation is not supported and will assert.
        /// </summary>
        /// <param name="id">unused</param>
        /// <returns>this will never be hit because it will throw an exception instead</returns>
        /// <exception cref="NotImplementedException">thrown in release builds and asserted in debug builds</exception>
        public ICurrencyEntity GetById(int id)
        {
            Contract.Assert(false, "This operation is not supported.");
            throw new NotImplementedException("This operation is not supported.");
        }

        /// <summary>
        /// Mark old packages as old, so they'll be cleaned up.
        /// </summary>
        /// <param name="serverEndpointId">the ID of the server we want to expire packages for</param>
        public void ExpireCurrentPackageInformation(int serverEndpointId)
        {
            // Runs on the DAO straight away, not through the unit of work, stamping every package
            // row of the server with the current UTC time.
            this.dao.SetSddmPackagesExpire(serverEndpointId, DateTime.UtcNow);
        }

        /// <summary>
        /// The DAO.
        /// </summary>
        private readonly ISddmPackageDao dao;

        /// <summary>
        /// The UnitOfWork instance registered with.
        /// </summary>
        private readonly IUnitOfWork unitOfWork;
    }
}
