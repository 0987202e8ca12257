/*
 * Emulates nesting on top of a single ADO.NET transaction per SqlConnection: each Begin raises a
 * level counter and each Commit lowers it. Only a Begin at level 0 opens the real transaction, and
 * only the Commit that brings the level back to 0 commits it. Each new real transaction gets the
 * next id, and Begin and Commit return the current (id, level) pair, so a caller can check that it
 * commits at the level it opened. Rollback drops the whole transaction whatever the level, and
 * detected misuse or a failed Begin or Commit resets to no transaction, level 0, id 0 before
 * throwing.
 */
using System;
using System.Data.SqlClient;

using log4net;

namespace Evtenia.Management.Data
{
    /// <summary>
    /// Encapsulates the management of nested transactions.
    /// ADO.NET does not support nested transactions. So we track
    /// the transaction level and only when the top-level transaction
    /// exits we actually commit or rollback the underlying ADO.NET transaction.
    /// </summary>
    class NestedSqlTransaction : INestedTransaction
    {
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        // /////////////////
        // fields
        // /////////////////
        readonly SqlConnection connection;
        /// <summary>
        /// Null whenever no real transaction is open; it is set only by a Begin at level 0.
        /// </summary>
        SqlTransaction transaction;

        // Positive integer value for keeping track of the transaction count
        int transactionId;

        // Transaction levels follow the pattern Begin(1), Begin(2), Commit, Commit
        int transactionLevel;

        // ///////////////////
        // constructors
        // ///////////////////
        internal NestedSqlTransaction(SqlConnection cn)
        {
            // Starts from the empty state: no transaction, level 0, id 0.
            Invalidate();

            if (cn == null)
            {
                log.Error("Null connection reference passed to NestedSqlTransaction constructor");
                throw new GeneralException("Null connection reference passed to NestedSqlTransaction constructor");
            }
            connection = cn;
        }

        /// <summary>
        /// Resetting the id to 0 means the next Begin yields id 1 again, so an id only tells
        /// transactions apart between resets.
        /// </summary>
        void Invalidate()
        {
            transaction = null;
            transactionLevel = 0;
            transactionId = 0;
        }

        internal SqlTransaction SqlTransaction
        {
            get { return transaction; }
        }

        #region INestedTransaction Members

        public NestedTransactionState Begin()
        {
            // Example: Begin, Begin, Commit, Commit passes through levels 1, 2, 1, 0; only the
            // first Begin calls BeginTransaction and only the last Commit calls Commit on it.
            if (transactionLevel == 0)
            {
                if (transaction != null)
                {
                    Invalidate();
                    log.Error("There should have been no current transaction instance when calling Begin at level 0 ");
                    throw new System.InvalidOperationException("There should have been no current transaction instance when calling Begin at level 0 ");
                }

                // Create a new transaction
                try
                {
                    transaction = connection.BeginTransaction();
                    transactionId++;
                }
                catch (Exception e)
                {
                    Invalidate();
                    log.Error("BeginTransaction operation failed");
                    throw new GeneralException("BeginTransaction operation failed", e);
                }
            }

            transactionLevel++;

            // Built from the id and level after the increment, e.g. (1, 1) for the outermost Begin
            // and (1, 2) for the next one.
            return NestedTransactionState; // return copy
        }

        public NestedTransactionState Commit(NestedTransactionState expectedState)
        {
            // The expected state is the one the matching Begin returned; with (1, 1) and then (1,
            // 2) handed out, the inner holder must commit first, while the level is still 2.
            if (expectedState.TransactionID != transactionId)
            {
                Invalidate();
                log.Error("Commit called on transaction ID different from the expected");
                throw new InvalidOperationException("Commit called on transaction ID different from the expected");
            }

            if (expectedState.TransactionLevel != transactionLevel)
            {
                Invalidate();
                log.Error("Commit called on transaction level different from the expected");
                throw new InvalidOperationException("Commit called on transaction level different from the expected");
            }
            return Commit();
        }

        /// <summary>
        /// The unchecked variant: it lowers the level without comparing it against a saved state.
        /// </summary>
        public NestedTransactionState Commit()
        {
            if (transactionLevel == 0)
            {
                Invalidate();
                log.Error("Called Commit from transaction level 0");
                throw new InvalidOperationException("Called Commit from transaction level 0");
            }

            transactionLevel--;

            if (transactionLevel == 0)
            {
                // Commit the underlying ADO.NET transaction
                try
                {
                    transaction.Commit();
                }
                catch (Exception e)
                {                    
                    Invalidate();
                    log.Error("Commit operation failed");
                    throw new GeneralException("Commit operation failed", e);
                }
                finally
                {
                    // Runs whether or not the commit succeeded, so level 0 never keeps a finished
                    // transaction.
                    transaction = null;
                }
            }
            return NestedTransactionState; // return copy
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public bool Rollback()
        {
            // The id is kept, and the level is 0 afterwards, so an outer Commit(expectedState)
            // finds a level different from the one it saved.
            bool result = true;

            // set transaction level to 0 which has the effect that further calls to
            // Commit() will have no effect
            transactionLevel = 0;

            // Any exception from the rollback, including having no open transaction, is swallowed
            // and shows only as a false return value.
            try
            {
                // Roll back the underlying ADO.NET transaction
                transaction.Rollback();
            }
            catch
            {
                result = false;
            }
            finally
            {
                transaction = null;
            }

            return result;
        }

        public NestedTransactionState NestedTransactionState
        {
            // A new value is built on each read, so a held copy does not follow later changes.
            get { return new NestedTransactionState(transactionId, transactionLevel); }
        }

        #endregion INestedTransaction Members
    }
}
