/*
 * Runs the command-line tool. It parses the arguments, then either prints usage text or builds a
 * purger from the factory, gives it the connection string from application settings, starts its
 * action and reports the number of rows affected to the console and the log. Each failure is
 * turned into a PurgeDBException, and ReportErrors prints its message and inner-exception chain.
 * Its ErrorNumber becomes the process exit code.
 */
using System;
using System.Reflection;
using log4net;

namespace Evtenia.PurgeDB.CommandLine
{
    /// <summary>
    /// PurgeDB command-line tool class.
    /// </summary>
    class PurgeDB
    {
        /// <summary>
        /// A static reference to the PurgeDB logger fo process-wide logging.
        /// </summary>
        private static readonly ILog m_log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Main function.
        /// </summary>
        /// <param name="args">Command-line arguments.</param>
        /// <returns>The process exit code.</returns>
        static int Main(string[] args)
        {
            // This is declared without a value and is only read inside the try, after
            // ParseCommandLine has assigned it.
            Configuration configuration;
            // This stays at Success unless a catch replaces it with the error number of the
            // reported exception. Main's return value is the process exit code.
            int returnResult = (int)ErrorCode.Success;

            try
            {
                // Parse the command line
                var parser = new ParameterParser();
                configuration = parser.ParseCommandLine(args);
                // The help action is set only when a help argument was the sole argument, and in
                // that case no purger is created or started.
                if (configuration.Action == Constants.Actions.Help)
                {
                    PrintHelp();
                }
                else
                {
                    // Execute the requested action
                    var purger = Core.PurgeDBCoreFactory.Create(configuration);

                    // The connection string must be assigned before StartAction runs. It is read
                    // from the application-scoped ConnectionString setting.
                    purger.ConnectionString = Properties.Settings.Default.ConnectionString;

                    // StartAction returns a row count, which is echoed to both the console and the
                    // log.
                    int rowsAffected = purger.StartAction();

                    // Send result to the console.
                    Console.WriteLine("PurgeDB: " + rowsAffected + " rows have been affected.");
                    m_log.Info("PurgeDB: " + rowsAffected + " rows have been affected.");
                }
            }
            catch (PurgeDBException ex)
            {
                // A PurgeDBException from the parser or the purger keeps its own error number as
                // the exit code.
                returnResult = ReportErrors(ex);
            }
            catch (Exception ex)
            {
                // Any other exception is wrapped with UnknownError so that it still yields a
                // numeric exit code; this includes an OverflowException from an out-of-range
                // integer parameter. The original becomes the inner exception, and ReportErrors
                // prints its message.
                returnResult = ReportErrors(new PurgeDBException((int)ErrorCode.UnknownError, "Unknown error in the PurgeDB tool.", ex));
            }

            return returnResult;
        }

        /// <summary>
        /// Print help content.
        /// </summary>
        static void PrintHelp()
        {
            // The usage text goes line by line to standard output, and the exit code stays
            // Success.
            Console.WriteLine("PurgeDB usage:\n");
            Console.WriteLine("PurgeDB [-action=<action>] [-category=<category>] [-HistoryLengthInDays=<history length>] [-type=<type>] [-code=<code>] [-help]\n");
            Console.WriteLine(" <action>            The action to be performed by the tool. Allowed values: ");
            Console.WriteLine("                     purge (default), delete. The \"delete\" action should ");
            Console.WriteLine("                     only be used in special exceptional support cases. ");
            Console.WriteLine("                     If the \"delete\" action is used, it requires specifying");
            Console.WriteLine("                     explicitly both <category> and <type>.");
            Console.WriteLine();
            Console.WriteLine(" <category>          The qualifier restricts an action to the specified ");
            Console.WriteLine("                     category of entries. By default, the action is performed");
            Console.WriteLine("                     on all categories. If <category> is specified, <histroy");
            Console.WriteLine("                      length> must also be specified. Valid categories : ");
            Console.WriteLine("                         \"alerts\", \"errors\", \"events\", \"computers\".");
            Console.WriteLine();
            Console.WriteLine(" <history length>    The oldest entry timestamp to remain after action is");
            Console.WriteLine("                     performed. It must be specified when either <action> or");
            Console.WriteLine("                     <category> are specified. The value is the number of days");
            Console.WriteLine("                     before today, eg. -HistoryLengthInDays=100");
            Console.WriteLine();
            Console.WriteLine(" <type>              Optional qualifier that sets a higher granularity filter");
            Console.WriteLine("                     by type of a particular category. If this qualifier is");
            Console.WriteLine("                     specified then the <category> qualifier must be specified ");
            Console.WriteLine("                     too. Currently the qualifier is not supported for category");
            Console.WriteLine("                     \"computers\".");
            Console.WriteLine("                     Valid types by category: ");
            Console.WriteLine("                         alerts: Virus, PUA, SuspFile, SuspBehaviour");
            Console.WriteLine("                         events: DataControl, DeviceControl, ");
            Console.WriteLine("                                 ApplicationControl, Firewall");
            Console.WriteLine("                         errors: AutoUpdate, SAV, SCF, SUM, SUMAlert");
            Console.WriteLine();
            Console.WriteLine(" <code>              For the \"error\" category, <code> is an optional message");
            Console.WriteLine("                     code qualifier. It allows for specific error codes to be ");
            Console.WriteLine("                     purged/deleted.");
            Console.WriteLine();
        }

        /// <summary>
        /// Print the PurgeDBException to the console.
        /// </summary>
        /// <param name="exception">Exception that needs to be printed.</param>
        /// <returns>The error number of the exception.</returns>
        private static int ReportErrors(PurgeDBException exception)
        {
            // The top-level message goes to both the console and the log, but the inner messages
            // printed below go only to the console.
            Console.WriteLine("PurgeDB error (" + exception.ErrorNumber + "): " + exception.Message);
            m_log.Error("PurgeDB error (" + exception.ErrorNumber + "): " + exception.Message);

            // Include all the inner exceptions
            Exception inner = exception.InnerException;
            // This follows the InnerException chain until null and prints one indented line per
            // level. For a FormatException wrapped by the parser, that is one extra line.
            while (inner != null)
            {
                Console.WriteLine(" - " + inner.Message);
                inner = inner.InnerException;
            }
            Console.WriteLine("Use 'PurgeDB -help' for command help.");
            // The number returned here becomes Main's exit code, so ErrorCode values double as
            // process exit codes.
            return exception.ErrorNumber;
        }
    }
}
