using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Security.Principal;

using Evtenia.Management.Dali;
using Wilson.ORMapper;
using log4net;

namespace Evtenia.Management.Data.Rbac
{
  /// <summary>
  /// 
  /// This class implements the generic part of a Data Access Object (DAO)
  /// to handle Wilson persisted classes.
  /// 
  /// A DAO generally provides generic retrieval methods (by singular ID primary key as well as lists of all objects), a factory method for new objects of the target class, and a lock (a.k.a. Resync) methods that solves the isolation problem.
  /// a method for deleting objectsand a method for persisting new objects and changes to existing objects.
  /// </summary>
  public class DaoWithWilson<IT, T, Twrapper> : IDaoWithWilson<IT, T, Twrapper>
    where T : IT, IDomainObjectBase
    where Twrapper : T, new()
  {
    #region Methods
    /// <summary>
    /// Impersonates the user as defined by the provided app DB connection
    /// </summary>
    private void Impersonate()
    {
      // No identity configured means calls run under the current process identity and nothing is
      // reverted.
      if (null != m_databaseAccessConfiguration.UserIdentity)
      {
        try
        {
          // The context is kept in a field so RevertImpersonation can undo it; this makes one
          // instance unsafe to use from several threads at once.
          m_impersonationContext = m_databaseAccessConfiguration.UserIdentity.Impersonate();
        }
        catch (Exception exception)
        {
          string message = "DaoWithWilson.Impersonate: Impersonation failed";

          DaoWithWilson<IT, T, Twrapper>.m_log.Error(message);
          // Impersonation failures are logged and rewrapped so callers see GeneralException with
          // the original as inner exception.
          throw new GeneralException(message, exception);
        }
      }
    }

    /// <summary>
    /// Reverts impersonation. Assumes Impersonate has previously been called.
    /// </summary>
    private void RevertImpersonation()
    {
      if (null != m_impersonationContext)
      {
        // Attempt to undo the impersonation
        m_impersonationContext.Undo();
        // Cleared after Undo so a second revert, or a revert without a prior impersonation, does
        // nothing.
        m_impersonationContext = null;
      }
    }
    #endregion Methods

    #region Properties
    /// <summary>
    /// Return Wilson ORM ObjectSpace
    /// </summary>
    protected ObjectSpace WilsonObjectSpace
    {
      get { return m_wilsonObjectSpace; }
    }
    #endregion Properties

    #region Constructors
    /// <summary>
    /// This contructor creates a new instance of the class DaoWithWilson.
    /// </summary>
    /// <remarks>
    /// Dependency: This constructor makes creation of Wilson ObjectSpace dependent on the Dali session.
    /// </remarks>
    public DaoWithWilson(IPersistSession session)
    {
      IPersistSessionContext iPersistSessionContext = session as IPersistSessionContext;
      // The session must also implement IPersistSessionContext; anything else fails here before
      // any database work.
      Utils.AssertThatObjectIsNotNull(iPersistSessionContext, "cast to IPersistSessionContext");

      m_databaseAccessConfiguration = iPersistSessionContext.SqlConnectionContext.DatabaseAccessConfiguration;

      // The object space is obtained under the configured identity and impersonation is reverted
      // in the finally even if the lookup throws.
      Impersonate();
      try
      {
        m_wilsonObjectSpace = (ObjectSpace)iPersistSessionContext.GetObject("WilsonORMObjectSpace");
      }
      finally
      {
        RevertImpersonation();
      }
    }
    #endregion Constructors

    #region Pulic methods
    #region Interface PersistCommon<T>
    //--------------------------------------------------------------------------
    // This method synchronizes the passed object with the version of the isolator.
    // However, it returns a new instance of the object. The object that is passed
    // in is considered detached or gone.
    // @param T obj The object to be synchronized and (implicitly) replaced by a
    //              differnet instance in return.
    // @return T The new object that is the result of the process.
    // @exception ObjectNotFoundException If the object that is being isolated has been deleted.
    public IT Resync(IT obj)
    {
      IT retVal;

      Impersonate();
      try
      {
        // Runs under impersonation; a null result means the object no longer exists in the
        // database.
        retVal = (IT)m_wilsonObjectSpace.Resync(obj);
      }
      finally
      {
        RevertImpersonation();
      }

      // Checked after impersonation is reverted so the exception is thrown under the caller's own
      // identity.
      if (null == retVal)
      {
        string message = "Resync with deleted object";

        DaoWithWilson<IT, T, Twrapper>.m_log.Error(message);
        throw new ObjectNotFoundException(message);
      }

      // The passed-in instance is tracked again as updated, not the returned one.
      m_wilsonObjectSpace.StartTracking(obj, InitialState.Updated);

      return retVal;
    }

    /// <summary>
    /// Create a new (untracked) object.
    /// This object will become persistent if it is referenced by another domain object
    /// and persisted with the Persist() method.
    /// </summary>
    /// <returns>New object</returns>
    public IT CreateNew()
    {
      T obj = new Twrapper();

      // The new instance is tracked as inserted, so the next persist of it issues an insert.
      m_wilsonObjectSpace.StartTracking(obj, InitialState.Inserted);
      return obj;
    }

    /// <summary>
    /// Returns the type of the tied, persisted object class.
    /// </summary>
    /// <returns>A Type - the type of the class that the factory is tied to.</returns>
    public Type DataObjectWrapperType()
    {
      return typeof(Twrapper);
    }
    #endregion


    #region Interface PersistCommon<T>
    //--------------------------------------------------------------------------
    // This method retrieves all currently available instance of the object.
    // @return A Collection The complete list of the persisted instances.
    public IList<IT> FetchAll()
    {
      IList<IT> retList = new List<IT>();

      Impersonate();
      try
      {
        // An empty filter string requests every row of the mapped type.
        ObjectSet<T> retList1 = m_wilsonObjectSpace.GetObjectSet<T>(string.Empty);

        // Each T is copied into a list of the interface type IT, since the object set cannot be
        // returned as IList of IT directly.
        foreach (IT iObject in (System.Collections.ObjectModel.Collection<T>)retList1) // This custom copy is done because we need to cast to IT
        {
          retList.Add(iObject);
        }
      }
      finally
      {
        RevertImpersonation();
      }

      return retList;
    }

    //--------------------------------------------------------------------------
    // This method retrieves the instance of the object with a particular primary key;
    // if no such object exists an ObjectNotFoundException is thrown.
    // @param int anId The identity used to find the specific instance.
    // @return T The instance of the object with that identity.
    [SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId = "System.Int32.ToString")]
    public IT FetchById(int id)
    {
      T retVal;

      Impersonate();
      try
      {
        retVal = m_wilsonObjectSpace.GetObject<T>(id);
      }
      finally
      {
        RevertImpersonation();
      }

      // A missing id surfaces as ObjectNotFoundException rather than a null return.
      if (retVal == null)
      {
        String message = typeof(IT).ToString() + " with id " + id.ToString() + " not found";

        DaoWithWilson<IT, T, Twrapper>.m_log.Error(message);
        throw new ObjectNotFoundException(message);
      }

      return (IT)retVal;
    }

