/*
 * Holds the in-memory state of one server's migration: the optional migration data, a report of
 * actions, warnings and errors, and three unsignalled events. Each status or result change goes
 * through UpdateServerMigrationRecord, which serialises data and report to XML onto the server
 * object and then calls Save to copy those four fields onto a freshly loaded server in a new unit
 * of work and commit. The public constructor already persists InProgress with NotAvailable, so a
 * record exists before any later call. Report additions stay in memory until the next status or
 * result update writes them out.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Evtenia.Management.Protocol;
using Evtenia.Management.Protocol.Parser;
using Evtenia.Management.Sddma;
using Action = Evtenia.Management.Protocol.Parser.Action;
using MigrationResult = Evtenia.Management.Sddma.MigrationResult;

namespace Evtenia.Management.Services.Sddma
{
    internal sealed class MigrationState
    {
        /// <summary>
        /// The in-memory server whose migration fields are serialised into; Save reloads the stored
        /// server by its Id and copies those fields across rather than committing this object.
        /// </summary>
        private readonly IServer server;
        private readonly ISddmaService service;
        private MigrationData migrationData;
        private MigrationReport migrationReport;
        /// <summary>
        /// Both scribes are built with Unicode (UTF-16) encoding and turn the data and report
        /// objects into the XML strings stored on the server.
        /// </summary>
        private readonly SddmaScribe<MigrationData> dataScribe;
        private readonly SddmaScribe<MigrationReport> reportScribe;
        /// <summary>
        /// All three events start unsignalled; CancelledEvent also backs the Cancelled property.
        /// </summary>
        internal ManualResetEvent CancelledEvent { get; private set; }
        internal ManualResetEvent ReceivedMigrationCheckReplyEvent { get; private set; }
        internal ManualResetEvent RecievedDeleteMigrationDataReplyEvent { get; private set; }

        /// <summary>
        /// Leaves every field null, so IsInitialised is false and any member that calls
        /// AssertInitialised fails its assertion.
        /// </summary>
        private MigrationState()
        {
        }

        public MigrationState(IServer server, ISddmaService service)
        {
            Contract.Requires(null != server);
            Contract.Requires(null != service);

            this.server = server;
            this.service = service;

            this.CancelledEvent = new ManualResetEvent(false);
            this.ReceivedMigrationCheckReplyEvent = new ManualResetEvent(false);
            this.RecievedDeleteMigrationDataReplyEvent = new ManualResetEvent(false);

            dataScribe = new SddmaScribe<MigrationData>(System.Text.Encoding.Unicode);
            reportScribe = new SddmaScribe<MigrationReport>(System.Text.Encoding.Unicode);

            migrationReport = new MigrationReport();
            migrationReport.hostName = this.server.Name;
            migrationReport.endpointAddress = this.server.EndpointAddress;
            migrationReport.acknowledged = false;
            migrationReport.protocolVersion = "1.0";
            // Copies the server's previous result into the report, but the update call below
            // overwrites it with NotAvailable because persistResult is true.
            migrationReport.result = (Protocol.Parser.MigrationResult)this.server.MigrationResult;
            migrationReport.actions = new Actions();
            migrationReport.warnings = new Warnings();
            migrationReport.errors = new Errors();
            migrationReport.duration = new Duration();
            // A start stamped here, after DateTime.MinValue, is what SetCompleted later asserts.
            migrationReport.duration.start = DateTime.UtcNow;
            migrationReport.duration.end = DateTime.MinValue;

            // Runs only after server and the report are set, since it asserts initialisation and
            // serialises the report; this first save marks the migration as InProgress.
            UpdateServerMigrationRecord(
                    MigrationStatus.InProgress, MigrationResult.NotAvailable,
                    true, true);
        }

        public static MigrationState CreateUninitialised()
        {
            return new MigrationState();
        }

        private void AssertInitialised()
        {
            Contract.Assert(IsInitialised, "Attempting to save uninitialised migration state.");
        }

        public bool Cancelled
        {
            get
            {
                // A zero timeout polls the event without blocking, so the getter returns whether
                // cancellation has been signalled.
                return CancelledEvent.WaitOne(0, false);
            }
            set
            {
                if (value) CancelledEvent.Set(); else CancelledEvent.Reset();
            }
        }

        /// <summary>
        /// Opens its own unit of work each call and copies only data, report, status and result
        /// onto the stored server before committing.
        /// </summary>
        public void Save()
        {
            AssertInitialised();
            Contract.Assert(null != service);

            Evtenia.Management.DomainInfrastructure.IUnitOfWork work =
                service.CreateUnitOfWork();
            Contract.Assert(null != work);

            IServerRepository serverRepo = service.CreateServerRepository(work);
            Contract.Assert(null != serverRepo);

            IServer realServer = serverRepo.GetById(server.Id);
            Contract.Assert(null != realServer);

            realServer.MigrationData = server.MigrationData;
            realServer.MigrationReport = server.MigrationReport;
            realServer.MigrationStatus = server.MigrationStatus;
            realServer.MigrationResult = server.MigrationResult;

            work.Commit();
        }

        /// <summary>
        /// The flags choose which of status and result are overwritten; data and report XML are
        /// always reserialised and saved, so every call commits. The service's IsInProgress reads the
        /// status under the same lock, so a new status is seen only once it is saved.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        private void UpdateServerMigrationRecord
        (
            MigrationStatus migrationStatus,
            MigrationResult migrationResult,
            bool persistStatus,
            bool persistResult
        )
        {
            AssertInitialised();

            if (persistStatus)
            {
                server.MigrationStatus = migrationStatus;
            }
            if (persistResult)
            {
                server.MigrationResult = migrationResult;
                migrationReport.result = (Protocol.Parser.MigrationResult)migrationResult;
            }
            // A migration with no data set yet is stored as an empty string, not as serialised
            // XML.
            server.MigrationData = (null == migrationData ? "" : dataScribe.ToXml(migrationData));
            server.MigrationReport = reportScribe.ToXml(migrationReport);
            Save();
        }

        public void UpdateServerMigrationStatus(MigrationStatus migrationStatus)
        {
            AssertInitialised();
            // The result argument is a placeholder; with persistResult false only the status
            // changes, though data and report are still saved.
            UpdateServerMigrationRecord(migrationStatus, MigrationResult.NotAvailable, true, false);
        }

        public void UpdateServerMigrationResult(MigrationResult migrationResult)
        {
            AssertInitialised();
            // The status argument is ignored because persistStatus is false, so the saved status
            // stays as it was.
            UpdateServerMigrationRecord(MigrationStatus.NotStarted, migrationResult, false, true);
        }

        /// <summary>
        /// True for instances from the public constructor and false for CreateUninitialised, which
        /// leaves server null.
        /// </summary>
        public bool IsInitialised
        {
            get
            {
                return null != server;
            }
        }

        public IServer Server
        {
            get
            {
                AssertInitialised();
                return server;
            }
        }

        public MigrationData MigrationData
        {
            get
            {
                AssertInitialised();
                return migrationData;
            }
        }

        public MigrationReport MigrationReport
        {
            get
            {
                AssertInitialised();
                return migrationReport;
            }
        }

        /// <summary>
        /// Replaces the data in memory and sets the report's share to the first Share among Items,
        /// or null if there is none; nothing is saved until the next status or result update.
        /// </summary>
        public void SetMigrationData(MigrationData migrationData)
        {
            AssertInitialised();
            Contract.Requires(null != migrationData);
            Contract.Requires(null != migrationData.Items);

            this.migrationData = migrationData;

            Share share = null;
            foreach (var item in this.migrationData.Items ?? new object[0])
            {
                share = item as Share;
                if (null != share)
                {
                    break; // out of foreach
                }
            }
            migrationReport.share = share;
        }

        public void AddActionToMigrationReport(Action action)
        {
            AssertInitialised();
            Contract.Requires(null != action);
            // Stamps the entry with the time it is added, overwriting any time the caller set.
            action.at = DateTime.UtcNow;
            if (null == MigrationReport.actions) MigrationReport.actions = new Actions();
            if (null == MigrationReport.actions.Items) MigrationReport.actions.Items = new Action[] { };
            // Items is an array, so appending builds a new array of length n + 1 and replaces the
            // old one; code holding the previous array will not see the new entry.
            List<Action> al = new List<Action>(MigrationReport.actions.Items);
            al.Add(action);
            MigrationReport.actions.Items = al.ToArray();
        }

        public void AddWarningToMigrationReport(Warning warning)
        {
            AssertInitialised();
            Contract.Requires(null != warning);
            warning.at = DateTime.UtcNow;
            if (null == MigrationReport.warnings) MigrationReport.warnings = new Warnings();
            if (null == MigrationReport.warnings.Items) MigrationReport.warnings.Items = new Warning[] { };
            List<Warning> al = new List<Warning>(MigrationReport.warnings.Items);
            al.Add(warning);
            MigrationReport.warnings.Items = al.ToArray();
        }

        public void AddErrorToMigrationReport(Error error)
        {
            AssertInitialised();
            Contract.Requires(null != error);
            error.at = DateTime.UtcNow;
            if (null == MigrationReport.errors) MigrationReport.errors = new Errors();
            if (null == MigrationReport.errors.Items) MigrationReport.errors.Items = new Error[] { };
            List<Error> al = new List<Error>(MigrationReport.errors.Items);
            al.Add(error);
            MigrationReport.errors.Items = al.ToArray();
        }

        public void SetInProgress()
        {
            UpdateServerMigrationRecord
            (
                MigrationStatus.InProgress, MigrationResult.NotAvailable,
                true, true // status, result
            );
        }

        /// <summary>
        /// The error is added before completion so it is part of the report serialised by the
        /// completing save.
        /// </summary>
        public void SetCompletedWithError(MigrationResult result, Error error)
        {
            Contract.Requires(null != error);

            AddErrorToMigrationReport(error);
            SetCompleted(result);
        }

        public void SetAsHavingBeenCancelled()
        {
            // Cancellation is stored as a Completed status with the Abandoned result.
            SetCompleted(MigrationResult.Abandoned);
        }

        /// <summary>
        /// The end time is stamped before the update so the saved report carries the full duration.
        /// </summary>
        public void SetCompleted(MigrationResult result)
        {
            Contract.Assert(null != migrationReport);
            Contract.Assert(null != migrationReport.duration);
            Contract.Assert(migrationReport.duration.start > DateTime.MinValue);

            migrationReport.duration.end = DateTime.UtcNow;
            Contract.Ensures(migrationReport.duration.start <= migrationReport.duration.end);
            UpdateServerMigrationRecord
            (
                MigrationStatus.Completed, result,
                true, true // status, result
            );
        }

        public void SetCompleted()
        {
            // Only warnings affect the choice: for example, two warnings give PartialSuccess,
            // while zero warnings give Success even if errors were added.
            SetCompleted((null != migrationReport.warnings.Items && 0 < migrationReport.warnings.Items.Length)
                    ? MigrationResult.PartialSuccess
                    : MigrationResult.Success
                );
        }
    }
}
