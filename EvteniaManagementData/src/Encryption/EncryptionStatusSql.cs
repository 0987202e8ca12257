/*
 * Stores an endpoint's encryption status through dbo.StatusEncryptionUpdate.
 * AddOrUpdateEncryptionStatus binds the endpoint address, software version, timestamp and each
 * property of the EncryptionStatus object as one parameter. It then executes the command within a
 * transaction, using the context given at construction.
 */
using Evtenia.Management.Encryption;
using System;

namespace Evtenia.Management.Data.Encryption
{
    public class EncryptionStatusSql
    {
        private ISqlConnectionContext SqlConnectionContext { get; set; }

        public EncryptionStatusSql(ISqlConnectionContext sqlConnectionContext)
        {
            Contract.Requires(sqlConnectionContext != null, "sqlConnectionContext must not be null.");

            SqlConnectionContext = sqlConnectionContext;
        }

        public void AddOrUpdateEncryptionStatus(string endpointAddress,
                                                string softwareVersion,
                                                DateTime timestamp,
                                                EncryptionStatus status)
        {
            Contract.Requires(!String.IsNullOrEmpty(endpointAddress), "endpointAddress must not be null or empty.");
            // Comparing against DateTime.MinValue rejects a timestamp left at its default value.
            Contract.Requires(timestamp != DateTime.MinValue, "timestamp must be valid.");
            Contract.Requires(status != null, "status must not be null or empty.");
            
            // The context is read once into a local, and that same instance is used when the
            // command is created.
            ISqlConnectionContext connectionContext = SqlConnectionContext;
            GeneralCommandMetadata command = new GeneralCommandMetadata("dbo.StatusEncryptionUpdate");
            command.AddParameter("@RmsAddress", endpointAddress);
            // softwareVersion has no precondition and is passed as given.
            command.AddParameter("@SoftwareVersion", softwareVersion);
            command.AddParameter("@Timestamp", timestamp);
            // A null AgentVersion is sent as String.Empty; the other status properties are bound
            // exactly as read.
            command.AddParameter("@AgentVersion", status.AgentVersion ?? String.Empty);
            command.AddParameter("@Ready", status.Ready);
            command.AddParameter("@POAEnabled", status.PowerOnAuthenticationEnabled);
            command.AddParameter("@HardwareEncryption", status.HardwareEncryptionEnabled);
            command.AddParameter("@WOLEnabled", status.WakeOnLanEnabled);
            command.AddParameter("@EncryptionState", status.EncryptionState);
            command.AddParameter("@EncryptedVolumes", status.EncryptedVolumes);
            command.AddParameter("@UnencryptedVolumes", status.UnencryptedVolumes);
            // UserMachineAssignments is bound under the short parameter name @UMAs.
            command.AddParameter("@UMAs", status.UserMachineAssignments);
    
            GeneralCommand cmd = new GeneralCommand(connectionContext, command);
            cmd.ExecuteWithTransaction();
        }
    }
}
