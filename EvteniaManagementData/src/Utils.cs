using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Reflection;
using System.Globalization;
using System.Threading;

using Evtenia.Management;
using Evtenia.Management.Dali;

using log4net;
using System.Data.SqlClient;
using System.Diagnostics.CodeAnalysis;
using Evtenia.Management.Utils;

namespace Evtenia.Management.Data
{
    /// <summary>
    /// This class codes various small data layer utility functions
    /// </summary>
    public static class Utils
    {
        private static readonly ILog Log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// This method provides a common CSV format for this given build.
        /// </summary>
        /// <param name="idList">A generic list of id integers</param>
        /// <returns>A string of CSV</returns>
        /// <remarks>The term 'CSV' is not an accurate assiciation for this data. But we will keep it here for obsolete ref.</remarks>
        public static string IdList2CommaSeparatedList(IList<int> idList)
        {
            // Every id is followed by a comma, including the last; for [3, 7] the result is
            // "3,7,", and an empty list gives "".
            StringBuilder sb = new StringBuilder();
            foreach (int i in idList)
            {
                sb.Append(i).Append(",");
            }
            return sb.ToString();
        }

        /// <summary>
        /// This method converts a field of ADO object to bool
        /// </summary>
        public static bool ObjToBool(Object arg)
        {
            // DBNull maps to false; any other non-bool value makes the cast throw
            // InvalidCastException.
            if (arg == DBNull.Value)
                return false;
            return (bool)arg;
        }

        /// <summary>
        /// This  method converts a field of ADO object to int
        /// </summary>
        public static int ObjToInt(Object arg)
        {
            // DBNull maps to 0, so a null column cannot be told apart from a stored zero; the cast
            // needs a boxed int exactly.
            if (arg == DBNull.Value)
                return 0;
            return (int)arg;
        }

        /// <summary>
        /// This  method converts a field of ADO object to long
        /// </summary>
        public static long ObjToLong(Object arg)
        {
            // The cast needs a boxed long; a boxed int throws InvalidCastException.
            if (arg == DBNull.Value)
                return 0;
            return (long)arg;
        }

        /// <summary>
        /// This  method converts a field of ADO object to string
        /// </summary>
        public static string ObjToString(Object arg)
        {
            // DBNull maps to the empty string; a C# null passes through as null.
            if (arg == DBNull.Value)
                return "";
            return (string)arg;
        }

        /// <summary>
        /// This  method converts a field of ADO object to DateTime
        /// </summary>
        public static DateTime ObjToDateTime(Object arg)
        {
            // DBNull maps to DefaultValues.DbDateTime rather than DateTime.MinValue.
            if (arg == DBNull.Value)
                return DefaultValues.DbDateTime;
            return (DateTime)arg;
        }

        /// <summary>
        /// This function converts an object to a GUID
        /// </summary>
        public static Guid ObjToGuid(Object arg)
        {
            if (arg == DBNull.Value)
                return Guid.Empty;
            return (Guid)arg;
        }

        /// <summary>
        /// This method converts a null object to a database null object.
        /// </summary>
        /// <returns>arg or DBNULL object</returns>
        public static object ObjectOrDBNull(object arg)
        {
            // Only a C# null is replaced; values such as DBNull or empty strings pass unchanged.
            if (arg == null)
            {
                return DBNull.Value;
            }
            return arg;
        }

        /// <summary>
        /// This method is used to assert that the given object is not null.
        /// </summary>
        /// <param name="parameter">Object reference that we assert is not null</param>
        /// <param name="description">Explanation of the object</param>
        /// <exception cref="ArgumentNullException">If the parameter is Null</exception>
        [SuppressMessage("Microsoft.Usage", "CA2208:InstantiateArgumentExceptionsCorrectly")]
        public static void AssertNullParameter(object parameter, string description)
        {
            if (parameter == null)
            {
                string desc = "Null parameter: " + description;
                Log.Error(desc);
                throw new ArgumentNullException(desc);
            }
        }

        /// <summary>
        /// This method is used to assert that the given object is not null.
        /// </summary>
        /// <param name="parameter">Object reference that we assert is not null</param>
        /// <param name="description">Explanation of the object</param>
        /// <exception cref="GeneralException">If the parameter is Null</exception>
        public static void AssertThatObjectIsNotNull(object parameter, string description)
        {
            if (parameter == null)
            {
                string desc = "Unexpected null object: " + description;
                Log.Error(desc);
                throw new GeneralException(desc);
            }
        }

        /// <summary>
        /// This function adds an object to the UoW cache
        /// </summary>
        /// <param name="obj">Any object - only IUnitOfWorkObjects will be added</param>
        /// <param name="uowCache">IUnitOfWorkCache</param>
        public static void AddNewObjectToUnitOfWorkCache(object obj, IUnitOfWorkCache uowCache)
        {
            // Only objects that implement IUnitOfWorkObject are cached; anything else and a null
            // cache are ignored silently.
            if (uowCache == null)
            {
                // we don't have a cache here, so just return
                // cache might be null if:
                // - we call a Factory Method object not linked to any object - such as : FolderDao.CreateNew
                // - we call a Factory Method from a Dao or UnitOfWork factory which didn't pass its cache.
                return;
            }
            // only add the objects in our UoW cache managed objects.
            IUnitOfWorkObject cachedObj = obj as IUnitOfWorkObject;
            if (cachedObj == null)
            {
                return;
            }
            // if this object is already in the cache, which can happen when the same object is both in a
            // collection and as a reference to the containing object (for both verse for example), into
            // the uowCache during Uow fetch operations, we don't create an error.
            uowCache.Add(cachedObj);
        }

