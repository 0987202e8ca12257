using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Transactions;
using Evtenia.Management.Auditing.Interfaces;
using log4net;

namespace Evtenia.Management.Auditing
{
    /// <summary>
    /// Audit event factory that records every event in the security database.
    /// </summary>
    /// <remarks>
    /// <para>
    /// Each event is written by the stored procedure dbo.AuditEventInsert as soon as it is
    /// created, marked as not succeeded; <see cref="IAuditEvent.SetSucceeded"/> marks it as
    /// succeeded through dbo.AuditEventSetSucceeded. An operation that fails therefore leaves its
    /// event recorded as failed.
    /// </para>
    /// <para>
    /// The database is reached with its own connection, opened from <see cref="ConnectionString"/>
    /// for each call, outside any transaction of the caller: audit records must stay when the
    /// audited change is rolled back.
    /// </para>
    /// <para>
    /// The object graph (ObjectsForAudting.xml) defines it under the name "IAuditEventFactory";
    /// Evtenia.Management.Services's Application checks for this exact type name and sets <see cref="ConnectionString"/>.
    /// </para>
    /// </remarks>
    public class AuditEventFactory : IAuditEventFactory
    {
        #region Fields

        private static readonly ILog Log = LogManager.GetLogger(
                                              System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private const string InsertProcedure = "dbo.AuditEventInsert";
        private const string SetSucceededProcedure = "dbo.AuditEventSetSucceeded";

        private Func<string> connectionString;

        #endregion

        #region Public properties

        /// <summary>
        /// Gives the ADO.NET connection string of the security database for each call: Evtenia.Management.Services's
        /// Application reads it from the connection that the host sets on its
        /// DatabaseAccessConfigurationForEvteniaSecurity.
        /// </summary>
        public Func<string> ConnectionString
        {
            get { return connectionString; }
            set { connectionString = value; }
        }

        #endregion

        #region IAuditEventFactory methods

        /// <summary>
        /// Records one event and returns it.
        /// </summary>
        public IAuditEvent Create(string sessionId, AuditAction action, AuditTargetType targetType, string targetName,
                                  AuditParameterType parameterType, string parameterValue, int targetSubType,
                                  string configData)
        {
            AuditEventBatch batch = new AuditEventBatch(sessionId);
            batch.Add(action, targetType, targetName, parameterType, parameterValue, targetSubType, configData);
            return Create(batch);
        }

        /// <summary>
        /// Records every entry of the batch and returns one event that covers them all. A batch
        /// without entries gives an event that records nothing; no batch (a change made without a
        /// user session, as Evtenia.Management.Services's UnitOfWork commits it) gives no event.
        /// </summary>
        public IAuditEvent Create(AuditEventBatch eventBatch)
        {
            if (eventBatch == null)
            {
                return null;
            }

            List<long> eventIds = new List<long>();
            if (eventBatch.Entries.Count == 0)
            {
                return new AuditEvent(this, eventIds);
            }

            try
            {
                // Suppress: the audit rows are not part of the caller's transaction.
                using (new TransactionScope(TransactionScopeOption.Suppress))
                using (SqlConnection connection = OpenConnection())
                {
                    foreach (AuditEventEntry entry in eventBatch.Entries)
                    {
                        eventIds.Add(Insert(connection, eventBatch.SessionId, entry));
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error("Failed to record audit events of session " + eventBatch.SessionId, ex);
                throw;
            }

            Log.DebugFormat("Recorded {0} audit event(s) of session {1}", eventIds.Count, eventBatch.SessionId);
            return new AuditEvent(this, eventIds);
        }

        #endregion

        #region Internal methods

        /// <summary>
        /// Marks the given events as succeeded. Called by <see cref="AuditEvent.SetSucceeded"/>
        /// after the audited operation has completed, so a database failure here is logged and not
        /// thrown: it must not make a completed operation look failed.
        /// </summary>
        internal void SetSucceeded(IList<long> eventIds, string details)
        {
            if (eventIds.Count == 0)
            {
                return;
            }

            try
            {
                using (new TransactionScope(TransactionScopeOption.Suppress))
                using (SqlConnection connection = OpenConnection())
                {
                    foreach (long eventId in eventIds)
                    {
                        using (SqlCommand command = CreateCommand(connection, SetSucceededProcedure))
                        {
                            command.Parameters.Add("@EventId", SqlDbType.BigInt).Value = eventId;
                            command.Parameters.Add("@Details", SqlDbType.NVarChar, -1).Value = (object)details ?? DBNull.Value;
                            command.ExecuteNonQuery();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error("Failed to mark audit event(s) " + string.Join(", ", eventIds) + " as succeeded", ex);
            }
        }

        #endregion

        #region Private methods

        private SqlConnection OpenConnection()
        {
            string connectionStringValue = connectionString == null ? null : connectionString();
            if (string.IsNullOrEmpty(connectionStringValue))
            {
                throw new InvalidOperationException(
                    "The security database's connection is not set: the host sets Application.DatabaseAccessConfigurationForEvteniaSecurity.Connection.");
            }

            SqlConnection connection = new SqlConnection(connectionStringValue);
            connection.Open();
            return connection;
        }

        private static SqlCommand CreateCommand(SqlConnection connection, string procedure)
        {
            SqlCommand command = new SqlCommand(procedure, connection);
            command.CommandType = CommandType.StoredProcedure;
            return command;
        }

        /// <summary>
        /// Writes one entry and returns the id of its row.
        /// </summary>
        private static long Insert(SqlConnection connection, string sessionId, AuditEventEntry entry)
        {
            using (SqlCommand command = CreateCommand(connection, InsertProcedure))
            {
                command.Parameters.Add("@SessionId", SqlDbType.NVarChar, -1).Value = (object)sessionId ?? DBNull.Value;
                command.Parameters.Add("@Action", SqlDbType.Int).Value = (int)entry.Action;
                command.Parameters.Add("@TargetType", SqlDbType.Int).Value = (int)entry.TargetType;
                command.Parameters.Add("@TargetName", SqlDbType.NVarChar, -1).Value = (object)entry.TargetName ?? DBNull.Value;
                command.Parameters.Add("@ParameterType", SqlDbType.Int).Value = (int)entry.ParameterType;
                command.Parameters.Add("@ParameterValue", SqlDbType.NVarChar, -1).Value = (object)entry.ParameterValue ?? DBNull.Value;
                command.Parameters.Add("@TargetSubType", SqlDbType.Int).Value = entry.TargetSubType;
                command.Parameters.Add("@ConfigData", SqlDbType.NVarChar, -1).Value = (object)entry.ConfigData ?? DBNull.Value;

                // The procedure returns one row holding the new event's id.
                object id = command.ExecuteScalar();
                if (id == null || id is DBNull)
                {
                    throw new InvalidOperationException(InsertProcedure + " did not return the id of the audit event.");
                }
                return Convert.ToInt64(id);
            }
        }

        #endregion
    }
}
