/*
 * Turns parsed command-line settings and one category's mapping data into a stored procedure call
 * description. The constructor stores the mapping lists first, then copies each setting through
 * properties whose setters reject qualifiers the procedure does not take. It then runs the
 * validations named in the mapping, resolves the Type to its mapped value, and builds Command
 * last. The spParams list is the shared switch: it decides both which setters accept a value and
 * which parameters GenerateCommand adds.
 */
using System;
using System.Data;
using System.Linq;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Evtenia.Management.Data;
using Evtenia.Management.Utils;

namespace Evtenia.PurgeDB.Actions
{
    /// <summary>
    /// This class builds up the general command metadata.
    /// </summary>
    internal sealed class Action : IAction
    {
        /// <summary>
        /// Cutoff moment for purging, fixed once in the constructor as the current UTC time minus
        /// HistoryLength days; for a history of 30 it is thirty days before construction.
        /// </summary>
        private readonly DateTime threshold;
        /// <summary>
        /// Maps each permitted Type name to its raw value text from the mapping file; the lookup
        /// uses the dictionary's default comparer, so it depends on ValidateType first restoring
        /// the key's exact spelling.
        /// </summary>
        private readonly Dictionary<string, string> types;
        private readonly object typeValue;
        /// <summary>
        /// Validation names from the mapping; only a key's presence matters, except for
        /// TypeSetForAction, whose value is the action name that requires a Type.
        /// </summary>
        private readonly Dictionary<string, string> validations;
        /// <summary>
        /// Parameter names the stored procedure takes; read by the Limit, Type and Code setters and
        /// by GenerateCommand.
        /// </summary>
        private readonly List<string> spParams;
        private string categoryName;
        private string action;
        private int limit;
        private string type;

        internal string ActionName
        {
            get => this.action;

            set => this.action = value;
        }

        internal string Category
        {
            get => this.categoryName;

            set => this.categoryName = value;
        }

        internal int HistoryLength { get; set; }

        internal string NameOfSp { get; set; }

        internal Int32? Code
        {
            get => this.code;

            set
            {
                // A non-null Code for a procedure without a Code parameter is an error; a null one
                // is accepted and leaves code unset.
                if (!spParams.Contains("Code") && value != null)
                {
                    throw new PurgeDBException((int)ErrorCode.CodeNotSupportedByCategory, "Code qualifier is not supported for Category " + categoryName + ".");
                }

                if (spParams.Contains("Code"))
                {
                    code = value;
                }
            }
        }

        internal string Type
        {
            get { return type; }

            set
            {
                // Only a non-null Type is rejected when unsupported, so a caller that gave no Type
                // passes for any category.
                if (!spParams.Contains("Type") && value != null)
                {
                    throw new PurgeDBException((int)ErrorCode.TypeNotSupportedByCategory, "Type qualifier is not supported for Category " + categoryName + ".");
                }

                type = value;
            }
        }

        internal int Limit
        {
            get { return limit; }

            set
            {
                // Any value other than Constants.DefaultLimit counts as an explicit request, so
                // the default passes even for categories without a Limit parameter.
                if (!spParams.Contains("Limit") && value != Constants.DefaultLimit)
                {
                    throw new PurgeDBException((int)ErrorCode.LimitNotSupportedByCategory, "Limit qualifier is not supported for Category " + categoryName + ".");
                }

                limit = value;
            }
        }

        public GeneralCommandMetadata Command { get; private set; }

        internal Action()
        {
        }

        /// <summary>
        /// Initializes a new instance of the Action class.
        /// IMPORTANT Keep class name and member names in sync with "ActionMapping.xml" config file
        /// </summary>
        /// <param name="config">Object containing information of parameters from command line.</param>
        /// <param name="nameOfSP">Name of stored procedure for this action.</param>
        /// <param name="types">The type values for this action.</param>
        /// <param name="datatypeOfType">The data type of type parameter.</param>
        /// <param name="validations">The validations to be performed for this action.</param>
        /// <param name="spParams">Stored procedure paramters for the given action.</param>
        /// <remarks>
        /// ALERT ALERT: Member names need to be synced up with action naming for dynamic assembly loading.
        /// (Invoked via Reflection). Do Not change member names unless you are sure this will not break
        /// loading of an action instance.
        /// </remarks>
        // constructor called by reflection
        public Action(Configuration config, string nameOfSP, Dictionary<string, string> types, string datatypeOfType, Dictionary<string, string> validations, List<string> spParams)
        {
            // These two must be assigned before the property setters below run, because the Limit,
            // Type and Code setters read spParams.
            this.validations = validations;
            this.spParams = spParams;

            this.ActionName = config.Action;
            // Category is set before the checked setters so that their error messages can name it.
            this.Category = config.Category;
            this.HistoryLength = config.History;
            // With History 7 the threshold is seven days before now; the unset value -1 yields a
            // time one day ahead, which GenerateCommand replaces with null.
            this.threshold = DateTime.UtcNow.AddDays(-this.HistoryLength);
            this.Limit = config.Limit;
            this.Type = config.Type;
            this.Code = config.Code;

            this.types = types;
            this.NameOfSp = nameOfSP;

            // Validation runs before the Type lookup because ValidateType replaces this.type with
            // the mapping's own spelling of the key, and the types lookup below needs that
            // spelling.
            this.Validate();
            try
            {
                if (datatypeOfType == "int")
                {
                    // With no Type the int parameter defaults to 0; otherwise the mapped text is
                    // parsed, so a mapped value "3" becomes the int 3.
                    this.typeValue = this.type == null ? 0 : int.Parse(types[this.type], CultureInfo.InvariantCulture);
                }
                else
                {
                    this.typeValue = this.type == null ? "" : types[this.type];
                }
            }
            catch (Exception ex)
            {
                // Any failure here, whether a parse error or a Type name absent from types,
                // surfaces as one conversion error with the cause attached.
                throw new PurgeDBException((int)ErrorCode.FailedToConvertValueOfType, "The value of allowed Type for Category " + this.categoryName + " in the XML mapping file failed to be converted to the correct data type.", ex);
            }

            // Command is built last so that it sees the final Limit, Code and resolved typeValue.
            this.GenerateCommand();
        }

