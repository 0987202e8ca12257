using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using Evtenia.Management.RBAC.Core;
using Wilson.ORMapper;

namespace Evtenia.Management.Data.Rbac
{
  /// <summary>
  /// Data wrapper for Role, plus implentation of Wilson ORM glue methods.
  /// </summary>
  public sealed class RoleWithWilson : Role, IObjectHelper, IObjectNotification
  {
    #region IObjectHelper Members

    /// <summary>
    /// This method is called by Wilson ORM to allow the glue logic to manipulate class members.
    /// </summary>
    /// <param name="memberName">Name of member</param>
    /// <returns>value of member</returns>
    public object this[string memberName]
    {
      get
      {
        switch (memberName)
        {
          case "m_id":
            return Id;
          case "m_uprn":
            return Uprn;
          case "m_name":
            return Name;
          case "m_permissions":
            // The collections are returned by reference, so the ORM sees and changes the same
            // lists the role holds.
            return m_permissions;
          case "m_users":
            return m_users;
          default:
            // Unlike the other wrappers, the message omits the member name.
            string message = "Invalid Member";
            m_log.Error(message);
            throw new ArgumentException(message);
        }
      }
      set
      {
        switch (memberName)
        {
          case "m_id":
            m_id = (int)value;
            break;
          case "m_uprn":
            Uprn = (byte[])value;
            break;
          case "m_name":
            Name = (string)value;
            break;
          case "m_permissions":
            // The lists must be of the concrete Permission and User types; another list type
            // throws InvalidCastException.
            m_permissions = (IList<Permission>)value;
            break;
          case "m_users":
            m_users = (IList<User>)value;
            break;
          default:
            string message = "Invalid Member";
            m_log.Error(message);
            throw new ArgumentException(message);
        }
      }
    }
    #endregion

    #region IObjectNotification Members

    /// <summary>
    /// Consume event sent by Wilson ORM.
    /// </summary>
    /// <param name="transaction">Transaction that created this object</param>
    void IObjectNotification.OnCreated(Transaction transaction)
    {
    }

    /// <summary>
    /// Consume event sent by Wilson ORM.
    /// </summary>
    /// <param name="transaction">Transaction that is creating this object</param>
    void IObjectNotification.OnCreating(Transaction transaction)
    {
    }

    /// <summary>
    /// Consume event sent by Wilson ORM.
    /// </summary>
    /// <param name="transaction">Transaction that deleted this object</param>
    void IObjectNotification.OnDeleted(Transaction transaction)
    {
    }

    /// <summary>
    /// Consume event sent by Wilson ORM.
    /// </summary>
    /// <param name="transaction">Transaction that is deleting this object</param>
    void IObjectNotification.OnDeleting(Transaction transaction)
    {
    }

    /// <summary>
    /// Consume event sent by Wilson ORM.
    /// </summary>
    /// <param name="dataRecord">Data from database</param>
    void IObjectNotification.OnMaterialized(IDataRecord dataRecord)
    {
    }

    /// <summary>
    /// Consume event sent by Wilson ORM.
    /// </summary>
    /// <param name="transaction">Transaction where persist error occured</param>
    /// <param name="exception">Persisetnce of object failed with this exception data</param>
    void IObjectNotification.OnPersistError(Transaction transaction, Exception exception)
    {
    }

    /// <summary>
    /// Consume event sent by Wilson ORM.
    /// </summary>
    /// <param name="transaction">Transaction that updated this object</param>
    void IObjectNotification.OnUpdated(Transaction transaction)
    {
    }

    /// <summary>
    /// Consume event sent by Wilson ORM.
    /// </summary>
    /// <param name="transaction">Transaction that is updating this object</param>
    void IObjectNotification.OnUpdating(Transaction transaction)
    {
    }
    #endregion


    #region Private variables
		/// <summary>
		/// Log4Net
		/// </summary>
	  private static readonly log4net.ILog m_log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		#endregion
  }
}
