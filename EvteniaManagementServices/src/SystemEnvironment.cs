using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using log4net;
using Evtenia.Management.DataControl;
using Evtenia.Management.Utils;

namespace Evtenia.Management.Services
{
    /// <summary>
    /// SystemEnvironment provides access through a consistent API to System Variable objects. The System Variable API can be used to
    /// - See if a system variable exists
    /// - See if a system variable is read only
    /// - Get the value of system variable
    ///   - GetStringValue
    ///   - GetBoolValue
    ///   - GetNumericValue
    /// - Set the value of system variable
    ///   - SetStringValue
    ///   - SetBoolValue
    ///   - SetNumericValue
    /// </summary>
    public sealed class SystemEnvironment : ISystemEnvironment
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public SystemEnvironment()
        {
            // All variables are read from and written to the registry store.
            registryStore = new RegistrySystemVariableStore();

            // Lookups use List.Find, which returns the first match by name. The order of the Add
            // calls below therefore decides which entry a name resolves to.
            systemVariables = new List<ISystemVariable>();

            // Configurable System Configurations

            systemVariables.Add(
                new SystemVariable(
                    SystemVariableName.FeedbackUrl, 
                    SystemVariableDataType.String, 
                    true,                           // non read only = configurable
                    SystemVariableName.FeedbackUrl.ToString(),
                    string.Empty));

            systemVariables.Add(
                new SystemVariable(
                    SystemVariableName.LegacySBESettingsFA, 
                    SystemVariableDataType.String, 
                    true,                                       // non read only = configurable
                    SystemVariableName.LegacySBESettingsFA.ToString(),
                    "0"));
 
            // Read-only variables can still be set through this class. Any rejection, such as a
            // ReadOnlyException, comes from the store, not from this code.
            systemVariables.Add(
                new SystemVariable(
                    SystemVariableName.MigrationInProgress,
                    SystemVariableDataType.Number, 
                    false,                                      // read only, i.e. not configurable
                    SystemVariableName.MigrationInProgress.ToString(),
                    0));
            
            systemVariables.Add(
                new SystemVariable(
                    SystemVariableName.AuthoritativeServer,
                    SystemVariableDataType.String, 
                    false,                                      // read only, i.e. not configurable
                    SystemVariableName.AuthoritativeServer.ToString(),
                    string.Empty));
            
            systemVariables.Add(
                new SystemVariable(
                    SystemVariableName.DatabaseConnectionString,
                    SystemVariableDataType.String, 
                    true,                                      // non read only = configurable
                    SystemVariableName.DatabaseConnectionString.ToString(),
                    string.Empty));

            // Number defaults are ints. GetNumericValue casts Value directly to int.
            systemVariables.Add(
                new SystemVariable(
                    SystemVariableName.ADOCommandExecutionTimeout,
                    SystemVariableDataType.Number,
                    true, // non read only = configurable
                    SystemVariableName.ADOCommandExecutionTimeout.ToString(),
                    60));

            systemVariables.Add(
                new SystemVariable(
                    SystemVariableName.NumberOfRetriesOnTransientError,
                    SystemVariableDataType.Number,
                    true, // non read only = configurable
                    SystemVariableName.NumberOfRetriesOnTransientError.ToString(),
                    5));

            systemVariables.Add(
                new SystemVariable(
                    SystemVariableName.NumberOfMillisecondsToWaitBeforeRetryingOnTransientError,
                    SystemVariableDataType.Number,
                    true, // non read only = configurable
                    SystemVariableName.NumberOfMillisecondsToWaitBeforeRetryingOnTransientError.ToString(),
                    500));

            systemVariables.Add(
                new SystemVariable(
                    SystemVariableName.EnableMigration,
                    SystemVariableDataType.Flag,
                    true, // non read only = configurable
                    SystemVariableName.EnableMigration.ToString(),
                    0));
            systemVariables.Add(
                new SystemVariable(
                    SystemVariableName.SubscriptionShortTagPrefix,
                    SystemVariableDataType.String,
                    true, // non read only = configurable
                    SystemVariableName.SubscriptionShortTagPrefix.ToString(), "S"));

            systemVariables.Add(
                new SystemVariable(
                    SystemVariableName.SubscriptionShortTagCounter,
                    SystemVariableDataType.Number,
                    false, // read only, i.e. not configurable
                    SystemVariableName.SubscriptionShortTagCounter.ToString(),
                    0));

            systemVariables.Add(
                new SystemVariable(
                    SystemVariableName.AcceptCurrencyDataOnlyFromAuthoritativeServer,
                    SystemVariableDataType.Flag,
                    true, // non read only = configurable
                    SystemVariableName.AcceptCurrencyDataOnlyFromAuthoritativeServer.ToString(),
                    0));

            systemVariables.Add(
            new SystemVariable(
                    SystemVariableName.UseExternalEnumerationDecodingValues,
                    SystemVariableDataType.Flag,
                    true, // non read only = configurable
                    SystemVariableName.UseExternalEnumerationDecodingValues.ToString(),
                    0));

            // The defaults come from the constants at the bottom of the class: 300 s period, 20 s
            // startup delay, 1440 minutes (60 × 24) expiry, and 3 retries.
            systemVariables.Add(
             new SystemVariable(
                 SystemVariableName.EncryptionKeyBackupScheduledJobPeriodInSeconds,
                 SystemVariableDataType.Number,
                 true,           // non read only = configurable
                 SystemVariableName.EncryptionKeyBackupScheduledJobPeriodInSeconds.ToString(),
                 InitialEncryptionKeyBackupScheduledJobPollingFrequencyInSeconds));

            systemVariables.Add(
            new SystemVariable(
                SystemVariableName.EncryptionKeyBackupScheduledJobStartupDelayInSeconds,
                SystemVariableDataType.Number,
                true,
                SystemVariableName.EncryptionKeyBackupScheduledJobStartupDelayInSeconds.ToString(),
                InitialEncryptionKeyBackupScheduledJobStartupDelayInSeconds));

            systemVariables.Add(
                new SystemVariable(
                    SystemVariableName.EncryptionKeyBackupSessionExpiryPeriodInMinutes,
                    SystemVariableDataType.Number,
                    true, // non read only = configurable
                    SystemVariableName.EncryptionKeyBackupSessionExpiryPeriodInMinutes.ToString(),
                    InitialEncryptionKeyBackupSessionExpiryPeriodInMinutes));

            systemVariables.Add(
        new SystemVariable(
            SystemVariableName.EncryptionKeyBackupMaxRetriesAfterFailure,
            SystemVariableDataType.Number,
            true, // non read only = configurable
            SystemVariableName.EncryptionKeyBackupMaxRetriesAfterFailure.ToString(),
            InitialEncryptionKeyBackupMaxRetriesAfterFailure));




            // Derived System Configurations

            // This converter expects value to already be in string format from backend store
            DerivedSystemVariable.Converter isSmallBusinessInstallationConverter = delegate(object value)
                {
                    Contract.Requires(null != value);
                    Contract.Requires(value is string);

                    // The raw string from the base variable maps to 1 if it contains "/scc/", and
                    // to 0 otherwise.
                    string strValue = value as string;
                    return (strValue.Contains("/scc/")) ? 1 : 0;
                };

            // The base variable is looked up now, so this entry must be added after the one it
            // depends on. It reads the base variable's stored string, so it shares its key and type.
            systemVariables.Add(
        new DerivedSystemVariable(
            SystemVariableName.IsSmallBusinessInstallation, 
            SystemVariableDataType.String,
            SystemVariableName.FeedbackUrl.ToString(), // value
            0, // defaultValue
            GetVariable(SystemVariableName.FeedbackUrl.ToString()), // baseVariable
                    isSmallBusinessInstallationConverter)); // converter to use with baseVariable

        }

