using System;
using System.Diagnostics.CodeAnalysis;

using log4net;

using Evtenia.Management.Dali;
using Evtenia.Management.RBAC.Core;



namespace Evtenia.Management.Data.Rbac
{
  /// <summary>
  /// The class provides role oriented data access services through
  /// the IRoleDao interface
  /// </summary>
  [SuppressMessage("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix")]
  public class RoleDao : DaoWithWilson<IRole, Role, RoleWithWilson>, IRoleDao
  {
    private readonly string sessionId;
    private readonly Evtenia.Management.Auditing.Interfaces.IAuditEventFactory auditEventFactory;
    
    #region Constructors
    /// <summary>
    /// Constructor
    /// </summary>
    /// <remarks>
    /// Dependency: This constructor makes creation of Wilson ObjectSpace dependent on the Dali session.
    /// </remarks>
    public RoleDao(IPersistSession session)
      : base(session)
    {
      var persistSessionContext = session as IPersistSessionContext;
      Utils.AssertThatObjectIsNotNull(persistSessionContext, "cast to IPersistSessionContext");

      // Captured once per DAO and stamped on every audit event it writes.
      this.sessionId = persistSessionContext.SqlConnectionContext.DatabaseAccessConfiguration.SessionId;
      var applicationContext = Spring.Context.Support.ContextRegistry.GetContext();
      // The audit factory is looked up by name in the Spring application context; a missing
      // registration fails construction.
      this.auditEventFactory = (Evtenia.Management.Auditing.Interfaces.IAuditEventFactory)applicationContext.GetObject("IAuditEventFactory");
  }
    #endregion

    /// <summary>
    /// Create a new persisted-capable role object
    /// </summary>
    /// <param name="nameArg">Name of object to create</param>
    /// <returns>Reference to newly created object</returns>
    public IRole AddRole(string nameArg)
    {
      // The audit event is opened before the work and disposed afterwards; SetSucceeded is reached
      // only if the update does not throw.
      using (var eventLog = auditEventFactory.Create(sessionId,
                                                      Auditing.Interfaces.AuditAction.Create, 
                                                      Auditing.Interfaces.AuditTargetType.SAU, 
                                                      nameArg, 
                                                      Auditing.Interfaces.AuditParameterType.None,
                                                      string.Empty, 
                                                      0, 
                                                      string.Empty))
      {
        IRole newObject = CreateNew();

        newObject.Name = nameArg;

        // The role is written immediately, so AddRole both creates and persists it.
        Update(newObject);
        
        eventLog.SetSucceeded(string.Empty);

        return newObject;
      }
    }

    /// <summary>
    /// Fetch all role objects from the database.
    /// </summary>
    /// <returns>A list of Role objects</returns>
    public IRoleCollection AllRoles
    {
      get
      {
        return new RoleCollection(FetchAll());
      }
    }

    /// <summary>
    /// Delete one role object
    /// </summary>
    /// <param name="roleArg">Role object to delete</param>
    /// <returns>This method returns void</returns>
    public void DeleteRole(IRole roleArg)
    {
      using (var eventLog = auditEventFactory.Create(this.sessionId,
                                                      Auditing.Interfaces.AuditAction.Delete,
                                                      Auditing.Interfaces.AuditTargetType.SAU,
                                                      roleArg.Name,
                                                      Auditing.Interfaces.AuditParameterType.None,
                                                      string.Empty,
                                                      0,
                                                      string.Empty))
      {
        // Deleting an already deleted role still records a successful audit event, since Delete
        // returns silently in that case.
        this.Delete(roleArg);
        eventLog.SetSucceeded(string.Empty);
      }
    }

    /// <summary>
    /// Persist any modified role object
    /// </summary>
    /// <param name="roleArg">The object to update</param>
    /// <returns>This method returns void</returns>
    public void UpdateRole(IRole roleArg)
    {
      // The role's own pending audit log is stamped with this session before the event is created
      // from it.
      roleArg.AuditEventLog.SessionId = this.sessionId;

      using (var eventLog = auditEventFactory.Create(roleArg.AuditEventLog))
      {
        Update(roleArg);
        eventLog.SetSucceeded(string.Empty);
      }

      // Cleared only after a successful update; on failure the pending log entries remain on the
      // role.
      roleArg.AuditEventLog.Clear();
    }

    /// <summary>
    /// Clones the provided role object with the given name
    ///   and the role object's properties
    /// </summary>
    /// <param name="nameArg">Name of object to clone</param>
    /// <param name="roleArg">Role object to be cloned</param>
    /// <returns>Reference to the cloned persisted-capable role object</returns>
    public IRole CloneRole(string nameArg, IRole roleArg)
    {
      // Null checks come first so the name comparison below never dereferences null.
      if (null == nameArg)
      {
        throw new ArgumentNullException("nameArg");
      }
      else if (null == roleArg)
      {
        throw new ArgumentNullException("roleArg");
      }
      else if ((0 == nameArg.Length)
          || (nameArg == roleArg.Name))
      {
        // An empty name or the source role's own name is rejected before any audit event is
        // opened.
        throw new ArgumentException(string.Format(System.Globalization.CultureInfo.InvariantCulture,
          "Name specified for duplicate role is invalid: '{0}'", nameArg), "nameArg");
      }

      using (var eventLog = auditEventFactory.Create(this.sessionId,
                                                      Auditing.Interfaces.AuditAction.Clone,
                                                      Auditing.Interfaces.AuditTargetType.SAU,
                                                      roleArg.Name,
                                                      Auditing.Interfaces.AuditParameterType.NewName,
                                                      nameArg,
                                                      0,
                                                      string.Empty))
      {
        IRole newObject = CreateNew();

        newObject.Name = nameArg;

        // duplicate assigned users
        foreach (IUser user in roleArg.AssignedUsers)
        {
          // Assignments are copied by reference; the users and permissions themselves are not
          // duplicated.
          newObject.AssignUser(user);
        }

        // duplicate assigned permissions
        foreach (IPermission permission in roleArg.AssignedPermissions)
        {
          newObject.GrantPermission(permission);
        }

        // One graph persist writes the new role together with its user and permission links.
        Update(newObject);
        
        eventLog.SetSucceeded(string.Empty);

        return newObject;
      }
    }
  }
}