        #region Private Methods

        private void Validate()
        {
            // Each check runs only when its name appears in the category's validations; the first
            // failing check throws and stops the rest.
            if (this.validations.ContainsKey("ValidateHistoryLengthSet"))
            {
                this.ValidateHistoryLength();
            }

            if (this.validations.ContainsKey("TypeSetForAction"))
            {
                this.ValidateTypeIsSpecifiedForAction(this.validations["TypeSetForAction"]);
            }

            // The Type check is skipped when no Type was given, which leaves TypeSetForAction to
            // decide whether one is required.
            if (this.validations.ContainsKey("TypeValueAllowed") && !string.IsNullOrEmpty(this.type))
            {
                this.ValidateType();
            }

            if (this.validations.ContainsKey("HistoryLengthDisallowed"))
            {
                VerifyHistoryLengthNotPresent();
            }
        }

        private void GenerateCommand()
        {
            this.Command = new GeneralCommandMetadata(NameOfSp);
            // Parameters are added only for names the procedure lists, in the fixed order
            // Threshold, Limit, NumPurged, Type, Code.
            if (spParams.Contains("Threshold"))
            {
                // HistoryLength -1 means no history was given, so @Threshold is sent as null
                // rather than the computed date.
                if (this.HistoryLength == -1)
                {
                    this.Command.AddParameter("@Threshold", (object)null);
                }
                else
                {
                    this.Command.AddParameter("@Threshold", this.threshold);
                }
            }

            if (spParams.Contains("Limit"))
            {
                this.Command.AddParameter("@Limit", this.Limit);
            }

            if (spParams.Contains("NumPurged"))
            {
                // @NumPurged is registered as an Int output parameter for the procedure to fill.
                this.Command.AddOutputParameter("@NumPurged", SqlDbType.Int);
            }

            if (spParams.Contains("Type"))
            {
                this.Command.AddParameter("@Type", this.typeValue);
            }

            if (spParams.Contains("Code"))
            {
                // Code is passed as the nullable value, so a missing Code goes out as null.
                this.Command.AddParameter("@Code", this.Code);
            }
        }

        private void ValidateType()
        {
            // Without a list of permitted names no Type can be accepted, so this is reported
            // before any matching.
            if (this.types == null || this.types.Count == 0)
            {
                throw new PurgeDBException((int)ErrorCode.PermittedTypeValuesNotDefined, "The permitted values of the Type qualifier are not defined for category " + this.categoryName + ".");
            }

            var found = false;
            foreach (var t in this.types.Keys)
            {
                // Names are compared case-insensitively; on a match the field takes the key's
                // spelling, so "errors" given for a key "Errors" becomes "Errors".
                if (t.ToUpperInvariant() == this.type.ToUpperInvariant())
                {
                    this.type = t;
                    found = true;
                    break;
                }
            }

            if (!found)
            {
                // Builds the allowed-name list for the message: keys A and B give "A, B, ", and
                // removing the trailing comma and space leaves "A, B".
                var typeValues = this.types.Keys.Aggregate(string.Empty, (current, t) => current + t + ", ");
                if (typeValues.Length > 1)
                {
                    typeValues = typeValues.Remove(typeValues.Length - 2);
                }

                throw new PurgeDBException((int)ErrorCode.TypeValueNotRecognizedByCategory, "Type value '" + this.type + "' is not recognized by Category " + this.Category + ". Only the following values are supported: " + typeValues + ".");
            }
        }

        private void ValidateTypeIsSpecifiedForAction(string argAction)
        {
            // Action names are compared without regard to case, as the factory looks them up.
            if (string.Equals(this.action, argAction, StringComparison.OrdinalIgnoreCase) && this.type == null)
            {
                throw new PurgeDBException((int)ErrorCode.TypeRequired, "The Type qualifier must be specified for action " + argAction + " in category " + this.categoryName + ".");
            }
        }

        [SuppressMessage("Microsoft.Naming", "CA2204:Literals should be spelled correctly", MessageId = "HistoryLengthInDays", Justification = "Command-line parameter.")]
        private void ValidateHistoryLength()
        {
            // -1 is the value that marks the history length as not given.
            if (this.HistoryLength == -1)
            {
                throw new PurgeDBException(
                    (int)ErrorCode.HistoryLengthIsNotSet,
                    "The HistoryLengthInDays qualifier must be set for category " + this.categoryName + ".");
            }
        }

        [SuppressMessage("Microsoft.Naming", "CA2204:Literals should be spelled correctly", MessageId = "HistoryLengthInDays", Justification = "Command-line parameter.")]
        private void VerifyHistoryLengthNotPresent()
        {
            // Any value other than -1 means a history length was given, which this category
            // rejects.
            if (this.HistoryLength != -1)
            {
                throw new PurgeDBException(
                    (int)ErrorCode.HistoryLengthNotSupportedByCategory,
                    "The HistoryLengthInDays qualifier must not be set for category " + this.categoryName + ".");
            }
        }

        #endregion Private Methods

        /// <summary>
        /// Backing field for Code; stays null unless the procedure takes a Code parameter.
        /// </summary>
        private Int32? code;
    }
}
