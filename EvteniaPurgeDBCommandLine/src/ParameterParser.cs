/*
 * Turns command-line arguments into a Configuration by matching each argument against a fixed set
 * of parameter prefixes and taking the rest of the argument as that parameter's value.
 * ParseCommandLine walks the arguments in order, uses isAParameter to find the matching prefix and
 * getParameterValue to cut off the value, then stores it as text or, for Code, Limit and
 * HistoryLength, as a parsed integer. An argument that matches no prefix, or a recognised one with
 * an empty value, stops parsing with a PurgeDBException carrying an ErrorCode. Fields not named on
 * the command line keep whatever Configuration's constructor gives them.
 */
using System;

namespace Evtenia.PurgeDB.CommandLine
{
    /// <summary>
    /// Class that parses command-line parameters.
    /// </summary>
    class ParameterParser
    {
        /// <summary>
        /// Parse the command line parameters and extract the command parameters
        /// from the string array into a structure.
        /// </summary>
        /// <param name="args">Command-line parameters.</param>
        /// <returns>The structured configuration.</returns> 
        public Configuration ParseCommandLine(string[] args)
        {
            // With an empty args array the loop never runs and this default-constructed
            // configuration is returned unchanged.
            var configuration = new Configuration();

            // The prefixes are tested in a fixed order and the first match wins. A repeated
            // parameter overwrites the value set by an earlier occurrence.
            foreach (var arg in args)
            {
                if (isAParameter(arg, Constants.Parameters.Category))
                {
                    configuration.Category = getParameterValue(arg, Constants.Parameters.Category);
                    // isAParameter checks only the prefix, so an argument equal to the bare prefix
                    // reaches here with an empty value and is rejected as missing.
                    if (configuration.Category.Length == 0)
                    {
                        throw new PurgeDBException((int)ErrorCode.InvalidCommandLineParameter, "The value of parameter 'Category' is missing.");
                    }
                    continue;
                }

                if (isAParameter(arg, Constants.Parameters.Action))
                {
                    configuration.Action = getParameterValue(arg, Constants.Parameters.Action);
                    if (configuration.Action.Length == 0)
                    {
                        throw new PurgeDBException((int)ErrorCode.InvalidCommandLineParameter, "The value of parameter 'Action' is missing.");
                    }
                    continue;
                }

                if (isAParameter(arg, Constants.Parameters.Type))
                {
                    configuration.Type = getParameterValue(arg, Constants.Parameters.Type);
                    if (configuration.Type.Length == 0)
                    {
                        throw new PurgeDBException((int)ErrorCode.InvalidCommandLineParameter, "The value of parameter 'Type' is missing.");
                    }
                    continue;
                }

                if (isAParameter(arg, Constants.Parameters.Code))
                {
                    // This catch handles only FormatException from int.Parse. The missing-value
                    // PurgeDBException thrown inside passes straight out, and an OverflowException
                    // for a number beyond the int range reaches Main's general handler.
                    try
                    {
                        string codeString = getParameterValue(arg, Constants.Parameters.Code);
                        if (codeString.Length == 0)
                        {
                            throw new PurgeDBException((int)ErrorCode.InvalidCommandLineParameter, "The value of parameter 'Code' is missing.");
                        }
                        configuration.Code = int.Parse(codeString);
                    }
                    catch (FormatException ex)
                    {
                        throw new PurgeDBException((int)ErrorCode.IncorrectCommandLineParameterType, "The parameter 'Code' only accepts integer values.", ex);
                    }
                    continue;
                }

                if (isAParameter(arg, Constants.Parameters.Limit))
                {
                    try
                    {
                        string limitString = getParameterValue(arg, Constants.Parameters.Limit);
                        if (limitString.Length == 0)
                        {
                            throw new PurgeDBException((int)ErrorCode.InvalidCommandLineParameter, "The value of parameter 'Limit' is missing.");
                        }
                        configuration.Limit = int.Parse(limitString);
                    }
                    catch (FormatException ex)
                    {
                        throw new PurgeDBException((int)ErrorCode.IncorrectCommandLineParameterType, "The parameter 'Limit' only accepts integer values.", ex);
                    }
                    continue;
                }

                if (isAParameter(arg, Constants.Parameters.HistoryLength))
                {
                    try
                    {
                        var value = getParameterValue(arg, Constants.Parameters.HistoryLength);
                        if (value.Length == 0)
                        {
                            throw new PurgeDBException((int)ErrorCode.InvalidCommandLineParameter, "The value of parameter 'HistoryLengthInDays' is missing.");
                        }
                        configuration.History = int.Parse(value);
                    }
                    catch (FormatException ex)
                    {
                        throw new PurgeDBException((int)ErrorCode.IncorrectCommandLineParameterType, "The parameter 'HistoryLengthInDays' only accepts integer values.", ex);
                    }
                    continue;
                }

                // Help counts only when it is the sole argument, and then Action is set to the
                // help action that Main checks first. Next to other arguments it is skipped and
                // those arguments decide the action.
                if (isAParameter(arg, Constants.Parameters.Help) || isAParameter(arg, Constants.Parameters.QuestionMark))
                {
                    if (args.Length == 1)
                    {
                        configuration.Action = Constants.Actions.Help;
                    }
                    continue;
                }

                // This line runs only when no prefix matched, so an unknown or misspelled argument
                // aborts the whole parse instead of being ignored.
                throw new PurgeDBException((int)ErrorCode.InvalidCommandLineParameter, "Invalid parameter found.");
            }

            return configuration;
        }

        /// <summary>
        /// Check if the string argument represents a command-line parameter.
        /// </summary>
        /// <param name="arg">Command-line argument.</param>
        /// <param name="parameter">The expected parameter.</param>
        /// <returns>True if the argument is a valid parameter.</returns>  
        private static bool isAParameter(string arg, string parameter)
        {
            // As many leading characters of the argument as the parameter has are lower-cased and
            // then compared with the unchanged parameter. The length test comes first because
            // Substring would throw for a shorter argument.
            if ((arg.Length < parameter.Length) || (!arg.Substring(0, parameter.Length).ToLower().Equals(parameter)))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Extract the parameter value.
        /// </summary>
        /// <param name="arg">Command-line argument.</param>
        /// <param name="parameter">The parameter that the value is associated with.</param>
        /// <returns>String containing the parameter value.</returns>  
        private static string getParameterValue(string arg, string parameter)
        {
            try
            {
                // This takes everything after the prefix. For a parameter of 6 characters and an
                // argument of 8, it returns the 2 characters from index 6. An argument exactly as
                // long as the parameter gives an empty string, which callers report as missing.
                return arg.Substring(parameter.Length, arg.Length - parameter.Length);
            }
            catch (ArgumentOutOfRangeException ex)
            {
                // A Substring range error is reported with the same missing-value error code that
                // callers use for an empty value.
                throw new PurgeDBException((int)ErrorCode.InvalidCommandLineParameter, "The value of parameter '" + parameter + "' is missing.", ex);
            }
        }
    }
}
