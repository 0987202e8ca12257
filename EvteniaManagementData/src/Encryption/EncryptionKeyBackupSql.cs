/*
 * Runs the stored procedures for encryption key backup sessions, their messages and related errors
 * against the connection context given at construction. Every method builds a fresh
 * GeneralCommandMetadata with the procedure name and its parameters and wraps it in a
 * GeneralCommand. The session queries and the auto-complete and auto-fail calls return the result
 * as a DataTable; saves, message and error writes execute within a transaction. Only the
 * constructor states a precondition, and method arguments are bound as passed.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace Evtenia.Management.Data.Encryption
{
    public class EncryptionKeyBackupSql
    {
        private ISqlConnectionContext SqlConnectionContext { get; set; }

        public EncryptionKeyBackupSql(ISqlConnectionContext sqlConnectionContext)
        {
            Contract.Requires(sqlConnectionContext != null, "sqlConnectionContext must not be null.");

            SqlConnectionContext = sqlConnectionContext;
        }

        public DataTable GetSessionsByState(int sessionState)
        {
            GeneralCommandMetadata command = new GeneralCommandMetadata("dbo.EncryptionKeyBackupSessionsGetByState");
            // The state is bound as a plain int; this class gives its values no meaning.
            command.AddParameter("@State", sessionState);
            GeneralCommand cmd = new GeneralCommand(SqlConnectionContext, command);
            return cmd.ExecuteAndReturnDataTable();
        }

        public DataTable AutoCompleteSessions()
        {
            GeneralCommandMetadata command = new GeneralCommandMetadata("dbo.EncryptionKeyBackupSessionsAutoComplete");
            GeneralCommand cmd = new GeneralCommand(SqlConnectionContext, command);
            return cmd.ExecuteAndReturnDataTable();
        }

        public DataTable AutoFailSessions(DateTime sessionThreshold)
        {
            GeneralCommandMetadata command = new GeneralCommandMetadata("dbo.EncryptionKeyBackupSessionsAutoFail");

            command.AddParameter("@LastSessionUpdated", sessionThreshold);

            GeneralCommand cmd = new GeneralCommand(SqlConnectionContext, command);
            return cmd.ExecuteAndReturnDataTable();
        }

        public int AddOrUpdateSessionState(string sessionGuid, string endpointAddress, int newState)
        {
            // Passes null key data, which the full overload turns into String.Empty.
            return AddOrUpdateSessionState(sessionGuid, endpointAddress, newState, null);
        }

        public int AddOrUpdateSessionState(string sessionGuid, string endpointAddress,
            int newState, string keyBackupData)
        {
            GeneralCommandMetadata command = new GeneralCommandMetadata("dbo.EncryptionKeyBackupSessionSave");

            command.AddParameter("@SessionGUID", sessionGuid);
            command.AddParameter("@MessageSystemAddress", endpointAddress);
            command.AddParameter("@State", newState);
            // A missing key backup payload is sent as String.Empty rather than null, so
            // @KeyBackupData always holds a string.
            command.AddParameter("@KeyBackupData", keyBackupData ?? String.Empty);

            // output
            SqlParameter sesstionIdOutputParameter = command.AddOutputParameter("@SessionID", SqlDbType.Int);
            GeneralCommand cmd = new GeneralCommand(SqlConnectionContext, command);
            cmd.ExecuteWithTransaction();

            return Utils.ObjToInt(sesstionIdOutputParameter.Value);
        }

        public void AddMessage(int sessionId, int messageType, DateTime timestamp)
        {
            GeneralCommandMetadata command = new GeneralCommandMetadata("dbo.EncryptionKeyBackupMessageAdd");
            command.AddParameter("@SessionID", sessionId);
            command.AddParameter("@MessageType", messageType);
            command.AddParameter("@Timestamp", timestamp);
            GeneralCommand cmd = new GeneralCommand(SqlConnectionContext, command);
            cmd.ExecuteWithTransaction();
        }

        public void AddOrUpdateError(string endpointAddress, DateTime alertTime, string userName,
            string entityInfo, int number, string messageCode, string insert1,
            string insert2, string insert3, string insert4, string messageData)
        {
            // The endpoint is bound as @MessageSystemAddress, the same parameter name the session
            // save and error clear use.
            GeneralCommandMetadata command = new GeneralCommandMetadata("dbo.EncryptionErrorAdd");
            command.AddParameter("@MessageSystemAddress", endpointAddress);
            command.AddParameter("@AlertTime", alertTime);
            command.AddParameter("@UserName", userName);
            command.AddParameter("@EntityInfo", entityInfo);
            command.AddParameter("@Number", number);
            command.AddParameter("@MessageCode", messageCode);
            command.AddParameter("@Insert1", insert1);
            command.AddParameter("@Insert2", insert2);
            command.AddParameter("@Insert3", insert3);
            command.AddParameter("@Insert4", insert4);
            // The message data is bound to @Insert5, after the four parameters @Insert1 to
            // @Insert4.
            command.AddParameter("@Insert5", messageData);
            GeneralCommand cmd = new GeneralCommand(SqlConnectionContext, command);
            cmd.ExecuteWithTransaction();
        }

        public void ClearError(string endpointAddress, int[] errorCodes)
        {
            GeneralCommandMetadata command = new GeneralCommandMetadata("dbo.EncryptionErrorClear");
            command.AddParameter("@MessageSystemAddress", endpointAddress);
            // Utils.IdList2CommaSeparatedList turns the array of error codes into one string,
            // which is sent as the single @ErrorCodeList parameter.
            command.AddParameter("@ErrorCodeList", Utils.IdList2CommaSeparatedList(errorCodes));
            GeneralCommand cmd = new GeneralCommand(SqlConnectionContext, command);
            cmd.ExecuteWithTransaction();
        }
    }
}