        internal DatabaseSessionHolder DatabaseSessionHolder
        {
            get
            {
                return databaseSessionHolder;
            }
            set
            {
                databaseSessionHolder = value;
            }
        }

        /// <summary>
        /// See ISystemEnvironment.
        /// </summary>
        public ISystemVariable GetSystemVariable(SystemVariableName name)
        {
            // Exceptions are not expected.            
            ISystemVariable systemVariable = systemVariables.Find(
                delegate(ISystemVariable match)
                {
                    return match.Name == name;
                });

            // Uses the enum directly. A name with no entry returns null, unlike GetVariable, which
            // throws.
            Contract.Ensures(systemVariable != null);
            return systemVariable;
        }
        
        /// <summary>
        /// See ISystemEnvironment.
        /// </summary>
        public ISystemVariableStore GetSystemVariableStore(SystemVariableStoreName name)
        {
            if (SystemVariableStoreName.Registry == name)
            {
                return registryStore;
            }

            // Only the registry store exists. Every other store name throws NotSupportedException.
            Contract.Assert(false, "Storing system variables in the database is not yet supported.");
            throw new NotSupportedException("Storing system variables in the database is not yet supported.");            
        }

        /// <summary>
        /// See ISystemEnvironment.
        /// </summary>
        public bool IsValidName(string nameArg)
        {
            // Compares against the enum's string name, so the comparison is case-sensitive.
            return !string.IsNullOrEmpty(nameArg) && systemVariables.Exists(delegate(ISystemVariable variable) { return variable.Name.ToString() == nameArg; });            
        }

