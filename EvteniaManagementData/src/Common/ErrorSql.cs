using System;
using System.Data;
namespace Evtenia.Management.Data.Common
{
    /// <summary>
    /// DAL
    /// </summary>
    public sealed class ErrorSql : CrudPersister
    {
        #region Public interface

        /// <summary>
        /// Set the errors for the supplied computer with no EntityInfo to Cleared using the supplied Source
        /// </summary>
        internal void AcknowledgeAllForComputerAndSource(int computerId, string source)
        {
            // Shares its procedure with the EntityInfo variant below. Passing "" for @EntityInfo
            // selects the errors that have no entity info.
            string commandName = "dbo.ErrorAcknowledgeAllForComputerAndSource";

            GeneralCommandMetadata commandMetadata = new GeneralCommandMetadata(commandName);
            commandMetadata.AddParameter("@ComputerID", computerId);
            commandMetadata.AddParameter("@Source", source);
            // An empty string is passed here, not null. The procedure tells these errors apart by
            // that value.
            commandMetadata.AddParameter("@EntityInfo", "");

            // The acknowledgement is a write, so it runs inside a transaction.
            ExecuteWithTransaction(commandMetadata);
        }

        /// <summary>
        /// Set the errors for the supplied computer and entityinfo using the supplied Source to Cleared
        /// </summary>
        internal void AcknowledgeAllForComputerAndSourceAndEntityInfo(int computerId, string source, string entityInfo)
        {
            string commandName = "dbo.ErrorAcknowledgeAllForComputerAndSource";

            GeneralCommandMetadata commandMetadata = new GeneralCommandMetadata(commandName);
            commandMetadata.AddParameter("@ComputerID", computerId);
            commandMetadata.AddParameter("@Source", source);
            commandMetadata.AddParameter("@EntityInfo", entityInfo);

            ExecuteWithTransaction(commandMetadata);
        }

        /// <summary>
        /// The caller is the Status Index which needs to know what is the latest error the specified computers have generated which is still in the Pending ErrorState
        /// </summary>
        internal DataTable FetchLatestErrors(string computerIdList, string source)
        {
            // computerIdList is a single delimited string that is parsed by the procedure. The
            // table returned holds the latest pending error for each of those computers.
            string commandName = "dbo.ErrorLatestForComputerIDListGet";

            GeneralCommandMetadata commandMetadata = new GeneralCommandMetadata(commandName);
            commandMetadata.AddParameter("@ComputerIDList", computerIdList);
            commandMetadata.AddParameter("@Source", source);

            return ExecuteAndReturnDataTable(commandMetadata);
        }

        #endregion
    }
}
