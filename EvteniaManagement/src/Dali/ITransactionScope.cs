using System;
 

namespace Evtenia.Management.Dali
{
    /// <summary>
    /// The TransactionScope is an artefact used to demarcate the lifetime
    /// of a transaction within a block of code. The TransactionScope informs
    /// the persistence infrastructure that transactional behaviour is required,
    /// i.e. something similar to the BEGIN and COMMIT semantics available within SQL.
    /// </summary>
    public interface ITransactionScope :  IDisposable
    {
        /// <summary>
        /// Communicates the transaction is of success state, prompting
        /// a COMMIT event. If Commit() is not explicitly called the
        /// engine will infer a ROLLBACK event.
        /// </summary>
        void Commit();
    }
}
