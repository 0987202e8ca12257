using System.Runtime.InteropServices;
using Evtenia.Management.Session;

namespace Evtenia.Management.DataControl
{
    /// <summary>
    /// DataControl service interface.
    /// </summary>
    [ComVisible(true)]
    [Guid("2DCE2125-2097-4ead-9E15-69F8EBAD6035")]
    public interface IDataControlService
    {
        #region Properties

        /// <summary>
        /// Object for content condition object manipulation (content condition factory).
        /// </summary>
        IContentConditionService ContentConditionService
        {
            get;
        }

        /// <summary>
        /// Object for rule object manipulation (rule factory).
        /// </summary>
        IRuleService RuleService
        {
            get;
        }

        /// <summary>
        /// Object for policy object manipulation (policy factory).
        /// </summary>
        IDataControlPolicyService DataControlPolicyService
        {
            get;
        }

        /// <summary>
        /// The session currently associated with this DataControl service instance.
        /// </summary>
        ISession Session
        {
            get;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Names of the policies that changes in this session would affect.
        /// </summary>
        string[] GetAffectedPolicyNames();

        /// <summary>
        /// Returns stand-alone conditions; use ImportContentConditionToSession to add them to the
        /// session.
        /// </summary>
        ICustomContentConditionCollection ImportContentCondition(string xmlArg);

        string ExportContentCondition(ICustomContentCondition contentConditionToExportArg);

        /// <param name="ccSurrogateArg">A surrogate like the ones returned by the import surrogate method</param>
        /// <param name="optionArg">How to handle overwrite</param>
        /// <returns>The content condition object in the session</returns>
        ICustomContentCondition ImportContentConditionToSession(ICustomContentCondition ccSurrogateArg, ImportOption optionArg);

        /// <summary>
        /// Imports rules from an xml-formatted string.
        /// </summary>
        /// <param name="xmlArg">The imported xml.</param>
        /// <returns>Returns the import result object containing the rules and content conditions.</returns>
        IImportRuleResult ImportRule(string xmlArg);

        /// <summary>
        /// Produces XML that ImportRule can read back.
        /// </summary>
        string ExportRule(IRule ruleToExportArg);

        /// <param name="ruleSurrogateArg">A surrogate like the ones returned by the import surrogate method</param>
        /// <param name="optionArg">How to handle overwrite</param>
        IRule ImportRuleToSession(IRule ruleSurrogateArg, ImportOption optionArg);

        /// <summary>
        /// Not visible to COM because of the ref string argument. The version is passed in and
        /// updated by the import.
        /// </summary>
        [ComVisible(false)]
        void ImportPredefinedContentConditionsToSessionIfNewer(string xmlArg, ref string version);

        #endregion
    }
}