        /// <summary>
        /// This method executes an SQL string
        /// </summary>
        /// <param name="sql">An sql query string</param>
        /// <param name="connectionString">Database access connection string</param>
        /// <returns>True on success</returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public static bool ExecuteSql(string sql, string connectionString)
        {
            // Any failure, including opening the connection, is turned into a false return and the
            // exception is dropped.
            using (SqlConnection cn = new SqlConnection(connectionString))
            {
                try
                {
                    cn.Open();
                    using (SqlCommand cmd = cn.CreateCommand())
                    {
                        cmd.CommandText = sql;
                        cmd.CommandType = CommandType.Text;
                        cmd.ExecuteNonQuery();
                    }
                    cn.Close();
                }
                catch (Exception)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// This method executes an SQL string and returns the result as a data table
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public static DataTable ExecuteSqlAndReturnDataTable(string sql, string connectionString)
        {
            DataTable dataTable = new DataTable();
            using (SqlConnection cn = new SqlConnection(connectionString))
            {
                // Unlike ExecuteSql, exceptions here reach the caller.
                cn.Open();
                using (SqlCommand cmd = cn.CreateCommand())
                {
                    cmd.CommandText = sql;
                    cmd.CommandType = CommandType.Text;
                    using (SqlDataAdapter sqlDataAdapter = new SqlDataAdapter(cmd))
                    {
                        sqlDataAdapter.SelectCommand = cmd;
                        sqlDataAdapter.Fill(dataTable);
                    }
                }
                cn.Close();
            }
            return dataTable;
        }

        #region Utils specific to user interfaces
        /// <summary>
        /// Fetch entries to referenced by a relation by calling a Relation Fetch stored procedure
        /// </summary>
        public static DataTable FetchEntriesReferencedByRelation(ISqlConnectionContext scc, int parentId, string commandName, string parameterName)
        {
            DataTable t;
            // The scope keeps the context's connection open for the fill and return-code check.
            using (scc.CreateOpenConnectionScope())
            using (SqlCommand cmd = new SqlCommand(commandName))
            {
                cmd.CommandType = CommandType.StoredProcedure;
                scc.AttachSqlConnection(cmd);
                // The return value parameter must be present so CheckReturnCode can read the
                // stored procedure's SPError code after the fill.
                cmd.Parameters.Add("@ReturnValue", SqlDbType.Int).Direction = ParameterDirection.ReturnValue;
                cmd.Parameters.AddWithValue(parameterName, parentId);
                using (SqlDataAdapter adapt = new SqlDataAdapter(cmd))
                {
                    t = new DataTable();
                    adapt.Fill(t);
                    SPErrorHandler.CheckReturnCode(cmd);
                }
            }
            return t;
        }
        #endregion //Utils specific to user interfaces

        #region Transient error handling

        internal delegate object MethodThatMayThrowTransientError();

        /// <summary>
        /// This method handles the execution of a SQL operation that could throw
        /// </summary>
        internal static object ExecuteAndHandleTransientErrors(ISqlConnectionContext scc, MethodThatMayThrowTransientError methodToCall)
        {
            // Retries only SECException that is transient or a ConnectionException; other
            // exceptions propagate at once. With ExecutionRetryNumber 3, the method runs at most
            // three times, sleeping between failed tries.
            object returnValue = null;
            int executionCountDown = scc.DatabaseAccessConfiguration.ExecutionRetryNumber;
            // WARNING: do not retry within an active transaction
            if (scc.TransactionIsActive())
            {
                // With a countdown of 0, the loop runs once and the first transient failure is
                // rethrown, because a retried call cannot resume a transaction that the failure
                // may have ended.
                executionCountDown = 0;
            }
            do
            {
                try
                {
                    returnValue = methodToCall();
                    // There is no need to retry : the operation has executed with success
                    executionCountDown = 0;
                }
                catch (SECException exception)
                {
                    // If the error was due to a transient failure, retry
                    if (SPErrorHandler.IsTransientError(exception)
                        || exception is Evtenia.Management.Dali.ConnectionException) // we have a stale connection, we retry to establish a new connection
                    {
                        string message = string.Format(CultureInfo.InvariantCulture, "ExecuteWithTransaction: Transient error or stale connection has been detected. Retry execution countdown value={0}", executionCountDown);
                        Log.Error(message);
                        // With a countdown of 1 or less, the first failure drops it below 1 and is
                        // rethrown.
                        if ((--executionCountDown) < 1)
                        {
                            message = "ExecuteWithTransaction: Retry execution countdown value is 0. Re-throwing the transient error ...";
                            Log.Error(message);
                            throw;
                        }
                        Thread.Sleep(scc.DatabaseAccessConfiguration.MilisecondsToWaitBeforeRetry);
                    }
                    else
                    {
                        throw;
                    }
                }

            }
            while (executionCountDown > 0);
            //On success, the return value is returned
            return returnValue;
        }
        #endregion //Transient error handling
    }
}
