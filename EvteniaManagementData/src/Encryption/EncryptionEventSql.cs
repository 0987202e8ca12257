/*
 * Writes one encryption event per AddEncryptionEvent call through the dbo.EncryptionEventAdd
 * stored procedure, using the connection context supplied at construction; each call builds a new
 * command and executes it within a transaction.
 */
using System;

namespace Evtenia.Management.Data.Encryption
{
    public class EncryptionEventSql
    {
        private ISqlConnectionContext SqlConnectionContext { get; set; }

        public EncryptionEventSql(ISqlConnectionContext sqlConnectionContext)
        {
            Contract.Requires(sqlConnectionContext != null, "sqlConnectionContext must not be null.");

            SqlConnectionContext = sqlConnectionContext;
        }

        public void AddEncryptionEvent(string endpointAddress, DateTime eventTime, string eventName,
                                       string userName, string messageId, int level, string message)
        {
            Contract.Requires(!String.IsNullOrEmpty(endpointAddress), "endpointAddress must not be null or empty.");
            // DateTime.MinValue is also default(DateTime), so this rejects an event time that was
            // never set.
            Contract.Requires(eventTime != DateTime.MinValue, "eventTime must be valid.");
            Contract.Requires(!String.IsNullOrEmpty(message), "message must not be null or empty.");

            GeneralCommandMetadata command = new GeneralCommandMetadata("dbo.EncryptionEventAdd");
            command.AddParameter("@RmsAddress", endpointAddress);
            command.AddParameter("@EventTime", eventTime);
            // eventName, userName and messageId have no precondition and are bound as given.
            command.AddParameter("@Name", eventName);
            command.AddParameter("@UserName", userName);
            command.AddParameter("@MessageId", messageId);
            command.AddParameter("@Level", level);
            command.AddParameter("@Message", message);
            GeneralCommand cmd = new GeneralCommand(SqlConnectionContext, command);
            // Nothing is returned; no result of the procedure is read.
            cmd.ExecuteWithTransaction();
        }
    }
}
