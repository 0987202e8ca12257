/*
 * Declares two transaction contracts: a plain one with Begin, Commit and a bool Rollback, and a
 * nested one whose Begin and Commit report the resulting NestedTransactionState.
 */
namespace Evtenia.Management.Data
{
    #region ITransaction, INestedTransaction
    public interface ITransaction
    {
        void Begin();
        void Commit();
        bool Rollback();
    }

    public interface INestedTransaction
    {
        NestedTransactionState NestedTransactionState
        {
            get;
        }
        NestedTransactionState Begin();
        NestedTransactionState Commit();
        NestedTransactionState Commit(NestedTransactionState expectedState);
        bool Rollback();
    }
    #endregion // ITransaction, INestedTransaction


}