    //--------------------------------------------------------------------------
    // This method deletes the given object from an underlying persistence layer.
    // If the object is dirty, or orginates from an older transaction, it will be re-created.
    // Any changed properties of the object will be updated in the persistence layer.
    // @param T obj The object to be deleted. It will be removed from persistence by its unique identity key.
    public void Delete(IT obj)
    {
      IT newobj;

      try
      {
        // Resync first so the delete works on the current database state; an object already gone
        // makes Delete a silent no-op.
        newobj = Resync(obj);
      }
      catch (ObjectNotFoundException) // Already deleted, no need to do anything
      {
        return;
      }

      Impersonate();
      try
      {
        m_wilsonObjectSpace.StartTracking(newobj, InitialState.Updated);
        // The resynced copy is marked and persisted; tracking then ends for the caller's original
        // instance.
        m_wilsonObjectSpace.MarkForDeletion(newobj);
        m_wilsonObjectSpace.PersistChanges(newobj);
        m_wilsonObjectSpace.EndTracking(obj);
      }
      catch (PersistenceException persistenceException)
      {
        string message = "Delete failed";

        DaoWithWilson<IT, T, Twrapper>.m_log.Error(message);
        // Only ORM persistence failures are wrapped; other exceptions pass through unchanged after
        // impersonation is reverted.
        throw new GeneralException(message, persistenceException);
      }
      finally
      {
        RevertImpersonation();
      }
    }

