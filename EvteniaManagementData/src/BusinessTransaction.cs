using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Reflection;
using System.Text;
using Evtenia.Management;
using Evtenia.Management.Dali;
using log4net;

namespace Evtenia.Management.Data
{
    /// <summary>
    /// This class encapsulates the functionality of the SEC Foundation transaction
    /// management system. This class as well as all other classes in this assembly must never
    /// be accessed directly by an application. This assembly must be accessed via an interface
    /// defined in a higher layer.
    /// </summary>
    ///
    internal class BusinessTransaction : ITransaction
    {
        private readonly ISqlConnectionContext sqlConnectionContext;
        /// <summary>
        /// Non-null exactly between Begin and Commit or Rollback; this doubles as the "transaction
        /// active" flag.
        /// </summary>
        private UnitOfWorkCache cache;        // a reference to the cache object or null if there is no active transaction.

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        internal BusinessTransaction(ISqlConnectionContext connectionContext)
        {
            Utils.AssertNullParameter(connectionContext, "ISqlConnectionContext passed to BusinessTtansaction constructor.");
            this.sqlConnectionContext = connectionContext;
        }

        /// <summary>
        /// Get the active transaction cache. The active transaction cache
        /// is the transaction cache created when a request to start
        /// this transaction was received.
        /// </summary>
        /// <returns>Cache boject if present; null if not</returns>
        internal IUnitOfWorkCache Cache
        {
            get
            {
                return this.cache;
            }
        }

        /// <summary>
        /// <para>Starts this transaction.</para>
        /// <para>Throw InvalidOperationException if Begin has already been called.</para>
        /// </summary>
        public void Begin()
        {
            log.DebugFormat("Begin has been entered.");
            log.DebugFormat("Begin execution starting ...");

            // A second Begin is rejected rather than discarding the collected changes.
            if (this.cache != null)
            {
                log.ErrorFormat("BusinessTransaction.Begin has already been called.");
                throw new InvalidOperationException(
                              "BusinessTransaction.Begin has already been called.");
            }
            this.cache = new UnitOfWorkCache();
            log.DebugFormat("Begin is about to exit.");
        }

        /// <summary>
        /// <para>Commits this transaction.</para>
        /// <para>Throw InvalidOperationException if called before Begin.</para>
        /// </summary>
        public void Commit()
        {
            log.DebugFormat("Commit execution starting ...");

            if (this.cache == null)
            {
                log.ErrorFormat("BusinessTransaction.Commit called before Begin");
                throw new InvalidOperationException(
                              "BusinessTransaction.Commit called before Begin");
            }
            // Persist first so new rows get their database IDs, which relations and rehydration
            // then read back from the data rows.
            try
            {
                this.PersistAllChanges();
                // Relations are marked synchronised before objects; both run only after the
                // persist step succeeded.
                this.RehydrateRelations();
                this.RehydrateObjects();
            }
            finally
            {
                // The cache is released even if persisting fails, so a failed Commit cannot be
                // retried or rolled back afterwards; Rollback then returns false.
                this.ReleaseCache();
            }

            log.DebugFormat("Commit is about to exit.");
        }

        /// <summary>
        /// <para>Rollbacks this transaction.</para>
        /// <para>Returns false if:</para>
        /// <para>    1)  Rollback is called before Begin; or</para>
        /// <para>    2)  Commit has already been called</para>
        /// </summary>
        public bool Rollback()
        {
            log.DebugFormat("Rollback execution starting ...");

            // Returns false after Commit or before Begin, since both leave the cache null.
            bool rb = this.ReleaseCache();

            log.DebugFormat("Rollback is about to exit.");

            return rb;
        }

        private object PersistAllChangesImpl()
        {
            // Objects and relations are written in one nested scope; leaving it without Commit (on
            // exception) undoes both.
            using (ITransactionScope inner = this.sqlConnectionContext.CreateNestedTransactionScope())
            {
                this.PersistObjects();
                // Must follow PersistObjects, because relations read IDs from the data rows bound
                // there.
                this.PersistRelations();

                inner.Commit();
            }

            // Returns null only to fit the retry delegate signature.
            return null;
        }

