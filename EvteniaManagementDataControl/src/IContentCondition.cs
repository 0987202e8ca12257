using System.Runtime.InteropServices;

namespace Evtenia.Management.DataControl
{
    /// <summary>
    /// Base interface for both custom and predefined content conditions.
    /// </summary>
    [ComVisible(true)]
    [Guid("9E2C6CCF-A5A4-4c54-9274-15F98F8E281C")]
    public interface IContentCondition
    {
        #region Properties

        /// <summary>
        /// Name property.
        /// </summary>
        string Name
        {
            get;
            set;
        }

        /// <summary>
        /// Comment property.
        /// </summary>
        string Comment
        {
            get;
            set;
        }

        /// <summary>
        /// Tags - allows description of object using existing categories and values of tags,
        /// also defined for Smart Suggestions framework.
        /// </summary>
        ITagValueCollection Tags { get; }

        #endregion

        #region Methods

        /// <summary>
        /// Copies properties from argument into this object.
        /// </summary>
        void Set(IContentCondition contentConditionArg);

        /// <summary>
        /// Deletes self from session.
        /// </summary>
        void Delete();

        /// <summary>
        /// Can be used to check if any policy is using this content condition
        /// </summary>
        string[] GetPolicyNames();

        /// <summary>
        /// Can be used to check if any rule is using this content condition
        /// </summary>
        string[] GetRuleNames();

        #endregion
    };
}
