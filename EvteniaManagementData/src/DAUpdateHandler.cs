using System.Data;
using System.Data.SqlClient;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using log4net;

namespace Evtenia.Management.Data
{
    /// <summary>
    /// Runs DataAdapter updates and sends each row result through the stored procedure error
    /// checks.
    /// </summary>
    public static class DAUpdateHandler
    {
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        //*---------------------------------------------------------
        // Summary: Updates the database, generic version
        //---------------------------------------------------------

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        internal static void DAUpdate(SqlDataAdapter da, System.Data.DataTable dt)
        {
            try
            {
                // The handler is attached only for this call, and the finally block removes it, so
                // handlers do not pile up on an adapter that is reused.
                da.RowUpdated += (new SqlRowUpdatedEventHandler(da_RowUpdated));
                da.Update(dt);
            }
            catch (SECException)
            {
                // These exception types are rethrown unchanged; all other exceptions are logged
                // and passed to the converter.
                throw;
            }
            catch (ArgumentException)
            {
                throw;
            }
            catch (InvalidOperationException)
            {
                throw;
            }
            catch (Exception e)
            {
                log.ErrorFormat("Exception thrown while updating from DataAdapter with select command {0} ({1}: {2}).",
                    da.SelectCommand != null ? da.SelectCommand.CommandText : "???",
                    e.GetType(),
                    e.Message);
                SPErrorHandler.AnalyseAndConvertException(e);
            }
            finally
            {
                // A new delegate of the same static method compares equal to the one added, so
                // this removes the handler that was attached.
                da.RowUpdated -= (new SqlRowUpdatedEventHandler(da_RowUpdated));
            }
        }

        private static void da_RowUpdated(object sender, SqlRowUpdatedEventArgs ev)
        {
            SqlCommand sqlCommand = ev.Command;
            // A row error is converted through the same handler as other errors; when a row
            // succeeds, the command's return code is checked instead.
            if (ev.Errors != null)
            {
                log.ErrorFormat("Exception thrown by command {0} ({1}: {2}).",
                    ev.Command != null ? ev.Command.CommandText : "???",
                    ev.Errors.GetType(),
                    ev.Errors.Message);
                // An exception has been thrown. Assignment of this exception to
                // the error-prop of the row did not work before. Therfore this
                // method does not longer use the SqlException class but expects
                // an general Exception class to be used.
                // If, for some reason, the SqlException class must be taken
                // again, your best practice is to use the Update(DataSet)
                // method.
                SPErrorHandler.AnalyseAndConvertException(ev.Errors);
            }
            else
            {
                SPErrorHandler.CheckReturnCode(sqlCommand);
            }
        }
    }
}
