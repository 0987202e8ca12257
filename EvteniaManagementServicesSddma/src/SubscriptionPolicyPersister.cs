/*
 * Writes subscription policy changes into policy rows through the DAO. Insert fills a new row
 * through the assembler, Update refills the existing row and marks it modified, and Delete only
 * sets the row's deleted flag. Each method finishes changing the row before it ticks the clock and
 * records the audit event, so the event is built from the row in its final state.
 */
using System;
using System.Diagnostics.CodeAnalysis;

using Evtenia.Management.Auditing.Interfaces;
using Evtenia.Management.Common.Dali;
using Evtenia.Management.DomainInfrastructure;
using Evtenia.Management.Sddma;
using Evtenia.Management.Utils;

namespace Evtenia.Management.Services.Sddma
{
    /// <summary>
    /// Domain object persister, for use with the managed domain layer. 
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506")]
    internal sealed class SubscriptionPolicyPersister : IDomainObjectPersister
    {
        private readonly ISubscriptionPolicyAssembler assembler;
        private readonly IPolicyDao dao;
        private readonly ISddmaService service;

        /// <summary>
        /// Persists subscription policies for the unit of work; every insert, update and delete
        /// advances the subscriptions clock and adds an audit event to the given batch.
        /// </summary>
        internal SubscriptionPolicyPersister(ISubscriptionPolicyAssembler assembler,
                                         IPolicyDao dao,
                                         ISddmaService service)
        {
            Contract.Requires(assembler != null);
            Contract.Requires(dao != null);
            Contract.Requires(service != null);

            this.assembler = assembler;
            this.dao = dao;
            this.service = service;
        }

        /// <summary>
        /// Every method requires the object's exact runtime type to equal this, so an instance of a
        /// subclass of SubscriptionPolicy fails the contract instead of being saved.
        /// </summary>
        public Type PersistableType
        {
            get
            {
                return typeof(SubscriptionPolicy);
            }
        }

        public void Delete(IDomainObject domainObject, AuditEventBatch auditEventBatch)
        {
            Contract.Requires(domainObject != null);
            Contract.Requires(domainObject.GetType().Equals(this.PersistableType));

            // Delete copies nothing from the domain object, so edits made to the object before
            // deleting it are not written to the flagged row.
            IPolicyDto dto = dao.GetById(domainObject.Id);
            Contract.Assert(dto != null);
            dto.DeletedFlag = true;

            // The subscriptions clock is ticked on every change so anything tracking subscriptions
            // sees that the set of policies changed.
            service.ClockTicker.Tick(ClockName.Subscriptions);

            SddmaAuditingHelper.CreateDeletePolicyEvent(dto, dao, auditEventBatch);
        }

        public void Insert(IDomainObject domainObject, AuditEventBatch auditEventBatch)
        {
            Contract.Requires(domainObject != null);
            Contract.Requires(domainObject.GetType().Equals(this.PersistableType));

            // Unlike Update, an inserted row gets no new correlation id and no modified flag here;
            // its content comes only from the assembler.
            IPolicyDto dto = dao.CreateNew();
            Contract.Assert(dto != null);

            SubscriptionPolicy subscriptionPolicy = domainObject as SubscriptionPolicy;
            Contract.Assert(subscriptionPolicy != null);

            assembler.UpdateDataTransferObject(subscriptionPolicy, dto);

            service.ClockTicker.Tick(ClockName.Subscriptions);

            SddmaAuditingHelper.CreateInsertPolicyEvent(dto, dao, auditEventBatch);
        }

        public void Update(IDomainObject domainObject, AuditEventBatch auditEventBatch)
        {
            Contract.Requires(domainObject != null);
            Contract.Requires(domainObject.GetType().Equals(this.PersistableType));

            IPolicyDto dto = dao.GetById(domainObject.Id);
            Contract.Assert(dto != null);

            assembler.UpdateDataTransferObject(domainObject as SubscriptionPolicy, dto);
            // These two fields are set after the assembler copy, so they replace whatever the
            // assembler wrote to them, and each update gets a fresh correlation id.
            dto.CorrelationId = Guid.NewGuid().ToString();
            dto.ModifiedFlag = true;

            service.ClockTicker.Tick(ClockName.Subscriptions);

            SddmaAuditingHelper.CreateUpdatePolicyEvent(dto, dao, auditEventBatch);
        }
    }
}
