/*
 * Persists Server domain objects by writing them onto data transfer objects obtained from the dao,
 * setting flags on them rather than removing or saving rows directly. Each operation gets or
 * creates a DTO, lets the assembler copy the server's fields into it where needed, then ticks the
 * UpdateManager clock. Insert and Delete always tick the status-change clock as well, while Update
 * ticks it only when the status XML differs. Only Delete adds an audit event to the batch.
 */
using System;
using Evtenia.Management.Auditing.Interfaces;
using Evtenia.Management.DomainInfrastructure;
using Evtenia.Management.Sddma;
using SddmaDali = Evtenia.Management.Sddma.Dali;
using Evtenia.Management.Dali;

namespace Evtenia.Management.Services.Sddma
{
    internal sealed class ServerPersister : IDomainObjectPersister
    {
        private readonly IServerAssembler assembler;
        private readonly SddmaDali.IServerDao dao;
        private readonly IClockTicker ticker;

        
        internal ServerPersister (IServerAssembler assembler, SddmaDali.IServerDao dao, IClockTicker ticker)
        {
            Contract.Requires(assembler != null);
            Contract.Requires(dao != null);
            Contract.Requires(ticker != null);

            this.assembler = assembler;
            this.dao = dao;
            this.ticker = ticker;
        }

        #region IDomainObjectPersister Members

        public System.Type PersistableType
        {
            get
            {
                return typeof(Server);
            }
        }



        public void Delete(IDomainObject domainObject, AuditEventBatch auditEventBatch)
        {
            Contract.Requires(domainObject != null);
            // The exact runtime type must be Server, so a subclass of Server fails this check.
            Contract.Requires(domainObject.GetType().Equals(this.PersistableType));

            SddmaDali.IServerDto serverDto = this.dao.GetById(domainObject.Id);
            Contract.Assert(serverDto != null);
            // The row is only flagged as deleted, not removed.
            serverDto.DeletedFlag = true;

            ticker.Tick(ClockName.UpdateManager);
            ticker.Tick(ClockName.UpdateManagerStatusChange);

            // The name comes from the stored DTO, so the audit entry shows the server as it was
            // persisted.
            auditEventBatch.Add(AuditAction.Deleted, AuditTargetType.Server, 
                serverDto.Name, AuditParameterType.Unknown, String.Empty);
        }

        public void Insert(IDomainObject domainObject, AuditEventBatch auditEventBatch)
        {
            Contract.Requires(domainObject != null);
            Contract.Requires(domainObject.GetType().Equals(this.PersistableType));

            SddmaDali.IServerDto serverDto = this.dao.CreateNew();
            Contract.Assert(serverDto != null);
            Server server = domainObject as Server;
            this.assembler.UpdateDataTransferObject(server, serverDto);
            // A new server starts with an empty LastName, and Update later sets it to the server's
            // current name.
            serverDto.LastName = string.Empty;

            ticker.Tick(ClockName.UpdateManager);
            ticker.Tick(ClockName.UpdateManagerStatusChange);
        }

        public void Update(IDomainObject domainObject, AuditEventBatch auditEventBatch)
        {
            Contract.Requires(domainObject != null);
            Contract.Requires(domainObject.GetType().Equals(this.PersistableType));

            SddmaDali.IServerDto serverDto = this.dao.GetById(domainObject.Id);
            Contract.Assert(serverDto != null);
            Server server = domainObject as Server;
            // This is compared before the assembler copies the new status. Afterwards the two
            // values would always match, and the status clock would never tick.
            bool statusChanged = server.Status.Xml != serverDto.StatusXml;
            this.assembler.UpdateDataTransferObject(server, serverDto);
            serverDto.LastName = server.Name;
            serverDto.ModifiedFlag = true;

            ticker.Tick(ClockName.UpdateManager);
            // For example, a rename that leaves the status XML unchanged ticks only UpdateManager.
            if (statusChanged)
            {
                ticker.Tick(ClockName.UpdateManagerStatusChange);
            }
        }
        #endregion
    }
}
