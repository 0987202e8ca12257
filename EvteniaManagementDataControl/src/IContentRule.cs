using System.Runtime.InteropServices;

namespace Evtenia.Management.DataControl
{
    /// <summary>
    /// Content rule - derived content rule description and (optional) collection of content conditions.
    /// </summary>
    [ComVisible(true)]
    [Guid("BC1EB9D7-5A15-4f69-8517-220B481EF3DD")]
    public interface IContentRule : IRule, IRuleDescription
    {
        #region Properties

        /// <summary>
        /// Content condition collection
        /// </summary>
        IParameterizedContentConditionCollection ContentConditions { get; }

        #endregion
    }
}
