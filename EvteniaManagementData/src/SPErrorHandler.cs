using System;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Reflection;
using Evtenia.Management;
using log4net;
using Evtenia.Management.Dali;

namespace Evtenia.Management.Data
{
    //----------------------------------------------------------------
    //  Class SPErrorHandler Implementation
    //----------------------------------------------------------------

    /// <summary>
    /// <para>This class contains methods that deal with errors that may occur
    /// when executing a Stored Procedure and online statements.</para>
    ///
    /// <para>SP and SQL exceptions are handled in this class and converted
    /// to SEC Foundation exceptions. Also the return value of the SP is analysed
    /// and converted to a suitable SEC exception (where required) </para>
    /// </summary>
    ///
    internal static class SPErrorHandler
    {
        // SQL Server Error numbers.
        private const int TIMEOUT_EXPIRED = -2;
        /// <summary>
        /// SQL Server reports -2 for a client-side command timeout; only this value and 1205
        /// produce exceptions that IsTransientError treats as retryable.
        /// </summary>
        private const int TRANSACTION_DEADLOCKED = 1205;
        /// <summary>
        /// Both duplicate-key numbers map to the same DuplicateDataException, so callers cannot
        /// tell a unique index from a primary key violation.
        /// </summary>
        private const int CANNOT_INSERT_DUPLICATE_KEY_ROW = 2601;
        private const int DUPLICATE_KEY_VIOLATION = 2627;
        /// <summary>
        /// These three network numbers become ConnectionException, which IsTransientError returns
        /// false for, so they are not retried.
        /// </summary>
        private const int NETWORK_BUFFER_ERROR = 232;
        private const int NETWORK_RECEIVE_ERROR = 233;
        private const int NETWORK_SEND_ERROR = 10054;

        // Stored procedure return values.
        private const int RETURN_VALUE_SUCCESS = 0;
        /// <summary>
        /// Return codes not listed here fall through to SPException carrying the raw code.
        /// </summary>
        private const int RETURN_VALUE_INVALID_INPUT = 1;
        private const int RETURN_VALUE_DUPLICATE_ENTITY = 8;
        private const int RETURN_VALUE_NOT_FOUND = 22;
        private const int RETURN_VALUE_OPERATION_FAILED = 38;

