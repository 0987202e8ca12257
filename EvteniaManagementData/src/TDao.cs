using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Globalization;
using System.Reflection;
using log4net;
using Evtenia.Management.Dali;

namespace Evtenia.Management.Data
{
    /// <summary>
    /// Generic base class for DAO objects
    /// </summary>
    /// <remarks>
    /// TDao is the base class for all sample DAO objects. It is a
    /// generic class so will work with a DTO and any specialized Persister
    /// classes.
    /// </remarks>
    [System.Diagnostics.CodeAnalysis.SuppressMessage(
         "Microsoft.Design",
         "CA1012:AbstractTypesShouldNotHaveConstructors")]
    public abstract class TDao<IT, T>: IDao<IT>, IDaoImplementation
        where IT : IDto
        where T : Dto, IUnitOfWorkObject, IT, new()
    {
        #region Public Methods
        /// <summary>
        /// Called from the SqlContext setter, so derived classes can rely on SqlContext being set
        /// when this runs.
        /// </summary>
        public abstract void RegisterPersister();
        #endregion        

        #region Constructors

        /// <summary>
        /// Parameterless form for creators that assign SqlContext afterwards; until then any data
        /// access fails on the null context.
        /// </summary>
        public TDao()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <remarks>The constructor is public since CRUD operations should be accessible to the user.
        /// </remarks>
        /// <param name="sqlConnectionContext">
        /// PersistSession for SQL data access
        /// </param>
        public TDao(
            ISqlConnectionContext sqlConnectionContext
            )
        {
            // Assigning through the property rather than the field also runs RegisterPersister, so
            // the persister factory is in place before the first fetch.
            Utils.AssertNullParameter(sqlConnectionContext, "TDao: sqlConnectionContext");
            SqlContext = sqlConnectionContext;
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Fills obj from the row and returns the instance held by the unit-of-work cache when a
        /// cache exists, so callers may get a different reference than obj.
        /// </summary>
        private IT ObjectFromDataRow(
            DataRow dr, 
            IT obj            
            )
        {
            Utils.AssertNullParameter(dr, "Null data row passed to ObjectFromDataRow");

            //Create an obj of type IT if needed
            if (obj == null)
            {
                // A null obj, as passed by FetchByID(id), gets a fresh object wired to this dao
                // and context.
                obj = (IT)(object)CreateNewObject();
            }

            //Check that obj implements IUnitOfWorkObject
            IUnitOfWorkObject uowObj = obj as IUnitOfWorkObject;
            // IT only guarantees IDto, so the unit-of-work contract is checked at run time.
            if (uowObj == null)
            {
                string message = "TDao.ObjectFromDataRow: obj is not of type UnitOfWorkObject.";
                m_log.Error(message);
                throw new GeneralException(message);
            }

            // Column names are resolved through the mapping registered for IT, not hard-coded
            // here.
            IMemberToColumnMap nameMap =
                PersisterFactory.CrudCommandMetadata.MemberToColumnMap;

            //Set the data in the dto object
            uowObj.ReadFromDataRow(dr, nameMap);

            //Insert a copy of the object into the UnitOfWorkCache
            IT ret = obj;
            if (SqlContext.UnitOfWorkCache != null)
            {
                // The cache's returned object replaces obj, so later lookups by id hand out the
                // same instance.
                ret = (IT)(object)SqlContext.UnitOfWorkCache.Add(uowObj);
            }
            return ret;
        }

        protected IT ObjectFromDataRow(DataRow dr)
        {
            // Always starts from a new object, so no earlier instance is overwritten by this
            // overload.
            return ObjectFromDataRow(dr, (IT)(object)CreateNewObject());
        }

        private IT FetchByID(
            int id,
            IT obj
            )
        {
            // A new persister is created for each fetch, while the factory itself is looked up
            // once and kept.
            IPersister persist = PersisterFactory.Create(SqlContext);
            ICrudCommandMetadata crudCommandMetadata =
                PersisterFactory.CrudCommandMetadata;
            //Fetch the proper data
            DataRow dr = persist.FetchByID(id, crudCommandMetadata);

            return ObjectFromDataRow(dr, obj);
        }
        /// <summary>
        /// Fetches into a new object rather than refreshing an existing one.
        /// </summary>
        private IT FetchByID(
            int id
            )
        {
            return FetchByID(id, default(IT));
        }
        #endregion

        #region Private Methods
        private IPersisterFactory PersisterFactory
        {
            get
            {
                // Resolved lazily and cached; a factory registered after the first access is not
                // picked up by this dao.
                if (m_persisterFactory == null)
                {
                    // Keyed on the interface type IT, the same key RegisterPersister uses.
                    m_persisterFactory = SqlContext.PersisterFactoryMap[DtoInterfaceType];

                    if (m_persisterFactory == null)
                    {
                        string message = "PersistFactory not registered : " +
                            (DtoInterfaceType).ToString();
                        m_log.Error(message);
                        throw new GeneralException(message);
                    }
                }
                return m_persisterFactory;
            }
        }

        /// <overloads>Create a new dto object</overloads>
        /// <summary>
        /// Create a new dto object
        /// </summary>
        /// <returns>The new object</returns>
        protected T CreateNewObject()
        {
            // Every object created here knows its dao and context, so it can fetch related objects
            // later.
            T obj = new T();
            Dto dto = (Dto)obj;
            dto.Dao = this;
            dto.SqlContext = SqlContext;
            return obj;
        }

        protected List<IT> ObjectListFromTable(DataTable dt)
        {
            return ObjectListFromTable(dt, false);
        }


        /// <summary>
        /// With skipMarkedForDelete true, rows whose resulting object has DeletedFlag set are left
        /// out; the cache may return such flagged objects for rows still in the table.
        /// </summary>
        protected List<IT> ObjectListFromTable(
            DataTable dt,
            bool skipMarkedForDelete
            )
        {
            List<IT> ret = new List<IT>();
            foreach (DataRow dr in dt.Rows)
            {
                IT obj = ObjectFromDataRow(dr);
                
                // DeletedFlag comes from the object returned by the cache, which may already carry
                // a pending delete.
                if(skipMarkedForDelete && obj.DeletedFlag == true)
                {
                    continue;
                }

                ret.Add(obj);
            }
            return ret;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Implementation of IDao.
        /// </summary>
        public IT CreateNew()
        {
            //Create the new object
            T ret = CreateNewObject();

            //Insert a copy of the object into the UnitOfWorkCache
            if (m_sqlConnectionContext.UnitOfWorkCache != null)
            {
                // Registering a new object lets the unit of work track it before its first submit.
                m_sqlConnectionContext.UnitOfWorkCache.Add(ret);
            }

            return (IT) (object) ret;
        }

        /// <summary>
        /// Implementation of IDao.
        /// </summary>
        /// <remarks>Current implementation fetches new data which overwrites the 
        /// changes in the dto</remarks>
        public IT Fetch(IT dto)
        {
            Utils.AssertNullParameter(dto, "TDao.Fetch");

            // Ids of zero or below mark objects not yet stored, so there is nothing to fetch.
            if(dto.Id <= 0)
            {
                string message = "TDto.Fetch: invalid id value";
                m_log.Error(message);
                throw new ArgumentException(message);
            }

            // Passing dto as the target overwrites its unsaved changes with the stored values.
            return FetchByID(dto.Id, dto);
        }

        /// <summary>
        /// Implementation of IDao.
        /// </summary>
        /// <remarks>The dto object returned is of the same class as was specified
        /// in the constructor ie. the Dao is tied to a class although this may 
        /// not be immediately obvious from the return type
        /// </remarks>
        public IT GetById(
            int id
            )
        {
            // Zero and negative ids never name stored rows.
            if (id <= 0)
            {
                string message = "TDto.GetById: invalid id";
                m_log.Error(message);
                throw new ArgumentException(message);
            }

            if (m_sqlConnectionContext.UnitOfWorkCache != null)
            {
                IUnitOfWorkCacheEntry lookupRes =
                    m_sqlConnectionContext.UnitOfWorkCache.Lookup(DtoInterfaceType, id);
                if (lookupRes != null)
                {
                    // An object marked for deletion in the cache is reported as not found even
                    // though its row still exists until commit.
                    if (lookupRes.TheObject.DeletedFlag)
                    {
                        string message = typeof(IT).ToString()
                            + " with id " + id.ToString(CultureInfo.InvariantCulture) + " not found";
                        m_log.Error(message);
                        throw new ObjectNotFoundException(message);
                    }

                    return (IT) (object) lookupRes.TheObject;
                }
                else
                {
                    // A cache miss goes to the database, and ObjectFromDataRow adds the result to
                    // the cache.
                    return FetchByID(id);
                }
            }
            else
            {
                return FetchByID(id);
            }
        }

        /// <summary>
        /// Submit a dto to persistent store
        /// </summary>
        /// <param name="dto">dto to submit</param>
        /// <returns>
        /// Submitted copy of the parameter <c>dto</c> which does not obey
        /// reference identity
        /// </returns>
        public IT Submit(
            IT dto
            )
        {
            Utils.AssertNullParameter(dto, "TDao.Submit(dto)");
            List<IT> l = new List<IT>();
            l.Add(dto);
            // A one-element list reuses the batch path; index 0 is that element's result.
            return Submit(l.AsReadOnly())[0];
        }

        /// <summary>
        /// Submit a list of dtos to persistent store.
        /// </summary>
        /// <param name="dtoList">list of dtos to submit</param>
        /// <returns>
        /// Submitted copy of the parameter <c>list</c> which does not obey
        /// reference identity.
        /// </returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage(
            "Microsoft.Design", 
            "CA1031:DoNotCatchGeneralExceptionTypes")
        ]
        public ReadOnlyCollection<IT>
            Submit(
            ReadOnlyCollection<IT> dtoList
            )
        {
            Utils.AssertNullParameter(dtoList, "TDao.Submit(dtoList)");

            // True only when no cache exists yet; the transaction scope created below is expected
            // to supply one.
            bool updateCacheFlag = SqlContext.UnitOfWorkCache == null;

            ReadOnlyCollection<IT> ret = dtoList;

            ITransactionScope tran = null;

            //If we are updating the cache, a new transaction must be created
            if (updateCacheFlag)
            {
                // Creating the scope is what should instantiate the unit-of-work cache; its
                // absence afterwards is treated as an error.
                tran = SqlContext.CreateBusinessTransactionScope();

                // Re-checked because the scope creation above must have populated the cache.
                if (SqlContext.UnitOfWorkCache == null)
                {
                    string message =
                        "TDao.Submit: The unit of work cache should have been instantiated.";
                    m_log.Error(message);
                    throw new GeneralException(message);
                }
            }

            // The finally block disposes the scope even when a non-IUnitOfWorkObject entry aborts
            // the loop; earlier entries already added to the cache stay there.
            try
            {
                //Insert a copy of the object into the UnitOfWorkCache
                List<IT> objCopyList = new List<IT>();
                foreach (IT obj in dtoList)
                {
                    IUnitOfWorkObject uowObj = obj as IUnitOfWorkObject;
                    if (uowObj == null)
                    {
                        string message =
                            "TDao.Submit: the submitted objects must implement IUnitOfWorkObject";

                        m_log.Error(message);
                        throw new ArgumentException(message);
                    }

                    // The cache returns its own copy, which is what callers receive instead of
                    // their original reference.
                    objCopyList.Add((IT) (object) SqlContext.UnitOfWorkCache.Add(uowObj));
                }

                //Use the cached version of the object as the method must return an object as
                //submitted, but without reference identity
                if (!updateCacheFlag)
                {
                    // Cached copies are returned only when an outer cache already existed; with a
                    // new scope the caller's list comes back as given.
                    ret = objCopyList.AsReadOnly();
                }

                //Now commit the changes to persistent store.
                if (tran != null)
                {
                    // Only a scope opened here is committed; otherwise the enclosing transaction
                    // decides.
                    tran.Commit();
                }
            }
            finally
            {
                if (tran != null)
                {
                    tran.Dispose();
                }
            }

            return ret;
        }

        /// <summary>
        /// Set the current connection context. This is to be done before any use of
        /// the object.
        /// </summary>
        /// <remarks>
        /// This property is required by the DaoObjectCreator. If the
        /// SqlConnectionContext is not given as a constructor parameter, the
        /// approach of setting the SqlConnectionContext must be used
        /// </remarks>
        public ISqlConnectionContext SqlContext
        {
            get
            {
                return m_sqlConnectionContext;
            }
            set
            {
                // Null is rejected here because RegisterPersister and all fetches dereference the
                // context.
                Utils.AssertNullParameter(value, "Dao: PersitSession property");
                m_sqlConnectionContext = value;
                // Runs on every assignment, so derived registration must tolerate being called
                // more than once.
                RegisterPersister();
            }
        }

        /// <summary>
        /// Returns the type of the DTO class connected to this data access class. This allows tools
        /// to identify the object type without knowing the template argument types
        /// </summary>
        /// <returns>
        /// The type of the DTO implementation class.
        /// </returns>
        public Type DtoInterfaceType
        {
            get
            {
                return typeof(IT);
            }
        }

        /// <summary>
        /// Implementation of <see cref="IDaoImplementation"/>
        /// </summary>
        /// <remarks>Returns typeof(T)</remarks>
        public Type DtoImplementationType
        {
            get
            {
                return typeof(T);
            }
        }

        /// <summary>
        /// Creates a list of dtos of the specified type. 
        /// </summary>
        /// <param name="masterId"></param>
        /// <param name="masterDtoType"></param>
        /// <returns>
        /// A list of dtos
        /// </returns>
        public TracedList<IT> FetchObjectsReferencedByRelation(int masterId, Type masterDtoType)
        {
            //Create the list
            UnitOfWorkList1<IT> uowList =
                new UnitOfWorkList1<IT>(masterId, masterDtoType);
           
            //Fetch data
            ICrudCommandMetadata crudCommandMetadata =
                PersisterFactory.CrudCommandMetadata;

            // The relation command is looked up on the master type's metadata, keyed by this dao's
            // interface type; both must be registered.
            RelationCommandMetadata relationCommandMetadata =
                SqlContext.PersisterFactoryMap[masterDtoType].
                CrudCommandMetadata.RelationFetchCommands[DtoInterfaceType];

            DataTable tab = Utils.FetchEntriesReferencedByRelation
                (SqlContext,
                 masterId,
                 relationCommandMetadata.CommandName,
                 relationCommandMetadata.IdColumnName);

            //Fetch references objects and populate the uowList
            foreach (DataRow dr in tab.Rows)
            {
                //See if the current object is already in the uow cache. If this is the
                //case, use that one instead of the pristine one read from the database.
                if (m_sqlConnectionContext.UnitOfWorkCache != null)
                {
                    // The id column is found through the member name used by
                    // UnitOfWorkObject.ReadFromDataRow.
                    int id = Utils.ObjToInt(dr[crudCommandMetadata.MemberToColumnMap.FindColumnName("m_id")]);
                    IUnitOfWorkCacheEntry res =
                        m_sqlConnectionContext.UnitOfWorkCache.Lookup(DtoInterfaceType, id);

                    if (res != null)
                    {
                        if (res.TheObject.DeletedFlag)
                        {
                            //If a deleted object is found, it is discarded by 
                            //this iteration of the loop. This is done to avoid
                            //displaying objects marked for deletion, these are invisible
                            //to all client code.
                            continue;
                        }

                        // The cached instance wins over the database row so pending edits stay
                        // visible.
                        uowList.Add((IT) (object) res.TheObject);
                        continue;
                    }
                }

                //No copy in cache found, fetch from database.
                T obj = CreateNewObject();
                // Filled from the row already fetched, without another database call.
                obj.ReadFromDataRow(dr, crudCommandMetadata.MemberToColumnMap);

                if (SqlContext.UnitOfWorkCache != null)
                {
                    SqlContext.UnitOfWorkCache.Add(obj);
                }

                uowList.Add((IT) (object) obj);
            }

            // Filling the list marks it modified, so the flag is cleared to show it matches the
            // store.
            uowList.ModifiedFlag = false;
            if(SqlContext.UnitOfWorkCache != null)
            {
                // The list is cached too, so it takes part in the unit of work.
                SqlContext.UnitOfWorkCache.Add(uowList);
            }

            return uowList;
        }
        #endregion

        #region Private Members

        private ISqlConnectionContext m_sqlConnectionContext;

        private IPersisterFactory m_persisterFactory;

        #endregion

        #region Static Methods

        private static readonly ILog m_log = 
            LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        #endregion
    }
}
