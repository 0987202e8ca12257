/*
 * Writes Location domain objects into location data records through the DAO, copying fields with
 * the assembler. Delete only sets DeletedFlag on the stored record, Insert reuses a record with
 * the same address or creates a new one, and Update rewrites the record found by id. Every
 * operation requires an object whose runtime type is exactly Location.
 */
using System;
using Evtenia.Management.Auditing.Interfaces;
using Evtenia.Management.Dali;
using Evtenia.Management.DomainInfrastructure;
using Evtenia.Management.Sddma;
using Evtenia.Management.Sddma.Dali;

namespace Evtenia.Management.Services.Sddma
{
    /// <summary>
    /// Persister class for the Location class. Using the <see cref="IAssembler&lt;TDomainObject,TDataTransferObject&gt;">assembler</see>
    /// the domain  object is converted to a data transfer object, which is then handed over the the 
    /// <see cref="ILocationDao"> LocationDao</see> that persists the data.
    /// </summary>
    internal sealed class LocationPersister : IDomainObjectPersister
    {
        private readonly ILocationAssembler assembler;
        private readonly ILocationDao dao;
        private readonly IClockTicker ticker;

        internal LocationPersister(ILocationAssembler assembler, ILocationDao dao, IClockTicker ticker)
        {
            Contract.Requires(null != assembler);
            Contract.Requires(null != dao);
            Contract.Requires(null != ticker);

            this.assembler = assembler;
            this.dao = dao;
            this.ticker = ticker;
        }

        #region IDomainObjectPersister Members

        public Type PersistableType
        {
            get { return typeof (Location); }
        }

        public void Delete(IDomainObject domainObject, AuditEventBatch auditEventBatch)
        {
            //--------------------------------------------------
            // First - make sure the constraints are fulfilled.
            Contract.Requires(null != domainObject);
            // Exact type equality rejects subclasses of Location, which also keeps the as-casts in
            // Insert and Update from yielding null.
            Contract.Requires(domainObject.GetType().Equals(PersistableType));
            //--------------------------------------------------

            ILocationDto location = dao.GetById(domainObject.Id);

            Contract.Assert(null != location);

            // The record is kept and only flagged as deleted; a missing id trips the assertion
            // above.
            location.DeletedFlag = true;
        }


        public void Insert(IDomainObject domainObject, AuditEventBatch auditEventBatch)
        {
            //--------------------------------------------------
            // First - make sure the constraints are fulfilled.
            Contract.Requires(null != domainObject);
            Contract.Requires(domainObject.GetType().Equals(PersistableType));
            //--------------------------------------------------

            Location location = domainObject as Location;

            ILocationDto dataTransferObject = null;
            try
            {
                // An existing record with the same address is marked modified and overwritten, so
                // inserting an already stored address updates that record instead of adding a
                // second; ObjectNotFoundException leads to a fresh record from CreateNew.
                dataTransferObject = dao.GetByAddress(location.Address);
                dataTransferObject.ModifiedFlag = true;
            }
            catch (ObjectNotFoundException)
            {
                dataTransferObject = dao.CreateNew();
            }

            Contract.Assert(dataTransferObject != null);

            assembler.UpdateDataTransferObject(location, dataTransferObject);
        }

        public void Update(IDomainObject domainObject, AuditEventBatch auditEventBatch)
        {
            //--------------------------------------------------
            // First - make sure the constraints are fulfilled.
            Contract.Requires(null != domainObject);
            Contract.Requires(domainObject.GetType().Equals(PersistableType));
            //--------------------------------------------------

            ILocationDto dataTransferObject = dao.GetById(domainObject.Id);

            Contract.Assert(null != dataTransferObject);

            assembler.UpdateDataTransferObject(domainObject as Location, dataTransferObject);
            // Unlike Insert, the modified flag is set after the fields are copied.
            dataTransferObject.ModifiedFlag = true;
        }
        #endregion
    }
}