    //--------------------------------------------------------------------------
    // This method updates the object in the persistence sstorage.
    // @param T obj The object that should be made persistant. This should still be the bean returned by the resync method.
    public void Update(IT obj)
    {
      Impersonate();
      try
      {
        // Persists the whole object graph, so changes to related users or permissions are saved in
        // the same call.
        m_wilsonObjectSpace.PersistChanges(obj, PersistDepth.ObjectGraph);
      }
      catch (System.Data.SqlClient.SqlException exception)
      {
        // SQL Server errors 2601 and 2627 are unique index and unique constraint violations; they
        // become DuplicateDataException.
        if (exception.Number == 2601 || exception.Number == 2627)
        {
          string message = typeof(IT).ToString() + " Wilson Update error (Unique index violation or Duplicate)";

          DaoWithWilson<IT, T, Twrapper>.m_log.Error(message);
          throw new DuplicateDataException(message);
        }
        else
        {
          string message = "Unexpected SQL exception";

          DaoWithWilson<IT, T, Twrapper>.m_log.Error(message);
          throw new GeneralException(message, exception);
        }
      }
      catch (PersistenceException persistenceException)
      {
        string message = "ORM update failed";

        DaoWithWilson<IT, T, Twrapper>.m_log.Error(message);
        // Any other ORM persistence failure is reported as stale data.
        throw new StaleDataException(message, persistenceException);
      }
      finally
      {
        RevertImpersonation();
      }

      // Resync runs after impersonation is reverted here, but does its own impersonation
      // internally.
      IT retreivedObj = Resync(obj);
      IDomainObjectBase retreivedIDomainObjectBase = (IDomainObjectBase)retreivedObj;
      IDomainObjectBase objIDomainObjectBase = (IDomainObjectBase)obj;

      // We do not need to clone because we hold the only reference to the passed object.

      m_wilsonObjectSpace.EndTracking(obj);


      // Retreived object becomes the current uprn
      objIDomainObjectBase.Uprn = retreivedIDomainObjectBase.Uprn;

      // Start tracking this updated object again.
      m_wilsonObjectSpace.StartTracking(obj, InitialState.Updated);
    }
    #endregion
    #endregion  Pulic methods
    private DatabaseAccessConfiguration m_databaseAccessConfiguration;
    private WindowsImpersonationContext m_impersonationContext;

    /// <summary>
    /// Log4Net
    /// </summary>
    private static readonly ILog m_log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    /// <summary>
    /// Once we've established a Wilson ORM ObjectSpace for a connection string, we should not change it
    /// <see cref="DatabaseAccessConfiguration"/>
    /// </summary>
    /// <remarks>
    /// This assumption was made so that we could easily just build a single DAO for a given connection string
    /// This should NEVER change for a given connection :-).
    /// This means that passwords cannot but initialized dynamically!! See SQL_CONFIG file
    /// If this assumption is wrong only a bit of refactoring is requires for the ConnectionString to
    /// generate necessary encrypted connectionStrings<see cref="SqlConnectionContext"/> on the fly.
    /// </remarks>
    /// <example>
    /// SqlConnectionContext scc=new SqlConnectionContext(DatabaseAccessConfiguration.Tool);
    /// </example>
    private ObjectSpace m_wilsonObjectSpace;
  }
}