        private void PersistAllChanges()
        {
            // The whole nested scope is retried on deadlock or timeout, so both persist steps must
            // be safe to run again.
            Utils.ExecuteAndHandleTransientErrors(
               this.sqlConnectionContext, 
               new Utils.MethodThatMayThrowTransientError(this.PersistAllChangesImpl));
        }

        private void PersistObjects()
        {
            // For each cached object type ...
            foreach (Type dtoType in this.cache.GetCachedTypes())
            {
                // Get the persister factory
                IPersisterFactory persisterFactory = this.sqlConnectionContext.PersisterFactoryMap[dtoType];

                IPersister persister = persisterFactory.Create(this.sqlConnectionContext);

                ICrudCommandMetadata metadata = persisterFactory.CrudCommandMetadata;

                DataTable table = metadata.MemberToColumnMap.CreateTable();

                // For each cached DTO set of this type ...
                IDictionary<int, IUnitOfWorkCacheEntry> dtos = this.cache.Lookup(dtoType);

                // Add all objects of this type in the cache to the strong dataset
                foreach (IUnitOfWorkCacheEntry entry in dtos.Values)
                {
                    IUnitOfWorkObject dto = entry.TheObject;

                    // Skip synchronised objects
                    if (dto.State == DtoState.Synchronised)
                    {
                        continue;
                    }

                    // Make a blank row, add it to the table and bind it to the entry
                    DataRow datarow = table.NewRow();
                    // The row is added before populating, so a new object stays in Added state;
                    // each pass creates fresh rows, which keeps a retry from reusing the previous
                    // rows.
                    table.Rows.Add(datarow);
                    entry.TheDataRow = datarow;

                    // Commit the ADO.net change
                    if (dto.State == DtoState.Modified)
                    {
                        // Accepting the blank row first makes the later writes show as Modified
                        // rather than Added.
                        datarow.AcceptChanges();
                    }

                    // Populate the data row with the new state of the business object
                    dto.SaveToDataRow(datarow, metadata.MemberToColumnMap);

                    if (dto.State == DtoState.Deleted)
                    {
                        // Since we have no link between the deleted object and its dependents
                        // we have to rely on the database to cascade any dependent deletions
                        datarow.AcceptChanges();
                        // AcceptChanges then Delete leaves the row in Deleted state, which the
                        // persister can turn into a delete.
                        datarow.Delete();
                    }

                }

                // Persist all changed objects of this type
                persister.PersistAll(table, metadata);
            }
        }

