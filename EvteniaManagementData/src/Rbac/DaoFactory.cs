using System;

using Evtenia.Management.Dali;
using Evtenia.Management.RBAC.Core;
using System.Reflection;
using log4net;

namespace Evtenia.Management.Data.Rbac
{
	/// <summary>
	/// Implements the DAO factory of the RBAC package.
  /// The DAO objects are constructed directly from the persist session passed to the constructor.
	/// </summary>
	public class DaoFactory : IDaoFactory
	{
    #region Constructors

    /// <summary>
    /// Default constructor
    /// </summary>
    public DaoFactory()
    {
    }

    /// <summary>
    /// Constructor with IPersistSession argument
    /// </summary>
    public DaoFactory(IPersistSession persistSession)
    {
      // Check if the target constructor argument is null
      if (null == persistSession)
      {
        // The parameter name serves both as the log text and as the ArgumentNullException
        // parameter name.
        String message = "persistSession";

        m_log.Error(message);
        // Throw an exception to prevent the creation of the object
        throw new System.ArgumentNullException(message);
      }

      // Assign constructor argument to private field
      m_persistSession = persistSession;
    }
    #endregion

    #region Properties

    /// <summary>
    /// Get permission DAO
    /// </summary>
    public IPermissionDao PermissionDao
    {
      // A new DAO is built on every property read; callers should keep the returned instance
      // rather than read the property repeatedly.
      get { return new PermissionDao(m_persistSession); }
    }

    /// <summary>
    /// Get role DAO
    /// </summary>
    public IRoleDao RoleDao
    {
      get
      {
        // Each read constructs a RoleDao, which also resolves the audit event factory from the
        // Spring context.
        return new RoleDao(m_persistSession);
      }
    }

    /// <summary>
    /// Get user DAO
    /// </summary>
    public IUserDao UserDao
    {
      get { return new UserDao(m_persistSession); }
    }
    #endregion

    #region Private fields

    /// <summary>
    /// Log4Net
    /// </summary>
    private static readonly ILog m_log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    /// <summary>
    /// Persister Session reference to allow us to manually construct DAO objects based on the current conext.
    /// </summary>
    private IPersistSession m_persistSession;
    #endregion
  }
}
