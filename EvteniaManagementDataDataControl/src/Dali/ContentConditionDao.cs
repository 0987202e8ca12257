/*
 * Gives data access to content conditions on top of the generic TDaoEx base, which supplies
 * CreateNew, GetById, Submit and ObjectFromDataRow. Registration adds a second persister factory
 * so description rows can be mapped as well. Each read method makes a new ContentConditionSql
 * bound to the shared SqlContext, fetches a DataTable and turns its rows into objects. The full
 * list prefers objects already held in the unit-of-work cache over freshly read rows. The internal
 * name lookups are what DBContentCondition.GetPolicyNames and GetRuleNames call when their Dao is
 * this class.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Data;

using Evtenia.Management.Dali;
using Evtenia.Management.DataControl.Dali;

namespace Evtenia.Management.Data.DataControl.Dali
{
    ///<summary>
    ///Provides access to <see cref="Evtenia.Management.DataControl.Dali.IContentConditionDao"/>. You will not
    ///be able to use this class directly because the only constructors are internal.
    ///</summary>
    internal class ContentConditionDao : TDaoEx<IDBContentCondition, DBContentCondition, ContentConditionSql, ContentConditionDataDefinition>, IContentConditionDao
    {
        ///<summary>
        ///Private constructor - disabled
        ///</summary>
        private ContentConditionDao()
            : base()
        {
        }

        ///<summary>
        ///Internal constructor
        ///</summary>
        ///<param name="scc">the ISqlConnectionContext </param>
        internal ContentConditionDao(ISqlConnectionContext scc) : base(scc)
        {
        }

        public override void RegisterPersister()
        {
            // The base call registers the factory for this DAO's own interface before the
            // description factory is considered.
            base.RegisterPersister();
            // Checking first means repeated calls, such as one per DAO instance, leave an existing
            // description factory in place instead of adding it again.
            if (SqlContext.PersisterFactoryMap[typeof(IDBContentConditionDescription)] == null)
            {
                // The description factory pairs the same ContentConditionSql command class with
                // the description data definition.
                IPersisterFactory persisterFactory = new TPersisterFactory<ContentConditionSql, ContentConditionDescriptionDataDefinition>();
                SqlContext.PersisterFactoryMap.Add(typeof(IDBContentConditionDescription), persisterFactory);
            }
        }

        /// <summary>
        /// <see cref="IContentConditionDao.CopyContentCondition" />
        /// </summary>
        /// <param name="source"><see cref="IContentConditionDao.CopyContentCondition"  />
        /// </param>
        /// <returns><see cref="IContentConditionDao.CopyContentCondition"  />
        /// </returns>
        public IDBContentCondition CopyContentCondition(IDBContentCondition source)
        {
            // The clone comes from CreateContentCondition, so it is a new object with its own
            // identity; only the four value fields below are carried over, and Id is not copied.
            IDBContentCondition cloned = this.CreateContentCondition();
            cloned.Name = source.Name;
            cloned.Comment = source.Comment;
            cloned.Configuration = source.Configuration;
            cloned.ReadOnly = source.ReadOnly;
            return cloned;
        }

        /// <summary>
        /// <see cref="IContentConditionDao.CreateContentCondition" />
        /// </summary>
        /// <returns><see cref="IContentConditionDao.CreateContentCondition"  />
        /// </returns>
        public IDBContentCondition CreateContentCondition()
        {
            return CreateNew();
        }

        /// <summary>
        /// <see cref="IContentConditionDao.DeleteContentCondition" />
        /// </summary>
        /// <param name="obj"><see cref="IContentConditionDao.DeleteContentCondition"  />
        /// </param>
        public void DeleteContentCondition(IDBContentCondition obj)
        {
            // Deletion only sets the flag and submits the object; GetContentConditions leaves out
            // cached objects that carry this flag.
            obj.DeletedFlag = true;
            Submit(obj);
        }

        /// <summary>
        /// <see cref="IContentConditionDao.GetContentCondition" />
        /// </summary>
        /// <param name="contentConditionId"><see cref="IContentConditionDao.GetContentCondition"  />
        /// </param>
        /// <returns><see cref="IContentConditionDao.GetContentCondition"  />
        /// </returns>
        public IDBContentCondition GetContentCondition(int contentConditionId)
        {
            // The base lookup by primary key does the work.
            return GetById(contentConditionId);
        }

        /// <summary>
        /// <see cref="IContentConditionDao.GetContentConditionDescriptions" />
        /// </summary>
        /// <returns><see cref="IContentConditionDao.GetContentConditionDescriptions"  />
        /// </returns>
        public IList<IDBContentConditionDescription> GetContentConditionDescriptions()
        {
            ContentConditionSql contentConditionSql = new ContentConditionSql();
            contentConditionSql.SqlConnectionContext = SqlContext;
            DataTable dt = contentConditionSql.FetchAllContentControlListDescriptions();
            List<IDBContentConditionDescription> contentConditionDescriptions = new List<IDBContentConditionDescription>();

            // Column names come from the member-to-column map of this DAO's own interface type,
            // which DBContentConditionDescription.ReadFromDataRow uses to find m_name, m_comment
            // and m_isReadOnly.
            ICrudCommandMetadata crudCommandMetadata = SqlContext.PersisterFactoryMap[DtoInterfaceType].CrudCommandMetadata;
            foreach (DataRow row in dt.Rows)
            {
                // Description objects are built directly from rows and are neither looked up in
                // nor added to the unit-of-work cache.
                DBContentConditionDescription obj = new DBContentConditionDescription();
                ((UnitOfWorkObject)obj).ReadFromDataRow(row, crudCommandMetadata.MemberToColumnMap);
                contentConditionDescriptions.Add(obj);
            }

            // Callers get a read-only wrapper and cannot add or remove items; an empty table gives
            // an empty list.
            return contentConditionDescriptions.AsReadOnly();
        }

        /// <summary>
        /// <see cref="IContentConditionDao.GetContentConditions" />
        /// </summary>
        /// <returns><see cref="IContentConditionDao.GetContentConditions"  />
        /// </returns>
        public IList<IDBContentCondition> GetContentConditions()
        {
            ContentConditionSql contentConditionSql = new ContentConditionSql();
            contentConditionSql.SqlConnectionContext = SqlContext;
            List<IDBContentCondition> IDtos = new List<IDBContentCondition>();
            DataTable dt = contentConditionSql.FetchAll();
            // The cache is optional; when it is null, every row is turned into a new object.
            bool useCache = SqlContext.UnitOfWorkCache != null;
            foreach (DataRow row in dt.Rows)
            {
                if (useCache)
                {
                    // The "ID" column supplies the cache key for the row.
                    int id = Utils.ObjToInt(row["ID"]);
                    // A cached object replaces the row, so edits made earlier in this unit of work
                    // win over database values. For example, if row ID 7 is cached with a changed
                    // name, the list holds that cached object with the changed name.
                    IUnitOfWorkCacheEntry cachedEntry = SqlContext.UnitOfWorkCache.Lookup(typeof(IDBContentCondition), id);
                    if (cachedEntry != null)
                    {
                        if (cachedEntry.TheObject.DeletedFlag)
                        {
                            continue; // Skip over this one, because it is marked for deletion, and a list should not have these in it.
                        }
                        else
                        {
                            IDtos.Add((IDBContentCondition)cachedEntry.TheObject);
                            continue; // Done with this one, get next one.
                        }
                    }
                }
                // Rows that are not in the cache are mapped by the base class.
                DBContentCondition dto = (DBContentCondition)ObjectFromDataRow(row);
                IDtos.Add(dto);
            }
            return IDtos.AsReadOnly();
        }

        /// <summary>
        /// Maps each name in column 0 to the integer in column 1 of the policy query for this
        /// condition. Dictionary.Add throws ArgumentException if a name occurs twice.
        /// </summary>
        internal Dictionary<string, int> GetPolicyNames(int contentConditionId)
        {
            ContentConditionSql contentConditionSql = new ContentConditionSql();
            contentConditionSql.SqlConnectionContext = SqlContext;
            DataTable dt = contentConditionSql.GetPolicyNames(contentConditionId);

            Dictionary<string, int> policyNames = new Dictionary<string, int>();
            foreach (DataRow row in dt.Rows)
            {
                policyNames.Add(Utils.ObjToString(row[0]), Utils.ObjToInt(row[1]));
            }
            return policyNames;
        }

        /// <summary>
        /// Has the same shape as GetPolicyNames but uses the rule query; a repeated name also
        /// throws.
        /// </summary>
        internal Dictionary<string, int> GetRuleNames(int contentConditionId)
        {
            ContentConditionSql contentConditionSql = new ContentConditionSql();
            contentConditionSql.SqlConnectionContext = SqlContext;
            DataTable dt = contentConditionSql.GetRuleNames(contentConditionId);

            Dictionary<string, int> policyNames = new Dictionary<string, int>();
            foreach (DataRow row in dt.Rows)
            {
                policyNames.Add(Utils.ObjToString(row[0]), Utils.ObjToInt(row[1]));
            }

            return policyNames;
        }
    }
}
