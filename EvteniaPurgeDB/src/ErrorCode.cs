/*
 * Enumerates result codes in three numbered blocks: 0 to 4 for success and database failures, 11
 * to 23 for action and argument checks, and 30 to 33 for command-line errors.
 */
namespace Evtenia.PurgeDB
{
#pragma warning disable 1591

    public enum ErrorCode
    {
        Success = 0x0,
        UnknownError = 0x1,
        FailedToConnectToTheDatabase = 0x2,
        StoredProcedureCallReturnedError = 0x3,
        FailedToGetConnectionString = 0x4,
        MissingActionMappingFile = 11,
        /// <summary>
        /// Unnumbered members count up from 11, so this one is 12.
        /// </summary>
        ActionMappingValidationFailure,
        ActionCategoryDoesNotExist,
        ActionNotSupported,
        FailedToInvokeActionClass,
        TypeNotSupportedByCategory,
        CodeNotSupportedByCategory,
        TypeValueNotRecognizedByCategory,
        HistoryLengthIsNotSet,
        TypeRequired,
        PermittedTypeValuesNotDefined,
        FailedToConvertValueOfType,
        InvalidStoredProcedureName,
        InvalidCommandLineParameter = 0x1E,
        IncorrectCommandLineParameterType,
        HistoryLengthNotSupportedByCategory,
        LimitNotSupportedByCategory
    }
#pragma warning restore 1591
}
