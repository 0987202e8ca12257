 

namespace Evtenia.Management.Dali
{
    /// <summary>
    /// This interface defines the persistence session contract
    /// </summary>
    public interface IPersistSession
    {
        /// <summary>
        /// Creates a nested database transaction scope.
        /// </summary>
        /// <returns></returns>
        ITransactionScope CreateNestedDatabaseTransactionScope();

        /// <summary>
        /// Creates a business logic level transaction scope.
        /// </summary>
        /// <returns></returns>
        ITransactionScope CreateBusinessTransactionScope();
    }
}
