using System;
using Evtenia.Management.Data.Sddma.Dali;
using Evtenia.Management.DomainInfrastructure;
using Evtenia.Management.Sddma;
using Evtenia.Management.Sddma.Dali;
using Evtenia.Management.Auditing.Interfaces;

namespace Evtenia.Management.Services.Sddma
{
    /// <summary>
    /// Persister for <c>CurrencyEntity</c> and implementation of <c>IDomainObjectPersister</c>.
    /// </summary>
    internal sealed class CurrencyEntityPersister : IDomainObjectPersister
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="dao">the DAO to use for persisting the objects</param>
        /// <param name="service">the service used to create this persister</param>
        public CurrencyEntityPersister(ISddmPackageDao dao, ISddmaService service)
        {
            // Both references are kept for the life of the persister; Insert uses only the DAO.
            Contract.Requires(dao != null);
            Contract.Requires(service != null);

            this.dao = dao;
            this.service = service;
        }

        /// <summary>
        /// Returns <c>typeof(CurrencyEntity)</c>.
        /// </summary>
        public Type PersistableType
        {
            get { return typeof(CurrencyEntity); }
        }

        /// <summary>
        /// Perform an insert operation on the <c>ISddmPackageDao</c>.
        /// </summary>
        /// <param name="domainObject">the <c>ICurrencyEntity</c> to insert</param>
        /// <param name="auditEventBatch">The batch of events to use for auditing.</param>
        /// <seealso cref="ISddmPackageDao"/>
        public void Insert(IDomainObject domainObject, AuditEventBatch auditEventBatch)
        {
            Contract.Requires(domainObject != null);
            // The exact runtime type must be CurrencyEntity; a subclass or another ICurrencyEntity
            // implementation fails this check.
            Contract.Requires(domainObject.GetType().Equals(PersistableType));
            // The new DTO is filled in place and nothing is returned, so the DAO is relied on to
            // track and store it.
            ISddmPackageDto dto = this.dao.CreateNew();
            Contract.Assert(dto != null);

            ICurrencyEntity ce = domainObject as ICurrencyEntity;
            Contract.Assert(ce != null);

            // Each record is keyed by the server's endpoint id, which is the same id
            // ExpireCurrentPackageInformation takes.
            dto.ComputerId = ce.Server.EndpointId;
            dto.ProductId = ce.Line;
            dto.SavVersion = ce.Version;
            dto.EngineVersion = ce.EngineVersion;
            dto.VirusDataVersion = ce.VirusDataVersion;
            dto.IdeChecksum = ce.IdeChecksum;
            dto.NotificationTime = ce.Rollout;
            // Marks the new row as changed so it is written with the session.
            dto.ModifiedFlag = true;
        }
        /// <summary>
        /// Delete operation is not supported and will assert.
        /// </summary>
        /// <param name="domainObject">unused</param>
        /// <param name="auditEventBatch">unused</param>
        /// <exception cref="NotImplementedException">thrown in release builds and asserted in debug builds</exception>
        public void Delete(IDomainObject domainObject, AuditEventBatch auditEventBatch)
        {
            // Package records are only ever added, then expired in bulk, so removal and update
            // both stop here.
            Contract.Assert(false, "This operation is not supported.");
            throw new NotImplementedException("This operation is not supported.");
        }

        /// <summary>
        /// Update operation is not supported for <c>CurrencyEntity</c>s - they are
        /// persisted up front. Will assert.
        /// </summary>
        /// <param name="domainObject">unused</param>
        /// <param name="auditEventBatch">unused</param>
        /// <exception cref="NotImplementedException">thrown in release builds and asserted in debug builds</exception>
        public void Update(IDomainObject domainObject, AuditEventBatch auditEventBatch)
        {
            // Entities are written once on insert; an update request means a caller error.
            Contract.Assert(false, "This operation is not supported.");
            throw new NotImplementedException("This operation is not supported.");
        }

        /// <summary>
        /// The DAO to use to persist the object.
        /// </summary>
        private readonly ISddmPackageDao dao;

        /// <summary>
        /// The service that is used to create the object.
        /// </summary>
        private readonly ISddmaService service;
    }
}
