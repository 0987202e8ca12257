using System;
using System.Data;
using System.Reflection;

using Evtenia.Management.RBAC.Core;
using Wilson.ORMapper;

namespace Evtenia.Management.Data.Rbac
{
  /// <summary>
  /// Data wrapper for Permission, plus implentation of Wilson ORM glue methods.
  /// </summary>
	public class PermissionWithWilson : Permission, IObjectHelper, IObjectNotification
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
        // Member names must match the mapping exactly; any other name is logged and rejected with
        // ArgumentException.
        switch (memberName)
        {
          case "m_id":
            return Id;
          case "m_uprn":
            return Uprn;
          case "m_name":
            return Name;
          default:
            string message = "Invalid Member: " + memberName;
            m_log.Error(message);
            throw new ArgumentException(message);
        }
      }
      set
      {
        // The casts assume the ORM supplies an int id, a byte array for m_uprn and a string name;
        // a different type throws InvalidCastException.
        switch (memberName)
        {
          case "m_id":
            m_id = (int)value;
            break;
          case "m_uprn":
            // m_uprn is read back after each update to compare against the stored row.
            Uprn = (byte[])value;
            break;
          case "m_name":
            Name = (string)value;
            break;
          default:
            string message = "Invalid Member: " + memberName;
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
    public void OnCreated(Transaction transaction)
    {
    }

    /// <summary>
    /// Consume event sent by Wilson ORM.
    /// </summary>
    /// <param name="transaction">Transaction that is creating this object</param>
    public void OnCreating(Transaction transaction)
    {
    }

    /// <summary>
    /// Consume event sent by Wilson ORM.
    /// </summary>
    /// <param name="transaction">Transaction that deleted this object</param>
    public void OnDeleted(Transaction transaction)
    {
    }

    /// <summary>
    /// Consume event sent by Wilson ORM.
    /// </summary>
    /// <param name="transaction">Transaction that is deleting this object</param>
    public void OnDeleting(Transaction transaction)
    {
    }

    /// <summary>
    /// Consume event sent by Wilson ORM.
    /// </summary>
    /// <param name="dataRecord">Data from database</param>
    public void OnMaterialized(IDataRecord dataRecord)
    {
    }

    /// <summary>
    /// Consume event sent by Wilson ORM.
    /// </summary>
    /// <param name="transaction">Transaction where persist error occured</param>
    /// <param name="exception">Persisetnce of object failed with this exception data</param>
    public void OnPersistError(Transaction transaction, Exception exception)
    {
    }

    /// <summary>
    /// Consume event sent by Wilson ORM.
    /// </summary>
    /// <param name="transaction">Transaction that updated this object</param>
    public void OnUpdated(Transaction transaction)
    {
    }

    /// <summary>
    /// Consume event sent by Wilson ORM.
    /// </summary>
    /// <param name="transaction">Transaction that is updating this object</param>
    public void OnUpdating(Transaction transaction)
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
