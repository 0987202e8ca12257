/*
 * Runs periodic upkeep of encryption key backup sessions and records errors against endpoints,
 * using EncryptionKeyBackupSql on the connection taken from the injected database session.
 * AfterPropertiesSet reads clamped timing settings, registers one Quartz job whose data map holds
 * this instance, and starts the scheduler that Start, Pause, Resume and Stop then control. The
 * upkeep methods read session rows and drop any row lacking an address or GUID. They then send
 * backup requests or acknowledges through MessageReceiver, clear errors, or log. Database work
 * runs inside PerformDatabaseOperation, which logs and swallows every exception raised by its
 * delegate, so the SaveSessionState overloads report such failures as -1.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;

using Quartz;
using Quartz.Impl;

using log4net;

using Spring.Objects.Factory;

using Evtenia.Management.Data;
using Evtenia.Management.Data.Encryption;
using Evtenia.Management.Dali;
using Evtenia.Management.Encryption;
using Evtenia.Management.Utils;

namespace Evtenia.Management.Services.Encryption
{
    /// <summary>
    /// Implements application-specific operations for key backup sessions and error logging.
    /// </summary>
    internal class KeyBackupService : IInitializingObject
    {
        /// <summary>
        /// Lower and upper bounds passed to ReadNumericSettingWithLimits, which clamps configured
        /// values into them. The retry limit has only an upper bound here; RecoverFailedSessions
        /// supplies 0 as its lower bound.
        /// </summary>
        public const int EncryptionKeyBackupSessionExpiryPeriodInMinutesMin = 1;
        public const int EncryptionKeyBackupSessionExpiryPeriodInMinutesMax = 20160;
        public const int EncryptionKeyBackupMaxRetriesAfterFailureMax = 100;
        public const int EncryptionKeyBackupScheduledJobPeriodInSecondsMin = 5;
        public const int EncryptionKeyBackupScheduledJobPeriodInSecondsMax = 3600;
        public const int EncryptionKeyBackupScheduledJobStartupDelayInSecondsMin = 10;
        public const int EncryptionKeyBackupScheduledJobStartupDelayInSecondsMax = 3600;

        private static readonly ILog Log = LogManager.GetLogger(typeof(KeyBackupService));

        #region Properties

        /// <summary>
        /// Injected outbound channel, used to send backup requests to failed endpoints and
        /// acknowledges to endpoints whose backup was received.
        /// </summary>
        public MessageReceiver MessageReceiver { get; set; }

        /// <summary>
        /// Injected holder whose PersistSession supplies the SQL connection context for every
        /// EncryptionKeyBackupSql created here.
        /// </summary>
        public IDatabaseSessionHolder DatabaseSessionHolder { get; set; }

        /// <summary>
        /// Injected source of the numeric settings read by ReadNumericSettingWithLimits, and of
        /// their default values.
        /// </summary>
        public ISystemEnvironment SystemEnvironment { get; set; }

        private ISqlConnectionContext SqlConnectionContext
        {
            get
            {
                // The persist session must implement IPersistSessionContext. The assert below only
                // checks this in debug builds.
                var context = DatabaseSessionHolder.PersistSession as IPersistSessionContext;

                Debug.Assert(context != null, "context is null.");

                return context.SqlConnectionContext;
            }
        }

        /// <summary>
        /// Assigned only at the end of AfterPropertiesSet, so Start, Pause, Resume and Stop depend
        /// on that method having run first.
        /// </summary>
        private IScheduler Scheduler { get; set; }

        #endregion // Properties

        #region Operations for scheduled tasks

        /// <summary>
        /// Starts the service, causing the scheduled tasks to begin running.
        /// </summary>
        public void Start()
        {
            // AfterPropertiesSet has already started the scheduler, so this call mainly restarts
            // jobs after a standby.
            Scheduler.Start();
        }

        /// <summary>
        /// Pauses the service, allowing the scheduled tasks to be resumed later.
        /// </summary>
        public void Pause()
        {
            Scheduler.PauseAll();
        }

        /// <summary>
        /// Resumes the service after having been paused, allowing the scheduled tasks to run again.
        /// </summary>
        public void Resume()
        {
            Scheduler.ResumeAll();
        }

        /// <summary>
        /// Stops the service permanently.
        /// </summary>
        public void Stop()
        {
            // Passing true makes Quartz wait for running job executions to finish before
            // returning. A shut-down scheduler cannot be started again.
            Scheduler.Shutdown(true);
        }

        /// <summary>
        /// Retries sessions that have failed too many times for a given endpoint.
        /// </summary>
        public void RecoverFailedSessions()
        {
            // Clamped to the range 0 to 100. With 0, any failed session whose Total is above zero
            // counts as over the limit.
            var failureRetryLimit = this.ReadNumericSettingWithLimits(SystemVariableName.EncryptionKeyBackupMaxRetriesAfterFailure, 0, EncryptionKeyBackupMaxRetriesAfterFailureMax);
            // Filled inside the database delegate and then consumed after it, so errors are logged
            // in separate database operations once the read has finished.
            var endpointsWithTooManyFailures = new List<KeyValuePair<string, string>>();  // SessionGuid/EndpointAddress

            PerformDatabaseOperation("Retrying failed key backup sessions.", delegate
                {
                    var sql = new EncryptionKeyBackupSql(this.SqlConnectionContext);
                    // RetryLimitReached is true only when Total is strictly greater than the
                    // limit. For example, with a limit of 3, a Total of 3 is retried and a Total
                    // of 4 is reported.
                    var initialFailedSessions = (from row in sql.GetSessionsByState((int)KeyBackupSessionState.Failed).AsEnumerable()
                        let session = new {
                                              EndpointAddress = row.Field<string>("MessageSystemAddress"), 
                                              SessionGuid = row.Field<string>("SessionGUID"), 
                                              Total = row.Field<int>("Total"), 
                                              RetryLimitReached = row.Field<int>("Total") > failureRetryLimit
                                          }
                        where !String.IsNullOrEmpty(session.EndpointAddress) && !String.IsNullOrEmpty(session.SessionGuid)
                        select session).ToList();

                    // Added before any backup request is sent. If a send throws part way through,
                    // the endpoints already found over the limit are still logged after the
                    // delegate returns.
                    endpointsWithTooManyFailures.AddRange(from session in initialFailedSessions
                                                          where session.RetryLimitReached
                                                          select new KeyValuePair<string, string>(session.SessionGuid, session.EndpointAddress));

                    // Sessions under the limit get a fresh backup request to their endpoint
                    // address. A send that throws stops the remaining sends, and
                    // PerformDatabaseOperation logs the exception.
                    var retrySessionsToEndpoints = (from session in initialFailedSessions
                                                    where !session.RetryLimitReached
                                                    select session).ToList();

                    if (retrySessionsToEndpoints.Count > 0)
                    {
                        Log.InfoFormat(CultureInfo.InvariantCulture, "Sending Get to {0} endpoint(s).", retrySessionsToEndpoints.Count());

                        retrySessionsToEndpoints.ForEach(session => this.MessageReceiver.SendBackupRequest(session.EndpointAddress));
                    }
                    /*
                     *  NOTE: We do not attempt to stop any tasks during this retransmission.
                     */
                });

            /*
             * Log the error if the failure retry limit has been reached for any.
             */
            if (endpointsWithTooManyFailures.Count > 0)
            {
                // One summary warning, followed by one error row per session over the limit, each
                // stamped with the current UTC time.
                Log.WarnFormat(CultureInfo.InvariantCulture, "Key backup session count has exceeded the configured limit of {0} for {1} endpoint(s).", failureRetryLimit, endpointsWithTooManyFailures.Count());
            }
            // Each call runs in its own PerformDatabaseOperation, so one failed insert does not
            // prevent the others.
            endpointsWithTooManyFailures.ForEach(pair => LogErrorAgainstEndpoint(pair.Key, pair.Value, DateTime.UtcNow, KeyBackupErrorCode.TooManyConsecutiveSessionsHaveFailed));
        }

        /// <summary>
        /// Automatically fails sessions that have been in progress for too long.
        /// </summary>
        public void AutoFailIncompleteSessions()
        {
            // The setting is clamped to 1 to 20160 minutes and passed as the minutes argument of
            // TimeSpan. For example, a setting of 60 gives a cutoff one hour before now.
            var expiryTime = (DateTime.UtcNow.Subtract(new TimeSpan(0, this.ReadNumericSettingWithLimits(SystemVariableName.EncryptionKeyBackupSessionExpiryPeriodInMinutes, EncryptionKeyBackupSessionExpiryPeriodInMinutesMin, EncryptionKeyBackupSessionExpiryPeriodInMinutesMax), 0)));

            PerformDatabaseOperation("Auto-fail incomplete key backup sessions.", delegate
                {
                    var sql = new EncryptionKeyBackupSql(this.SqlConnectionContext);
                    // Rows returned by AutoFailSessions are treated as the sessions it failed.
                    // Here they are only logged; no error is recorded against their endpoints.
                    var affectedSessions = sql.AutoFailSessions(expiryTime).AsEnumerable()
                                              .Select(row => new { EndpointAddress = row.Field<string>("MessageSystemAddress"), SessionGuid = row.Field<string>("SessionGUID") })
                                              .Where(pair => !String.IsNullOrEmpty(pair.EndpointAddress) && !String.IsNullOrEmpty(pair.SessionGuid))
                                              .ToList();

                    if (affectedSessions.Count > 0)
                    {
                        Log.InfoFormat(CultureInfo.InvariantCulture, "Auto-failed key backup sessions for {0} computer(s).", affectedSessions.Count());

                        // One warning per auto-failed session, in addition to the summary count
                        // above.
                        affectedSessions.ForEach( pair => 
                                                  Log.WarnFormat(CultureInfo.InvariantCulture, "Auto-failed key backup session {0} for endpoint with address {1}.", pair.SessionGuid, pair.EndpointAddress));
                    }
                });
        }

        /// <summary>
        /// Automatically completes the current set of sessions, where their backup has been saved.
        /// </summary>
        public void AutoCompleteSessions()
        {
            PerformDatabaseOperation("Auto-completing recent key backup sessions.", delegate
                {
                    var sql = new EncryptionKeyBackupSql(this.SqlConnectionContext);

                    // Rows returned are treated as the sessions that were completed. Their
                    // endpoints then have all logged errors cleared.
                    var dataTable = sql.AutoCompleteSessions();

                    var sessionControllersToEndpoints = dataTable.AsEnumerable()
                                                                 .Select(row => new { EndpointAddress = row.Field<string>("MessageSystemAddress"), SessionGuid = row.Field<string>("SessionGUID") })
                                                                 .Where(pair => !String.IsNullOrEmpty(pair.EndpointAddress) && !String.IsNullOrEmpty(pair.SessionGuid))
                                                                 .ToList();

                    if (sessionControllersToEndpoints.Count > 0)
                    {
                        Log.InfoFormat(CultureInfo.InvariantCulture, "Auto-completed key backup sessions for {0} computer(s).", sessionControllersToEndpoints.Count());

                        // Each clear runs its own nested PerformDatabaseOperation, so a failure
                        // for one endpoint is logged and the loop continues with the next.
                        sessionControllersToEndpoints.ForEach(pair => this.ClearErrorsLoggedAgainstEndpoint(pair.EndpointAddress));
                    }
                });
        }

        /// <summary>
        /// Acknowledges the current set of backups, allowing the SC to complete tidying up if it didn't receive earlier acknowledges.
        /// </summary>
        public void AcknowledgeOutstanding()
        {
            PerformDatabaseOperation("Acknowledging recent key backups.", delegate
                {
                    var sql = new EncryptionKeyBackupSql(this.SqlConnectionContext);

                    // Every session still in the BackupReceived state gets an Acknowledge on each
                    // run. An endpoint therefore keeps receiving one until the session leaves that
                    // state.
                    var sessionControllersToEndpoints = sql.GetSessionsByState((int)KeyBackupSessionState.BackupReceived).AsEnumerable()
                                                         .Select(row => new { EndpointAddress = row.Field<string>("MessageSystemAddress"), SessionGuid = row.Field<string>("SessionGUID") })
                                                         .Where(pair => !String.IsNullOrEmpty(pair.EndpointAddress) && !String.IsNullOrEmpty(pair.SessionGuid))
                                                         .ToList();

                    if (sessionControllersToEndpoints.Count > 0)
                    {
                        Log.InfoFormat(CultureInfo.InvariantCulture, "Sending Acknowledge to {0} computer(s).", sessionControllersToEndpoints.Count());

                        sessionControllersToEndpoints.ForEach(pair => this.MessageReceiver.SendAcknowledge(pair.SessionGuid, pair.EndpointAddress));
                    }
                });
        }

        #endregion // // Operations for scheduled tasks

        /// <summary>
        /// Clears errors logged against an endpoint. If the endpoint was persistently failing to transfer/backup its KBP
        /// then it will be able to start retrying again.
        ///
        /// See also EncryptionKeyBackupSql.ClearError.
        /// </summary>
        /// <param name="endpointAddress"></param>
        public void ClearErrorsLoggedAgainstEndpoint(string endpointAddress)
        {
            // The description doubles as the debug log line and as the operation name in any
            // failure warning.
            PerformDatabaseOperation(String.Format(CultureInfo.InvariantCulture, "Clearing key backup errors against endpoint with address {0}.", endpointAddress), delegate
                {
                    var sql = new EncryptionKeyBackupSql(this.SqlConnectionContext);
                    // Collects the integer value of every defined KeyBackupErrorCode, so all known
                    // codes are cleared for the endpoint in one call.
                    var errorCodes = (from KeyBackupErrorCode ec in Enum.GetValues(typeof(KeyBackupErrorCode)) select (int)ec).ToArray();

                    sql.ClearError(endpointAddress, errorCodes);

                    Log.InfoFormat(CultureInfo.InvariantCulture, "Cleared all key backup errors against endpoint with address {0}.", endpointAddress);
                });
        }

        /// <summary>
        /// The error code is stored both as text and as an integer. A code string that is not a
        /// KeyBackupErrorCode name is stored with the Unknown integer.
        /// </summary>
        public void LogErrorAgainstEndpoint(string sessionGuid, string endpointAddress, DateTime timestamp, string errorCode, params KeyValuePair<string, string>[] inserts)
        {
            var sql = new EncryptionKeyBackupSql(this.SqlConnectionContext);

            // Each insert renders as "key=value" with both sides trimmed. An insert whose key is
            // null or empty becomes an empty string, and its value is ignored.
            var renderedInserts = from pair in inserts
                                  select String.IsNullOrEmpty(pair.Key)
                                             ? String.Empty
                                             : pair.Key.Trim() + "=" + pair.Value.Trim();
            var renderedInsertsList = renderedInserts.ToList();

            // Pads the list to exactly five entries, because AddOrUpdateError takes five insert
            // arguments. For example, a single insert ("Size", " 10 ") gives "Size=10" followed by
            // four empty strings. Inserts beyond the fifth are never passed on.
            renderedInsertsList.AddRange(Enumerable.Repeat(String.Empty, Math.Max(0, 5 - renderedInsertsList.Count)));

            var description = String.Format(CultureInfo.InvariantCulture, "Adding key backup error {2}, timestamp {3} against endpoint with the address {1} within the context of session {0}.", sessionGuid, endpointAddress, errorCode, timestamp);

            PerformDatabaseOperation(description, delegate
                {
                    // DateTime.MinValue is replaced by DefaultValues.DbDateTime before it reaches
                    // the database.
                    sql.AddOrUpdateError(endpointAddress, (timestamp == DateTime.MinValue) ? DefaultValues.DbDateTime : timestamp, string.Empty, sessionGuid, KeyBackupErrorCodeToInt(errorCode), errorCode, renderedInsertsList[0], renderedInsertsList[1], renderedInsertsList[2], renderedInsertsList[3], renderedInsertsList[4]);

                    Log.InfoFormat(CultureInfo.InvariantCulture, "Added key backup error {2}, timestamp {3} against endpoint with address {1} within the context of session {0}.", sessionGuid, endpointAddress, errorCode, timestamp);
                });
        }

        /// <summary>
        /// Convenience overload: the enum is passed by name, and KeyBackupErrorCodeToInt converts
        /// that name back to the same value.
        /// </summary>
        public void LogErrorAgainstEndpoint(string sessionGuid, string endpointAddress, DateTime timestamp, KeyBackupErrorCode errorCode, params KeyValuePair<string, string>[] inserts)
        {
            LogErrorAgainstEndpoint(sessionGuid, endpointAddress, timestamp, errorCode.ToString(), inserts);
        }

        /// <summary>
        /// Saves the session state (e.g. after an event or duration expiry).
        /// </summary>
        /// <param name="sessionGuid"></param>
        /// <param name="endpointAddress"></param>
        /// <param name="sessionState">The state of the session before transitions. KeyBackupSessionState.BackupReceived and KeyBackupSessionState.Unknown are considered invalid for this type of operation.</param>
        public int SaveSessionState(string sessionGuid, string endpointAddress, KeyBackupSessionState sessionState)
        {
            // These checks run before the try in PerformDatabaseOperation, so a contract failure
            // is not swallowed by it.
            Contract.Requires(!String.IsNullOrEmpty(sessionGuid), "sessionGuid must not be null or empty.");
            Contract.Requires(!String.IsNullOrEmpty(endpointAddress), "endpointAddress must not be null or empty.");
            Contract.Requires(sessionState != KeyBackupSessionState.BackupReceived, "sessionState must not be BackupReceived.");
            Contract.Requires(sessionState != KeyBackupSessionState.Unknown, "sessionState must not be Unknown.");

            var description = String.Format(CultureInfo.InvariantCulture, "Updating key backup session state to {2} during session {0} with the endpoint with address {1}.", sessionGuid, endpointAddress, sessionState);

            // Starts at -1 so that the caller gets -1 when the delegate throws before assigning.
            // The private overload also returns -1 when the state row is not saved.
            var sessionId = -1;
            PerformDatabaseOperation(description, () => sessionId = this.SaveSessionState(sessionGuid, endpointAddress, sessionState, null));
            return sessionId;
        }

        /// <summary>
        /// Saves the session state and message to the database.
        /// </summary>
        /// <param name="sessionGuid"></param>
        /// <param name="endpointAddress"></param>
        /// <param name="sessionState">The state of the session before transitions. KeyBackupSessionState.BackupReceived and KeyBackupSessionState.Unknown are considered invalid for this type of operation.</param>
        /// <param name="messageType">The type of the message. KeyBackupMessageType.Backup and KeyBackupMessageType.Unknown are considered invalid for this type of operation.</param>
        /// <param name="messageTimestamp"></param>
        public int SaveSessionState(string sessionGuid, string endpointAddress, KeyBackupSessionState sessionState, KeyBackupMessageType messageType, DateTime messageTimestamp)
        {
            Contract.Requires(!String.IsNullOrEmpty(sessionGuid), "sessionGuid must not be null or empty.");
            Contract.Requires(!String.IsNullOrEmpty(endpointAddress), "endpointAddress must not be null or empty.");
            Contract.Requires(sessionState != KeyBackupSessionState.BackupReceived, "sessionState must not be BackupReceived.");
            Contract.Requires(sessionState != KeyBackupSessionState.Unknown, "sessionState must not be Unknown.");
            Contract.Requires(messageType != KeyBackupMessageType.Backup, "messageType must not be Backup.");
            Contract.Requires(messageType != KeyBackupMessageType.Unknown, "messageType must not be Unknown.");

            var description = string.Format(CultureInfo.InvariantCulture, "Updating key backup session state to {2} during session {0} with the endpoint with address {1}. Saving message {3} with timestamp {4}.", sessionGuid, endpointAddress, sessionState, messageType, messageTimestamp);

            var sessionId = -1;
            // The message row is written only after the state row is saved, and it is linked to it
            // through the returned session id.
            PerformDatabaseOperation(description, () => sessionId = this.SaveSessionState(sessionGuid, endpointAddress, sessionState, null, messageType, messageTimestamp));
            return sessionId;
        }

        /// <summary>
        /// Saves the session state and message to the database.
        /// </summary>
        /// <param name="sessionGuid"></param>
        /// <param name="endpointAddress"></param>
        /// <param name="keyBackupData"></param>
        /// <param name="backupMessageTimestamp"></param>
        public int SaveSessionState(string sessionGuid, string endpointAddress, string keyBackupData, DateTime backupMessageTimestamp)
        {
            // The only public path that saves the BackupReceived state and the Backup message
            // type, which the other overloads' contracts forbid.
            Contract.Requires(!String.IsNullOrEmpty(sessionGuid), "sessionGuid must not be null or empty.");
            Contract.Requires(!String.IsNullOrEmpty(endpointAddress), "endpointAddress must not be null or empty.");
            Contract.Requires(!String.IsNullOrEmpty(keyBackupData), "keyBackupData must not be null or empty.");

            var description = string.Format(CultureInfo.InvariantCulture, "Saving key backup during session {0} with the endpoint with address {1}. Key backup data size is {2}.", sessionGuid, endpointAddress, keyBackupData.Length);

            var sessionId = -1;
            PerformDatabaseOperation(description, () => sessionId = this.SaveSessionState(sessionGuid, endpointAddress, KeyBackupSessionState.BackupReceived, keyBackupData, KeyBackupMessageType.Backup, backupMessageTimestamp));
            return sessionId;
        }

        /// <summary>
        /// Called by the Spring container once the injected properties are set. SystemEnvironment
        /// must already be available, since both timing settings are read here.
        /// </summary>
        public void AfterPropertiesSet()
        {
            var myJobDetail = new JobDetail("KeyBackupScheduledJob", null, typeof(KeyBackupScheduledJob));
            // Stores this instance under the key KeyBackupService so that the scheduled job can
            // reach the service when it fires.
            myJobDetail.JobDataMap.Add("KeyBackupService", this);

            var periodValue = ReadNumericSettingWithLimits(SystemVariableName.EncryptionKeyBackupScheduledJobPeriodInSeconds, EncryptionKeyBackupScheduledJobPeriodInSecondsMin, EncryptionKeyBackupScheduledJobPeriodInSecondsMax);

            // The clamp sets a minimum of 5 seconds, so this assert holds once
            // ReadNumericSettingWithLimits has returned.
            Contract.Assert(periodValue != 0, "period is unexpectedly 0.");

            // Create the trigger
            var secondlyTrigger = TriggerUtils.MakeSecondlyTrigger(periodValue);

            // Clamped to 10 through 3600 seconds, which keeps the assert below true.
            var delayValue = ReadNumericSettingWithLimits(SystemVariableName.EncryptionKeyBackupScheduledJobStartupDelayInSeconds, EncryptionKeyBackupScheduledJobStartupDelayInSecondsMin, EncryptionKeyBackupScheduledJobStartupDelayInSecondsMax);

            Contract.Assert(delayValue != 0, "delay is unexpectedly 0.");

            // The first firing is delayed from now. For example, a delay of 10 fires first about
            // ten seconds after setup, then every period seconds.
            secondlyTrigger.StartTimeUtc = DateTime.UtcNow + new TimeSpan(0, 0, 0, delayValue);
            secondlyTrigger.Name = "KeyBackupScheduledJobTrigger";

            // Create the scheduler.
            var schedFact = new StdSchedulerFactory();
            // StdSchedulerFactory hands back the scheduler registered in its repository, so a
            // scheduler earlier in the same process may still hold the job.
            var scheduler = schedFact.GetScheduler();

            // Not strictly necessary if the application is going to close down when the service exits (which it is because it's a windows service), but allows the application to be run a second time without restarting the service.
            if (scheduler.GetJobNames(myJobDetail.Group).Contains(myJobDetail.Name))
            {
                // Quartz rejects scheduling a job whose name and group already exist, so any
                // leftover job is removed first.
                scheduler.DeleteJob(myJobDetail.Name, myJobDetail.Group);
            }

            scheduler.ScheduleJob(myJobDetail, secondlyTrigger);

            // Start up the scheduler (jobs do not start executing until start has been called).
            scheduler.Start();

            // Assigned last, after scheduling and starting have succeeded.
            Scheduler = scheduler;
        }

        #region Private members

        private delegate void DatabaseOperation();

        /// <summary>
        /// Catches every exception type the delegate throws and never rethrows. The specific
        /// catches differ only in the failure text written with the warning.
        /// </summary>
        private static void PerformDatabaseOperation(string description, DatabaseOperation operation)
        {
            Debug.Assert(operation != null, "operation is null.");

            // The description is passed as the format string itself, with no arguments.
            Log.DebugFormat(CultureInfo.InvariantCulture, description);

            try
            {
                operation();
            }
            catch (Dali.TimeoutException tx)
            {
                LogOperationFailureWarning(description, "Database connection timed out", tx);
            }
            catch (SPException spx)
            {
                LogOperationFailureWarning(description, "Database error", spx);
            }
            catch (TransientException tx)
            {
                LogOperationFailureWarning(description, "Database transient error", tx);
            }
            catch (DuplicateDataException ddx)
            {
                LogOperationFailureWarning(description, "Database reported duplicate data error", ddx);
            }
            catch (Exception x)
            {
                LogOperationFailureWarning(description, "Unexpected error", x);
            }
        }

        private static int KeyBackupErrorCodeToInt(string errorCode)
        {
            KeyBackupErrorCode? errorCodeParsed;
            try
            {
                // Enum.Parse is case sensitive here. A null code raises ArgumentNullException,
                // which derives from ArgumentException, so it also falls back to Unknown.
                errorCodeParsed = (KeyBackupErrorCode?)Enum.Parse(typeof(KeyBackupErrorCode), errorCode);
            }
            catch (ArgumentException)
            {
                Log.WarnFormat(CultureInfo.InvariantCulture, "The string '{0}' is not a known KeyBackupErrorCode enumeration value.", errorCode);
                // For example, "NoSuchCode" is stored as the integer value of
                // KeyBackupErrorCode.Unknown, and a warning is logged.
                errorCodeParsed = KeyBackupErrorCode.Unknown;
            }

            return (int)errorCodeParsed.Value;
        }

        private static void LogOperationFailureWarning(string operation, string failure, Exception exception)
        {
            const string StringifiedExceptionPrefix = "\n";

            // Produces "failure. Operation: operation." and, when an exception is given, "
            // Details:" followed by a newline and the exception's text.
            Log.WarnFormat(CultureInfo.InvariantCulture, "{1}. Operation: {0}.{2}", operation, failure, exception == null ? string.Empty : string.Format(CultureInfo.InvariantCulture, " Details:{0}{1}", StringifiedExceptionPrefix, exception));
        }

        /// <summary>
        /// WARNING: Do not attempt to save the state of a session as KeyBackupSessionState.BackupReceived without having saved the key backup data in-line as well using the appropriate overload.
        /// </summary>
        /// <param name="sessionGuid"></param>
        /// <param name="endpointAddress"></param>
        /// <param name="sessionState"></param>
        /// <param name="keyBackupData"></param>
        private int SaveSessionState(string sessionGuid, string endpointAddress, KeyBackupSessionState sessionState, string keyBackupData)
        {
            var sql = new EncryptionKeyBackupSql(this.SqlConnectionContext);

            // A return of -1 is treated as a failure to save the state. Any other value is the id
            // that links later message rows to this session.
            var sessionControllerId = sql.AddOrUpdateSessionState(sessionGuid, endpointAddress, (int) sessionState, keyBackupData);
            if (sessionControllerId == -1)
            {
                Log.WarnFormat(CultureInfo.InvariantCulture, "Failed to save the key backup session state {2} during session {0} with the endpoint with address {1}.", sessionGuid, endpointAddress, sessionState);
            }
            else
            {
                Log.DebugFormat(CultureInfo.InvariantCulture, "Updated key backup session state to {2} during session {0} with the endpoint with address {1}.", sessionGuid, endpointAddress, sessionState);
                // Only the backup-saving path supplies data, so only that path logs a data length.
                if (!String.IsNullOrEmpty(keyBackupData))
                {
                    Log.InfoFormat(CultureInfo.InvariantCulture, "Saved key backup data of length {2} during session {0} with the endpoint with address {1}.", sessionGuid, endpointAddress, keyBackupData.Length);
                }
            }

            return sessionControllerId;
        }

        private int SaveSessionState(string sessionGuid, string endpointAddress, KeyBackupSessionState sessionState, string keyBackupData, KeyBackupMessageType messageType, DateTime messageTimestamp)
        {
            var sessionControllerId = SaveSessionState(sessionGuid, endpointAddress, sessionState, keyBackupData);
            if (sessionControllerId != -1)
            {
                var sql = new EncryptionKeyBackupSql(this.SqlConnectionContext);
        
                // Runs only when the state row was saved. A DateTime.MinValue timestamp is stored
                // as DefaultValues.DbDateTime.
                sql.AddMessage(sessionControllerId, (int) messageType, (messageTimestamp == DateTime.MinValue) ? DefaultValues.DbDateTime : messageTimestamp);
                Log.InfoFormat(CultureInfo.InvariantCulture, "Saved key backup message of type {2} with timestamp {3} during session {0} with the endpoint with address {1}.", sessionGuid, endpointAddress, messageType, messageTimestamp);
            }

            return sessionControllerId;
        }

        private int ReadNumericSettingWithLimits(SystemVariableName variable, int minValue, int maxValue)
        {
            // The default comes from the system variable definition and is used whenever the named
            // value cannot be read.
            var defaultValue = (int)this.SystemEnvironment.GetSystemVariable(variable).DefaultValue;
            var value = defaultValue;
            // The out argument overwrites value, so it is reset to the default when the read
            // fails.
            if (!this.SystemEnvironment.TryGetNumericValue(variable.ToString(), out value))
            {
                Log.DebugFormat(CultureInfo.InvariantCulture, "Could not retrieve the {0} value from registry so using default {1}.", variable, defaultValue);
                value = defaultValue;
            }

            // Sanity
            if (value < minValue)
            {
                // For example, a configured period of 2 seconds is raised to the minimum of 5 and
                // a warning is logged. A value above the maximum is lowered the same way below.
                value = minValue;
                Log.WarnFormat(CultureInfo.InvariantCulture, "The {0} value is being limited to {1}.", variable, minValue);
            }

            // Sanity
            if (value > maxValue)
            {
                value = maxValue;
                Log.WarnFormat(CultureInfo.InvariantCulture, "The {0} value is being limited to {1}.", variable, maxValue);
            }

            return value;
        }

        #endregion // Private members
    }
}
