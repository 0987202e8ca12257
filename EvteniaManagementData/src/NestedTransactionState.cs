using System;
using System.Text;


namespace Evtenia.Management.Data
{
	/// <summary>
	/// This struct as used to store the state of a database transaction.
  /// The values are stored in a way that allows support of NESTED database transaction.
	/// </summary>
	public struct NestedTransactionState
	{
    #region Internal constructors
    /// <summary>
    /// Constructs a NestedTransaction
    /// </summary>
    /// <param name="transactionID">The IntTransaction Id, if NOT correct Persist(Object) will not work</param>
    /// <param name="transactionLevel">The database transaction nesting level, 0 signifies no transaction</param>
    internal NestedTransactionState(int transactionID, int transactionLevel)
    {
      this.m_transactionID = transactionID;
      // A level of 0 signifies no open transaction.
      this.m_transactionLevel = transactionLevel;
    }
    #endregion

    #region Properties
    /// <summary>
    /// This is the Transaction Id of the current transaction.
    /// </summary>
    public int TransactionID
    {
      get { return m_transactionID; }
    }
    /// <summary>
    /// This is the level of the transaction.
    /// </summary>
    public int TransactionLevel
    {
      get { return m_transactionLevel; }
    }
    #endregion

    #region Class helper methods
    /// <summary>
    /// Method for checking if the current state equals another state.
    /// </summary>
    /// <param name="left">NestedTransaction to check with</param>
    /// <param name="right">NestedTransaction to check with</param>
    /// <returns>True if the current state equals the state of the other object, false otherwise</returns>
    public static bool operator ==(NestedTransactionState left, NestedTransactionState right)
    {
      // Delegates to Equals, which compares both TransactionID and TransactionLevel; boxing
      // happens because Equals takes an object.
      return left.Equals(right);
    }

    /// <summary>
    /// Method for checking if the current state is not equal to another state.
    /// </summary>
    /// <param name="left">NestedTransaction to check with</param>
    /// <param name="right">NestedTransaction to check with</param>
    /// <returns>True if the current state differs from the state of the other object, false otherwise</returns>
    public static bool operator !=(NestedTransactionState left, NestedTransactionState right)
    {
      // Defined in terms of == so the two operators can never disagree.
      return !(left == right);
    }
    #endregion

    #region Class property overrides

    /// <summary>
    /// Method to see if current object state and obj are the same
    /// </summary>
    /// <param name="obj">The object to compare the current object with, of type NestedTransaction</param>
    /// <returns>True if obj is of type NestedTranscation and the state is the same as the current instance</returns>
    public override bool Equals(object obj)
    {
      if (obj == null)
      {
        return false;
      }

      // Rejects any other type, including a boxed value of a different struct with the same
      // fields.
      if (this.GetType() != obj.GetType())
      {
        return false;
      }

      NestedTransactionState nestedTrans = (NestedTransactionState)obj;

      // Two states are equal only when both the id and the nesting level match; a level of 0 means
      // no transaction.
      return (this.TransactionID == nestedTrans.TransactionID) && (this.TransactionLevel == nestedTrans.TransactionLevel);
    }

    /// <summary>
    /// Method that outputs a string representation of the current NestedTransaction
    /// </summary>
    /// <returns>string representing the current NestedTransaction</returns>
    public override string ToString()
    {
      StringBuilder sb = new StringBuilder();
      // Produces, for id 5 and level 2, "TransactionID<5>TransactionLevel<2>".
      sb.Append("TransactionID<").Append(TransactionID).Append(">");
      sb.Append("TransactionLevel<").Append(TransactionLevel).Append(">");
      return sb.ToString();
    }

    /// <summary>
    /// Method to get the HashCode of the current NestedTransaction.
    /// </summary>
    /// <returns>HashCode of the current NestedTransaction.</returns>
    public override int GetHashCode()
    {
      // Uses the default value-type hash, which is computed from the struct's field values.
      return base.GetHashCode();
    }
    #endregion

    #region Fields
    private int m_transactionID;
    private int m_transactionLevel;
    #endregion
  }
}
