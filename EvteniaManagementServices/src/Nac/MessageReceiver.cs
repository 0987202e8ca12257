using System;
using System.Diagnostics.Contracts;
using System.IO;
using System.Reflection;
using log4net;
using Evtenia.Management.Data;
using Evtenia.Management.Nac;
using Evtenia.Management.Protocol.Parser;
using Evtenia.Management.Services.Messaging;
using IInitializingObject = Spring.Objects.Factory.IInitializingObject;

namespace Evtenia.Management.Services.Nac
{
    /// <summary>
    /// Records network access compliance status reported by endpoints.
    /// </summary>
    internal sealed class MessageReceiver : MessageReceiverBase
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Process a NAC StatusChanged event
        /// </summary>
        /// <param name="ep">The endpoint of the connected client</param>
        /// <param name="status">An XML stream representing the updated status</param>
        public override void StatusChanged(Endpoint ep, Stream status)
        {
            // An empty or missing status is only logged; nothing is stored.
            if (status == null || status.Length == 0)
            {
                log.Debug("Received status from " + ep.Address + " but status was null");
            }
            else
            {
                status xml = this.scribe.FromXml<status>(status);
                this.StatusChanged(ep, xml);
            }
        }

        /// <summary>
        /// Process a NAC StatusChanged event
        /// </summary>
        /// <param name="ep">The endpoint of the connected client</param>
        /// <param name="statusdoc">An XML document representing the updated status</param>
        private void StatusChanged(Endpoint ep, status statusdoc)
        {
            // A missing version is stored as an empty string.
            string version = (statusdoc.version != null && statusdoc.version.number != null) ? statusdoc.version.number : string.Empty;

            Evtenia.Management.Protocol.Parser.Nac nacStatus = statusdoc.Item as Evtenia.Management.Protocol.Parser.Nac;

            if (nacStatus != null)
            {
                ComplianceResult nacComplianceResult = nacStatus.Item as ComplianceResult;
                NoStatus nacNoStatus = nacStatus.Item as NoStatus;

                if (nacComplianceResult != null)
                {
                    // Compliance text that does not parse is stored as Error, not skipped.
                    this.PersistStatus(ep.Address, version, GetAssessmentResultFromString(nacComplianceResult.status));
                }
                else if (nacNoStatus != null)
                {
                    this.PersistStatus(ep.Address, version, AssessmentResult.Disabled);
                }
                else
                {
                    log.Debug("No action for unknown NAC status element");
                }
            }
        }

        /// <summary>
        /// Convert a string representation of a NAC assessment result to our AssessmentResult enum
        /// </summary>
        /// <param name="assessmentString">Compliance string of the form Compliant, NotCompliant</param>
        private static AssessmentResult GetAssessmentResultFromString(string assessmentString)
        {
            Contract.Requires(assessmentString != null);

            AssessmentResult result = AssessmentResult.AssessmentFailure;

            try
            {
                // Enum.Parse is case-sensitive here, so a spelling that differs only in case is
                // stored as Error.
                result = (AssessmentResult)Enum.Parse(typeof(AssessmentResult), assessmentString);
                // Disabled is kept for the no-status case, so a report that names it directly is
                // stored as Error instead.
                if (result == AssessmentResult.Disabled)
                {
                    result = AssessmentResult.AssessmentFailure;
                }
            }
            catch (ArgumentException)
            {
                log.DebugFormat("Unknown NAC assessment result: {0}.", assessmentString);
            }

            return result;
        }

        /// <summary>
        /// Persist a NAC status change to the database
        /// </summary>
        /// <param name="address">RMS address of the endpoint status has been received from</param>
        /// <param name="version">NAC version</param>
        /// <param name="result">Compliance result received from NAC</param>
        private void PersistStatus(string address, string version, AssessmentResult result)
        {
            GeneralCommandMetadata metadata = new GeneralCommandMetadata("dbo.StatusNacUpdate");
            metadata.AddParameter("@RmsAddress", address);
            metadata.AddParameter("@NacVersion", version);
            metadata.AddParameter("@NacAssessmentResult", (int)result);

            ISqlConnectionContext sqlConnectionContext = ((IPersistSessionContext)DatabaseSessionHolder.PersistSession).SqlConnectionContext;
            GeneralCommand statusAddCommand = new GeneralCommand(sqlConnectionContext, metadata);
            // Runs in its own transaction, once per status.
            statusAddCommand.ExecuteWithTransaction();
        }
    }
}