        //
        // Methods to get the value of system variables 
        //

        /// <summary>
        /// See ISystemEnvironment.
        /// </summary>
        public string GetStringValue(string nameArg)
        {
            Contract.Requires(!string.IsNullOrEmpty(nameArg), "nameArg cannot be null or empty.");

            ISystemVariable systemVariable = GetVariable(nameArg);
            Contract.Assert(systemVariable != null);            

            // Every read goes back to the store first, so values changed outside this process are
            // picked up.
            Refresh(systemVariable);
            return systemVariable.Value as string;
        }

        /// <summary>
        /// See ISystemEnvironment.
        /// </summary>
        public bool GetBoolValue(string nameArg)
        {
            Contract.Requires(!string.IsNullOrEmpty(nameArg), "nameArg cannot be null or empty.");

            ISystemVariable systemVariable = GetVariable(nameArg);
            Contract.Assert(systemVariable != null);            

            Refresh(systemVariable);
            // Booleans are held as ints: nonzero means true.
            return ((int)systemVariable.Value != 0);            
        }

        /// <summary>
        /// See ISystemEnvironment.
        /// </summary>
        public int GetNumericValue(string nameArg)
        {
            Contract.Requires(!string.IsNullOrEmpty(nameArg), "nameArg cannot be null or empty.");

            ISystemVariable systemVariable = GetVariable(nameArg);
            Contract.Assert(systemVariable != null);            

            Refresh(systemVariable);
            return (int)systemVariable.Value;            
        }