        private void PersistRelations()
        {
            // Store all new relationships for each cached relation list.
            foreach (IUnitOfWorkList list in this.cache.GetCachedLists())
            {
                // Only process modified lists
                if (!list.ModifiedFlag)
                {
                    continue;
                }

                //--------------------------------------------
                //   Discover the parent id
                //--------------------------------------------

                int containerKey;
                // A container ID of zero or less is a temporary cache key for an object not yet in
                // the database; its real ID comes from the persisted data row.
                if (list.ContainerId <= 0)
                {
                    // get the cached types to find id of the container
                    IDictionary<int, IUnitOfWorkCacheEntry> container = this.cache.Lookup(list.IDtoType1);

                    if (container == null)
                    {
                        log.ErrorFormat("Parent objects not cached");
                        throw new GeneralException("Parent objects not cached");
                    }

                    IUnitOfWorkCacheEntry entry;
                    // TryGetValue leaves entry null when the key is missing, which is caught just
                    // below.
                    container.TryGetValue(list.ContainerId, out entry);

                    if (entry == null)
                    {
                        log.ErrorFormat("Parent object not found");
                        throw new GeneralException("Parent object not found");
                    }

                    // Do not make any entries if this parent is being deleted.
                    // This means that the delete should cascade.
                    if (entry.TheObject.DeletedFlag == true)
                    {
                        // The whole list is skipped, not only this entry, because the parent
                        // itself is being deleted.
                        continue;
                    }

                    // The column name MUST be "ID"
                    containerKey = Utils.ObjToInt(entry.TheDataRow["ID"]);
                }
                else
                {
                    containerKey = list.ContainerId;

                }

                //--------------------------------------------
                //   Look up and set the database keys
                //--------------------------------------------
                IDictionary<int, IUnitOfWorkCacheEntry> relatedObjects = this.cache.Lookup(list.IDtoType2);
                IList<int> relatedObjectsKeys = list.GetObjectIdList();
                // The keys are passed as one comma-separated string with a trailing comma, e.g.
                // IDs 7 and 12 give "7,12,".
                StringBuilder primaryKeys = new StringBuilder(relatedObjectsKeys.Count * 5);
                foreach (int id in relatedObjectsKeys)
                {
                    int primaryKey;
                    // As with the container, non-positive IDs are temporary keys resolved through
                    // the cached child data rows.
                    if (id <= 0)
                    {
                        IUnitOfWorkCacheEntry entry;
                        relatedObjects.TryGetValue(id, out entry);

                        if (entry == null)
                        {
                            log.ErrorFormat("Child object not found");
                            throw new GeneralException("Child object not found");
                        }

                        // The column name MUST be "ID"
                        primaryKey = Utils.ObjToInt(entry.TheDataRow["ID"]);
                    }
                    else
                    {
                        primaryKey = id;
                    }

                    primaryKeys.Append(primaryKey.ToString(CultureInfo.InvariantCulture) + ",");
                }

                //--------------------------------------------
                //   Persist relation
                //--------------------------------------------

                // Get the persister factory
                IPersisterFactory persisterFactory = this.sqlConnectionContext.PersisterFactoryMap[list.PersisterKey];

                IPersister persister = persisterFactory.Create(this.sqlConnectionContext);

                ICrudCommandMetadata metadata = persisterFactory.CrudCommandMetadata;

                // Use the dtoId2 to select the command since it identifies the SP used to select
                // the data which will be stored in the list
                RelationUpdateMetadata relationUpdateMetadata = metadata.RelationUpdateCommands[list.IDtoType2];

                persister.PersistRelation(containerKey, primaryKeys.ToString(), relationUpdateMetadata);
            }
        }

        /// <summary>
        /// Updates any relation list which has been persisted due to the presence
        /// of this transaction to reflect that it is now synchronised with the
        /// database.
        /// </summary>
        private void RehydrateRelations()
        {
            // All data has been persisted so we internally notify that all lists 
            // have been synchronised
            foreach (IUnitOfWorkList list in this.cache.GetCachedLists())
            {
                // Every cached list is notified, including ones that were not modified or were
                // skipped for a deleted parent.
                list.NotifySynchronised();
            }
        }

        private void RehydrateObjects()
        {
            // For each cached object type bound to the specified transaction ...
            foreach (Type dtoType in this.cache.GetCachedTypes())
            {
                // Get the member-to-column map for this object type
                IMemberToColumnMap dtoMemberToColumnMap = sqlConnectionContext.PersisterFactoryMap[dtoType].CrudCommandMetadata.MemberToColumnMap;

                // For each cached DTO set of this type ...
                IDictionary<int, IUnitOfWorkCacheEntry> dtos = this.cache.Lookup(dtoType);

                // Add all objects of this type in the cache to the strong dataset
                foreach (IUnitOfWorkCacheEntry entry in dtos.Values)
                {
                    IUnitOfWorkObject dto = entry.TheObject;

                    // Skip synchronised objects
                    if (dto.State == DtoState.Synchronised)
                    {
                        continue;
                    }

                    // No need to update deleted objects. 
                    if (dto.State != DtoState.Deleted)
                    {
                        // Reads back database-assigned values such as new IDs from the row bound
                        // during persisting.
                        dto.ReadFromDataRow(entry.TheDataRow,
                                            dtoMemberToColumnMap);
                    }
                    dto.NotifySynchronised();
                }
            }
        }

        /// <summary>
        /// Release the cache and return true if the cache was sucessfully released.
        /// </summary>
        private bool ReleaseCache()
        {
            bool retval = false;

            // Cache not held => either the transaction was already committed or it has been rolled back already.
            if (this.cache == null)
            {
                return retval;
            }
            // Dropping the reference is the whole rollback: nothing was written yet because writes
            // happen only in Commit.
            this.cache = null;
            retval = true;

            return retval;
        }
    }
}
