namespace Evtenia.Management.Services.Notifications
{
    using System;
    using System.Diagnostics.Contracts;

    using Evtenia.Management.Auditing.Interfaces;
    using Evtenia.Management.Common.Dali;
    using Evtenia.Management.DomainInfrastructure;
    using Evtenia.Management.Notifications;

    /// <summary>
    /// Provides the mechanism for persisting <see cref="Error"/> objects into the database
    /// </summary>
    internal sealed class ErrorPersister: IDomainObjectPersister
    {
        /// <summary>
        /// Writes Error domain objects through the error DAO; Delete only sets a flag and does not
        /// remove the row.
        /// </summary>
        private readonly IErrorDao dao;

        /// <summary>Constructs a <see cref="ErrorPersister"/> object</summary>
        /// <param name="dao">Provides access to the error database</param>
        public ErrorPersister(IErrorDao dao)
        {
            Contract.Requires(dao != null);

            this.dao = dao;
        }

        /// <summary>
        /// Gets the type of <see cref="IDomainObject"/> object this persister can handle
        /// </summary>
        public Type PersistableType
        {
            get { return typeof(Error); }
        }

        /// <summary>
        /// Deletes the specified object
        /// </summary>
        /// <param name="domainObject">Domain object to remove</param>
        /// <param name="auditEventBatch">Batch of <ref name="IAuditEvent"/> the whole change unit will create</param>
        public void Delete(IDomainObject domainObject, AuditEventBatch auditEventBatch)
        {
            Contract.Requires(domainObject != null);
            Contract.Requires(domainObject.GetType().Equals(this.PersistableType));

            IErrorDto dto = this.dao.GetById(domainObject.Id);
            Contract.Assert(dto != null);

            dto.DeletedFlag = true;
        }

        /// <summary>Inserts a <see cref="IDomainObject"/></summary>
        /// <param name="domainObject">Object to insert to the database</param>
        /// <param name="auditEventBatch">Batch of <ref name="IAuditEvent"/> the whole change unit will create</param>
        public void Insert(IDomainObject domainObject, AuditEventBatch auditEventBatch)
        {
            Contract.Requires(domainObject != null);
            Contract.Requires(domainObject.GetType().Equals(PersistableType));

            // Insert does not set ModifiedFlag, unlike Update; only the fields are filled.
            IErrorDto dto = this.dao.CreateNew();
            Contract.Assert(dto != null);

            UpdateDataTransferObject(domainObject as Error, dto);
        }

        /// <summary>Updates a <see cref="IDomainObject"/></summary>
        /// <param name="domainObject">Object to update in the database</param>
        /// <param name="auditEventBatch">Batch of <ref name="IAuditEvent"/> the whole change unit will create</param>
        public void Update(IDomainObject domainObject, AuditEventBatch auditEventBatch)
        {
            Contract.Requires(domainObject != null);
            Contract.Requires(domainObject.GetType().Equals(this.PersistableType));

            IErrorDto dto = this.dao.GetById(domainObject.Id);
            Contract.Assert(dto != null);

            UpdateDataTransferObject(domainObject as Error, dto);

            dto.ModifiedFlag = true;
        }

        private static void UpdateDataTransferObject(Error error, IErrorDto dto)
        {
            // A default timestamp leaves the stored alert time as it was.
            if (error.Timestamp != DateTime.MinValue)
            {
                dto.AlertTime = error.Timestamp;
            }

            dto.ComputerId = error.EndpointId;
            dto.Source = error.Application;
            dto.EntityInfo = error.Group;
            dto.Number = error.Code;
            dto.Outstanding = error.IsOutstanding;
            dto.UserName = error.UserName;
            // The message token and group go to fixed columns, and the inserts are serialized into
            // a single column.
            dto.MessageCode = error.Message.Token;
            dto.Insert1 = error.Message.Group;
            dto.Insert5 = error.Message.Inserts.Serialize();
        }
    }
}