        private static readonly ILog m_log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Return true if the given exception is a transient error.
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        internal static bool IsTransientError(SECException e)
        {
            // Deadlocks and timeouts are transient errors.
            //
            // Connection errors are permanent errors and are
            // not treated as transient.
            //

            if (e is DeadlockException)
            {
                // Only the exception types themselves are checked; a GeneralException that wraps a
                // deadlock is not treated as transient.
                return true;
            }

            if (e is Evtenia.Management.Dali.TimeoutException)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// If the specified exception is a stored procedure-specific
        /// exception, this method converts the exception to one from SECException
        /// otherwise exception is just forwarded to a higher layer.
        /// </summary>
        /// <param name="e"></param>
        internal static void AnalyseAndConvertException(Exception e)
        {
            // Kept as the message when the exception is not a SqlException at all.
            string errorMsg = "Unexpected error.";
            // This method never returns normally: every branch throws, so callers may rely on
            // control not passing the call.
            SqlException sqlException = e as SqlException;

            if (sqlException != null)
            {
                if (sqlException.Number == TIMEOUT_EXPIRED)
                {
                    errorMsg = "Timeout error.";
                    m_log.Warn(errorMsg, sqlException);
                    // The timeout and deadlock exceptions do not carry the original SqlException
                    // as inner exception; only the log entry keeps it.
                    throw new Evtenia.Management.Dali.TimeoutException(errorMsg);
                }
                else if (sqlException.Number == TRANSACTION_DEADLOCKED)
                {
                    errorMsg = "Command execution has been aborted to resolve deadlock.";
                    m_log.Warn(errorMsg, sqlException);
                    throw new DeadlockException(errorMsg);
                }
                else if (sqlException.Number == CANNOT_INSERT_DUPLICATE_KEY_ROW
                      || sqlException.Number == DUPLICATE_KEY_VIOLATION)
                {
                    errorMsg = "Command execution attempted to violate unique index or primary key.";
                    // This warning is logged without the SqlException, unlike the other branches.
                    m_log.Warn(errorMsg);
                    throw new DuplicateDataException(errorMsg, e);
                }
                else if (sqlException.Number == NETWORK_BUFFER_ERROR
                    || sqlException.Number == NETWORK_RECEIVE_ERROR
                    || sqlException.Number == NETWORK_SEND_ERROR)
                {
                    errorMsg = "Unexpected network error.";
                    m_log.Warn(errorMsg, sqlException);
                    throw new ConnectionException(errorMsg, e);
                }
                else
                {
                    // Unknown numbers are logged at error level and still carried as the inner
                    // exception, e.g. "Unexpected SQL error: 547".
                    errorMsg = "Unexpected SQL error: " + sqlException.Number.ToString(CultureInfo.InvariantCulture);
                    m_log.Error(errorMsg, sqlException);
                    throw new GeneralException(errorMsg, e);
                }
            }
            else
            {
                m_log.Error(errorMsg, e);
                throw new GeneralException(errorMsg, e);
            }
        }

        /// <summary>
        /// Extract and check the return value contained in the first parameter of the command.
        /// </summary>
        /// <param name="cmd"></param>
        ///
        internal static void CheckReturnCode(SqlCommand cmd)
        {
            Utils.AssertNullParameter(cmd, "Null parameter cmd passed to CheckReturnCode");

            // The return code is read only after execution, so it must follow any exception
            // handling by the caller.
            int returnValue = ExtractReturnValue(cmd);
            if (returnValue == RETURN_VALUE_SUCCESS)
            {
                return;
            }

            string msg = "Call to SP " + cmd.CommandText + " returned error code " +
                returnValue.ToString(CultureInfo.InvariantCulture);
            // Codes are tested in this order but are distinct, so order does not change the
            // outcome; 0 has already returned.
            if (returnValue == RETURN_VALUE_INVALID_INPUT)
            {
                throw new ArgumentException(msg);
            }
            if (returnValue == RETURN_VALUE_NOT_FOUND)
            {
                throw new ObjectNotFoundException(msg);
            }
            if (returnValue == RETURN_VALUE_DUPLICATE_ENTITY)
            {
                throw new DuplicateDataException(msg);
            }
            if (returnValue == RETURN_VALUE_OPERATION_FAILED)
            {
                throw new InvalidOperationException(msg);
            }
            // Any nonzero code not matched above, including negative ones.
            throw new SPException(returnValue);
        }

        /// <summary>
        /// Interrogate and extract the return value of a stored procedure.
        /// The return value is in the first parameter in the parameter list of the
        /// specified SqlCommand. If any of the checks fail we throw an exception.
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        private static int ExtractReturnValue(SqlCommand cmd)
        {
            // The return value must be parameter 0; GeneralCommandMetadata always places it first.
            if (cmd.Parameters.Count == 0)
            {
                m_log.Error("Command object does not contain any parameters");
                throw new GeneralException("Command object does not contain any parameters");
            }
            SqlParameter returnValData = cmd.Parameters[0];
            if (returnValData.Direction != ParameterDirection.ReturnValue)
            {
                m_log.Error("Return value parameter not found: it should be always first in the parameter list");
                throw new GeneralException("Return value parameter not found: it should be always first in the parameter list");
            }
            // A parameter that was never filled also ends up here; a DBNull value would instead
            // fail the cast below.
            if (returnValData.Value == null)
            {
                m_log.Error("Null value object retrieved as return value from the SP call");
                throw new GeneralException("Null value object retrieved as return value from the SP call");
            }
            // Direct unboxing cast: the value must be a boxed int, otherwise InvalidCastException
            // is thrown.
            return ((int)returnValData.Value);
        }
    }
}
