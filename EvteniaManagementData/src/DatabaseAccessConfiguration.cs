using System;

using Evtenia.Management;

namespace Evtenia.Management.Data
{
    /// <summary>
    /// Encapsulates the information needed to access a database
    /// </summary>
    public class DatabaseAccessConfiguration 
    {
        // //////////////////
        // fields
        // //////////////////

        // Do not hard-wire the provider information here
        // The external connection string is imported in the constructor
        string externalConnectionString;

        // The connection string that will be used for accessing the database
        string connectionString;

        // The command timeout specifies the number of seconds to wait before cancelling an SQL command operation.
        // A value of 0 waits indefinitely, the default value is 60 seconds
        int commandTimeout = 60;
        
         // The user identity for connecting to the database
        System.Security.Principal.WindowsIdentity _userIdentity;

        // /////////////////
        // Retrying OpenConnection - these may be used in a wireless environment
        // where the database connection may not be established on the first trial
        // /////////////////

        // Number of times to retry opening the SQL connection when trying to execute a stored SQL command        
        int executionRetryNumber = 5;

        // Number of milliseconds to wait before each retry
        int millisecondsToWaitBeforeRetry = 500;

        // Relevant to policy subestate concept
        int subestateId = 1;

        // ID of the session to associate with this command
        private string _sessionId;
        
        // // //////////////
        // constructors
        // // //////////////

        public DatabaseAccessConfiguration(string externalConnectionString)
        {
            ExternalConnectionString = externalConnectionString;
        }

        // Note: no recursion is needed - if the data members are not themselves
        // smart objects, then a simple memberwise copy is fine
        public DatabaseAccessConfiguration(DatabaseAccessConfiguration arg)
        {
            // Assigning through the setter runs the import first, then ConnectionString is
            // overwritten with the source's value, so the copy ends up with the source's string
            // rather than a doubled one.
            ExternalConnectionString = arg.ExternalConnectionString;
            ConnectionString = arg.ConnectionString;
            CommandTimeout = arg.CommandTimeout;
            // The WindowsIdentity reference is shared with the source, not duplicated.
            UserIdentity = arg.UserIdentity;
            ExecutionRetryNumber = arg.ExecutionRetryNumber;
            MilisecondsToWaitBeforeRetry = arg.MilisecondsToWaitBeforeRetry;
            SubestateId = arg.SubestateId;
            SessionId = arg.SessionId;
        }

        // ////////////
        // properties
        // ////////////

        public string ExternalConnectionString
        {
            get { return externalConnectionString; }

            // We provide a 'setter' that re-imports the external string.
            set
            {
                Utils.AssertNullParameter(value, "ExternalConnectionString");
                ImportExternalConnectionString(value);
            }
        }

        public string ConnectionString
        {
            get { return connectionString; }
            set { connectionString = value; }
        }

        public int CommandTimeout
        {
            get { return commandTimeout; }
            set { commandTimeout = value; }
        }

        public System.Security.Principal.WindowsIdentity UserIdentity
        {
            get { return _userIdentity; }
            set { _userIdentity = value; }
        }

        public int ExecutionRetryNumber
        {
            get { return executionRetryNumber; }
            set { executionRetryNumber = value; }
        }

        public int MilisecondsToWaitBeforeRetry
        {
            get { return millisecondsToWaitBeforeRetry; }
            set { millisecondsToWaitBeforeRetry = value; }
        }

        public int SubestateId
        {
            get { return subestateId; }
            set { subestateId = value; }
        }

        public string SessionId
        {
            get { return _sessionId; }
            set { _sessionId = value; }
        }

        //// /////////////
        // Implementation
        //// ////////////        
        
        // This method imports the external connection string which is in ADO.NET format
        private void ImportExternalConnectionString(string argExternalConnectionString)
        {
            // The connection string is rebuilt from the chunks of the new external string, so a
            // second import replaces the first rather than appending to it.
            externalConnectionString = argExternalConnectionString;
            connectionString = null;

            char[] charSeparators = new char[] { ';' };
            // Splits on every ';' with no quote handling, so a value that contains ';' inside
            // quotes is cut apart.
            string[] strings = externalConnectionString.Split(charSeparators);
            foreach (string chunk in strings)
            {
                string trimmedChunk = chunk.Trim();
                // Chunks shorter than three characters, such as the empty piece after a trailing
                // ';', cannot hold a "key=value" pair and are dropped.
                if (trimmedChunk.Length < 3)
                {
                    continue;
                }

                // Eliminate the provider specification during our lifetime
                if (trimmedChunk.Contains("Provider="))
                {
                    continue;
                }

                // We use the 'SqlCommand.CommandTimeout' property for setting the timeout
                if (trimmedChunk.Contains("Command Timeout="))
                {
                    continue;
                }

                // The rest of the command-line tokens are properties
                // of the SQL connection object
                connectionString += trimmedChunk + ";";
            }
        }
    }   // end of DatabaseAccessConfiguration class

} // end of Evtenia.Management.Data namespace
