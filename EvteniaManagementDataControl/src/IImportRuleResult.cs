using System.Runtime.InteropServices;

namespace Evtenia.Management.DataControl
{
    /// <summary>
    /// Stores rule(s) and content condition(s) imported as XML.
    /// </summary>
    [ComVisible(true)]
    [Guid("A5DA1558-65E8-4d47-B194-0BBC4680564B")]
    public interface IImportRuleResult
    {
        /// <summary>
        /// Imported rules; the conditions they refer to are in ContentConditionCollection.
        /// </summary>
        IRuleCollection RuleCollection
        {
            get;
        }

        ICustomContentConditionCollection ContentConditionCollection
        {
            get;
        }
    }
}
