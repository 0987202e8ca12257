/*
 * Runs periodic key backup session maintenance as a Quartz job: each run takes the
 * KeyBackupService from the job's data map and calls its four maintenance steps in a fixed order.
 */
using System;
using System.Globalization;
using Quartz;
using log4net;

namespace Evtenia.Management.Services.Encryption
{
    /// <summary>
    /// As a Quartz stateful job, runs are not executed concurrently, so one run's steps never
    /// overlap another's.
    /// </summary>
    internal class KeyBackupScheduledJob : IStatefulJob    
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(KeyBackupScheduledJob));

        public void Execute(JobExecutionContext context)
        {
            Log.DebugFormat(CultureInfo.InvariantCulture, "Running job at {0}", DateTime.UtcNow);

            // The scheduler must store the service under this key; the as cast yields null if the
            // entry is missing or of another type.
            KeyBackupService keyBackupService = context.JobDetail.JobDataMap["KeyBackupService"] as KeyBackupService;
            Contract.Assert(keyBackupService != null, "keyBackupService is unexpectedly null.");

            // Automatically fail incomplete sessions
            keyBackupService.AutoFailIncompleteSessions();

            // Automatically complete sessions
            keyBackupService.AutoCompleteSessions();
            
            // Acknowledge pending acknowledgements
            keyBackupService.AcknowledgeOutstanding();

            // Recover failed sessions
            keyBackupService.RecoverFailedSessions();
        }
    }
}