        //
        // Methods to safely get the value of system variables (returns false if get value fails)
        //
        /// <summary>
        /// See ISystemEnvironment.
        /// </summary>
        public bool TryGetStringValue(string nameArg, out string valueArg)
        {
            Contract.Requires(!string.IsNullOrEmpty(nameArg), "nameArg cannot be null or empty.");

            valueArg = null;
            try
            {
                // Variables absent from the store report false instead of returning the default
                // value.
                if (!Exists(nameArg))
                {
                    return false;
                }

                valueArg = GetStringValue(nameArg);
            }
            catch (UnknownNameException)
            {
                return false;
            }
            catch (FormatException)
            {
                return false;
            }
            catch (InvalidOperationException)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// See ISystemEnvironment.
        /// </summary>
        public bool TryGetBoolValue(string nameArg, out bool valueArg)
        {
            Contract.Requires(!string.IsNullOrEmpty(nameArg), "nameArg cannot be null or empty.");

            valueArg = false;
            try
            {
                if (!Exists(nameArg))
                {
                    return false;
                }

                valueArg = GetBoolValue(nameArg);
            }
            catch (UnknownNameException)
            {
                return false;
            }
            catch (FormatException)
            {
                return false;
            }
            catch (InvalidOperationException)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// See ISystemEnvironment.
        /// </summary>
        public bool TryGetNumericValue(string nameArg, out int valueArg)
        {
            Contract.Requires(!string.IsNullOrEmpty(nameArg), "nameArg cannot be null or empty.");

            valueArg = 0;
            try
            {
                if (!Exists(nameArg))
                {
                    return false;
                }

                valueArg = GetNumericValue(nameArg);
            }
            catch (UnknownNameException)
            {
                return false;
            }
            catch (FormatException)
            {
                return false;
            }
            catch (InvalidOperationException)
            {
                return false;
            }

            return true;
        }

        //
        // Methods to find out if system variable exists in the backend store for requested system configuration
        //

        /// <summary>
        /// See ISystemEnvironment.
        /// </summary>
        public bool Exists(string nameArg)
        {
            Contract.Requires(!string.IsNullOrEmpty(nameArg), "nameArg cannot be null or empty.");

            // Asks the store, not the list. A known name with no stored value returns false, and
            // an unknown name throws UnknownNameException.
            ISystemVariable variable = GetVariable(nameArg);
            Contract.Assert(variable != null);
            return Exists(variable);
        }

        /// <summary>
        /// See ISystemEnvironment. The user is responsible for making sure that the desired variable exists.
        /// </summary>
        public bool IsReadOnly(string nameArg)
        {
            Contract.Requires(!string.IsNullOrEmpty(nameArg), "nameArg cannot be null or empty.");

            ISystemVariable variable = GetVariable(nameArg);
            Contract.Assert(variable != null);
            return variable.IsReadOnly;
        }

        
        //
        // Methods to set the value of system variables 
        //

        /// <summary>
        /// See ISystemEnvironment.
        /// </summary>
        public void SetStringValue(string nameArg, string valueArg)
        {
            Contract.Requires(!string.IsNullOrEmpty(nameArg), "nameArg cannot be null or empty.");

            ISystemVariable systemVariable = GetVariable(nameArg);
            Contract.Assert(systemVariable != null);            

            systemVariable.Value = valueArg;
            Persist(systemVariable);            
        }

        /// <summary>
        /// See ISystemEnvironment.
        /// </summary>
        public void SetBoolValue(string nameArg, bool valueArg)
        {
            Contract.Requires(!string.IsNullOrEmpty(nameArg), "nameArg cannot be null or empty.");

            ISystemVariable systemVariable = GetVariable(nameArg);
            Contract.Assert(systemVariable != null);            

            // Stored as 1 or 0 to match how GetBoolValue reads the value back.
            systemVariable.Value = ((true == valueArg) ? 1 : 0);
            Persist(systemVariable);            
        }

        /// <summary>
        /// See ISystemEnvironment.
        /// </summary>
        public void SetNumericValue(string nameArg, int valueArg)
        {
            Contract.Requires(!string.IsNullOrEmpty(nameArg), "nameArg cannot be null or empty.");

            ISystemVariable systemVariable = GetVariable(nameArg);
            Contract.Assert(systemVariable != null);            

            systemVariable.Value = valueArg;
            Persist(systemVariable);            
        }

        //
        // Methods to safely set the value of system variables (returns false if set value fails)
        //

        /// <summary>
        /// See ISystemEnvironment.
        /// </summary>        
        public bool TrySetStringValue(string nameArg, string valueArg)
        {
            Contract.Requires(!string.IsNullOrEmpty(nameArg), "nameArg cannot be null or empty.");

            try
            {
                SetStringValue(nameArg, valueArg);
            }
            catch (UnknownNameException) 
            {
                return false;
            }
            catch (FormatException)
            {
                return false;
            }
            catch (ReadOnlyException)
            {
                return false;
            }
            catch (InvalidOperationException)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// See ISystemEnvironment.
        /// </summary>        
        public bool TrySetBoolValue(string nameArg, bool valueArg)
        {
            Contract.Requires(!string.IsNullOrEmpty(nameArg), "nameArg cannot be null or empty.");

            try
            {
                SetBoolValue(nameArg, valueArg);
            }
            catch (UnknownNameException)
            {
                return false;
            }
            catch (FormatException)
            {
                return false;
            }
            catch (ReadOnlyException)
            {
                return false;
            }
            catch (InvalidOperationException)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// See ISystemEnvironment.
        /// </summary>        
        public bool TrySetNumericValue(string nameArg, int valueArg)
        {
            Contract.Requires(!string.IsNullOrEmpty(nameArg), "nameArg cannot be null or empty.");

            try
            {
                SetNumericValue(nameArg, valueArg);
            }
            catch (UnknownNameException)
            {
                return false;
            }
            catch (FormatException)
            {
                return false;
            }
            catch (ReadOnlyException)
            {
                return false;
            }
            catch (InvalidOperationException)
            {
                return false;
            }

            return true;            
        }

        private ISystemVariable GetVariable(string variableName)
        {

            // Validated first so that an unknown name throws UnknownNameException instead of
            // returning null.
            if (!IsValidName(variableName))
            {
                throw new UnknownNameException(string.Format(CultureInfo.InvariantCulture, "The system variable name '{0}' is not valid", variableName ?? "(null)"));
            }

            ISystemVariable systemVariable = systemVariables.Find(
                delegate(ISystemVariable match)
                {
                    // The "G" format is the enum's name, which is the same comparison IsValidName
                    // uses.
                    return match.Name.ToString("G") == variableName;
                });

            Contract.Ensures(systemVariable != null);
            return systemVariable;
        }

        private bool Exists(ISystemVariable variable)
        {
            return registryStore.Exists(variable);
        }

        private void Refresh(ISystemVariable variable)
        {
            if (Exists(variable))
            {
                // When the store has no entry, the last in-memory value is kept. If that value is
                // null, the default is used instead.
                variable.Value = registryStore.Read(variable);
            }            

            // If the value returned from store is null, set the value to be the default value.
            // Only then: a derived variable's Value is its converted value, not the stored one.
            if (variable.Value == null)
            {
                variable.Value = variable.DefaultValue;
            }
            variable.LastRefreshedTime = DateTime.UtcNow;
        }
                
        private void Persist(ISystemVariable variable)
        {            
            // Writing null stores the default instead.
            registryStore.Write(variable, variable.Value ?? variable.DefaultValue);
            variable.LastPersistedTime = DateTime.UtcNow;
        }

        private const int InitialEncryptionKeyBackupScheduledJobPollingFrequencyInSeconds = 300;  // default is to run it every 5 mins
        private const int InitialEncryptionKeyBackupScheduledJobStartupDelayInSeconds = 20;  // default is to not let server be busy starting up when this job fires
        private const int InitialEncryptionKeyBackupSessionExpiryPeriodInMinutes = 60 * 24;  // default is to consider an encyption key backup session to be expired after 24 hours
        private const int InitialEncryptionKeyBackupMaxRetriesAfterFailure = 3;  // default is 3 attempts after the initial attempt to recover from encryption key backup failure

        // Fields.
        private readonly List<ISystemVariable> systemVariables;
        private readonly ISystemVariableStore registryStore;
        private DatabaseSessionHolder databaseSessionHolder;
        
        // Tracing.
        private static readonly ILog log =
                LogManager.GetLogger(typeof(SystemEnvironment));

        // Lock.
        private static readonly object locker = new object();
    }
}
