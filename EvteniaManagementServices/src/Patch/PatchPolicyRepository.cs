/*
 * Gives access to patch policies within a unit of work. Construction creates a policy DAO over the
 * unit of work's persist session and registers a PatchPolicyPersister for PatchPolicy with it,
 * sharing that DAO and this repository's assembler. Lookups check the unit of work's identity map
 * first, and a policy loaded from the database is registered clean with the unit of work.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.Contracts;
using Evtenia.Management.Auditing.Interfaces;
using Evtenia.Management.Common.Dali;
using Evtenia.Management.DomainInfrastructure;
using Evtenia.Management.Data.Common.Dali;
using Evtenia.Management.Patch;

namespace Evtenia.Management.Services.Patch
{
    internal class PatchPolicyRepository : Evtenia.Management.Patch.IPatchPolicyRepository
    {
        #region IPatchPolicyRepository Members

        private readonly IUnitOfWork unitOfWork;
        private readonly PatchPolicyAssembler policyAssembler;
        private readonly IPolicyDao dao;

        public PatchPolicyRepository(IUnitOfWork unitOfWork)
        {
            Contract.Requires(unitOfWork != null);

            this.unitOfWork = unitOfWork;
            this.policyAssembler = new PatchPolicyAssembler();

            DaoObjectCreator doCreator = new DaoObjectCreator(this.unitOfWork.DatabaseSessionHolder.PersistSession);
            dao = doCreator.Create(typeof(IPolicyDao)) as IPolicyDao;
            Contract.Assert(this.dao != null);

            this.unitOfWork.TypePersistenceRegistrar.RegisterPersister(new PatchPolicyPersister(this.dao, this.policyAssembler));
        }

        public void Add(Evtenia.Management.Patch.IPatchPolicy  obj)
        {
            Contract.Requires(obj != null);

            // Add, Delete and Discard only register or unregister the policy with the unit of
            // work; none of them calls the DAO.
            this.unitOfWork.RegisterNew(obj);
        }

        public void Delete(IPatchPolicy obj)
        {
            Contract.Requires(obj != null);

            this.unitOfWork.RegisterDeleted(obj);
        }

        public void Discard(Evtenia.Management.Patch.IPatchPolicy obj)
        {
            Contract.Requires(obj != null);

            this.unitOfWork.Unregister(obj);
        }

        public ReadOnlyCollection<Evtenia.Management.Patch.IPatchPolicy> GetAll()
        {
            throw new NotSupportedException();
        }

        public Evtenia.Management.Patch.IPatchPolicy GetById(int id)
        {
            // When the id is already in the identity map, that instance is returned as is without
            // rereading the database, so unsaved in-memory edits stay visible.
            if (false == this.unitOfWork.IdentityMap.Contains<Evtenia.Management.Patch.PatchPolicy>(id))
            {
                IPolicyDto policyDTO = this.dao.GetById(id);
                Contract.Assert(policyDTO != null);

                Evtenia.Management.Patch.PatchPolicy policy = policyAssembler.CreateDomainObject(policyDTO);
                Contract.Assert(policy != null);

                // Registered clean, as it matches the stored DTO just read.
                this.unitOfWork.RegisterClean(policy);

                Contract.Ensures(policy != null);

                return policy;
            }
            else
            {
                Evtenia.Management.Patch.PatchPolicy policy = this.unitOfWork.IdentityMap.Find<Evtenia.Management.Patch.PatchPolicy>(id);
                Contract.Ensures(policy != null);

                return policy;
            }
        }

        public Evtenia.Management.Patch.IPatchPolicy GetByIdentityTag(string identityTag)
        {
            throw new NotSupportedException();
        }

        public Evtenia.Management.Patch.IPatchPolicy GetByName(string name)
        {
            Contract.Assert(!String.IsNullOrEmpty(name));

            // Only policies already in the identity map are scanned, comparing names with ordinal,
            // case-sensitive equality.
            foreach (Evtenia.Management.Patch.PatchPolicy existingPolicy in this.unitOfWork.IdentityMap.FindAll<Evtenia.Management.Patch.PatchPolicy>())
            {
                Contract.Assert(existingPolicy != null);

                if (existingPolicy.Name == name) return existingPolicy;
            }

            // Falls back to the database with the patch policy type code.
            IPolicyDto policyDTO = this.dao.FetchByTypeAndName((int)PolicyType.PatchManagement, name);
            Contract.Assert(policyDTO != null);

            // The database row may belong to a policy already loaded under another name: if policy
            // 7 was loaded as A and renamed B in memory, GetByName(A) misses the scan, the DAO
            // returns row 7, and the renamed in-memory instance is returned.
            if (this.unitOfWork.IdentityMap.Contains<Evtenia.Management.Patch.PatchPolicy>(policyDTO.Id))
            {
                return this.unitOfWork.IdentityMap.Find<Evtenia.Management.Patch.PatchPolicy>(policyDTO.Id);
            }

            Evtenia.Management.Patch.PatchPolicy policy = policyAssembler.CreateDomainObject(policyDTO);
            Contract.Assert(policy != null);

            this.unitOfWork.RegisterClean(policy);

            Contract.Ensures(policy != null);

            return policy;
        }

        public IEnumerable GetAllPatchPolicies()
        {
            throw new NotSupportedException();
        }

        public IPatchPolicy GetDefault()
        {
            // Looks up the default patch policy id from the DAO and loads it through GetById, so
            // an already loaded default is reused.
            int policyId = this.dao.GetDefaultPolicyId((int)PolicyType.PatchManagement);

            return GetById(policyId);
        }
        #endregion
    }
}
