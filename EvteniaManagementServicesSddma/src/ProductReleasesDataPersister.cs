using System;
using Evtenia.Management.Auditing.Interfaces;
using Evtenia.Management.Common.Dali;
using Evtenia.Management.DomainInfrastructure;
using Evtenia.Management.Sddma;

namespace Evtenia.Management.Services.Sddma
{
    internal sealed class ProductReleasesDataPersister : IDomainObjectPersister
    {
        internal ProductReleasesDataPersister(IProductReleasesDataAssembler assembler, IDataSourceDao dao, ISddmaService service)
        {
            Contract.Requires(assembler != null);
            Contract.Requires(dao != null);
            Contract.Requires(service != null);
            
            this.assembler = assembler;
            this.dao = dao;
            this.service = service;
        }

        #region IDomainObjectPersister Members

        public Type PersistableType
        { 
            get { return typeof(ProductReleasesData); }
        }

        public void Delete(IDomainObject domainObject, AuditEventBatch auditEventBatch)
        {
            // Product releases data is never deleted through this persister. Every call throws.
            Contract.Assert(false, "This operation is not supported.");
            throw new GeneralException("This operation is not supported.");
        }

        public void Insert(IDomainObject domainObject, AuditEventBatch auditEventBatch)
        {
            Contract.Requires(domainObject != null);
            Contract.Requires(domainObject.GetType().Equals(PersistableType));

            var productReleasesData = domainObject as ProductReleasesData;

            const string Prefix = "ProductReleaseData/";
            IDataSourceEntryDto dataTransferObject;
            // Insert acts as an upsert. An existing entry with the same name is overwritten
            // instead of being duplicated.
            if (!this.dao.TryGetByName(Prefix + productReleasesData.Name, out dataTransferObject))
            {
                dataTransferObject = this.dao.CreateNew();
            }

            Contract.Assert(dataTransferObject != null);

            this.assembler.UpdateDataTransferObject(productReleasesData, dataTransferObject);

            // The modified flag is set so that Submit treats the entry as changed.
            dataTransferObject.ModifiedFlag = true;
            this.dao.Submit(dataTransferObject);

            // The DALI service does not tick that the product data
            // clocks have been stored when the product data domain
            // object should be persisted, only if the PredefinedSubscription 
            // and/or the ISubscription DTO/domain objects change.
            // Use the ClockTicker of the DaliService to tick that the
            // product data clock has been stored in the database so that
            // the management node product can work with components that
            // have been enabled based on a configuration set, even though
            // the SDDMADaliDataSource will not have discovered such a 
            // difference and ticked this.
            service.ClockTicker.Tick(ClockName.ProductReleaseData);
        }

        public void Update(IDomainObject domainObject, AuditEventBatch auditEventBatch)
        {
            Contract.Requires(domainObject != null);
            Contract.Requires(domainObject.GetType().Equals(PersistableType));

            var productReleasesData = domainObject as ProductReleasesData;

            const string Prefix = "ProductReleaseData/";
            // Update requires the entry to exist already. Unlike Insert, it does not create a new
            // one.
            IDataSourceEntryDto dataTransferObject = this.dao.GetByName(Prefix + productReleasesData.Name);

            Contract.Assert(dataTransferObject != null);

            this.assembler.UpdateDataTransferObject(productReleasesData, dataTransferObject);

            dataTransferObject.ModifiedFlag = true;
            this.dao.Submit(dataTransferObject);

            // The DALI service does not tick that the product data
            // clocks have been stored when the product data domain
            // object should be persisted, only if the PredefinedSubscription 
            // and/or the ISubscription DTO/domain objects change.
            // Use the ClockTicker of the DaliService to tick that the
            // product data clock has been stored in the database so that
            // the management node product can work with components that
            // have been enabled based on a configuration set, even though
            // the SDDMADaliDataSource will not have discovered such a 
            // difference and ticked this.
            service.ClockTicker.Tick(ClockName.ProductReleaseData);
        }

        #endregion

        private readonly IProductReleasesDataAssembler assembler;
        private readonly IDataSourceDao dao;
        private readonly ISddmaService service;
    }
}
