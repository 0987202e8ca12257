using System.Collections;
using System.Runtime.InteropServices;

namespace Evtenia.Management.DataControl
{
    /// <summary>
    /// Collection of ours (for particular rule) content conditions and quantities for predefined ones.
    /// </summary>
    [ComVisible(true)]
    [Guid("2D5D8524-24BF-4718-A24D-C3DA70FD7226")]
    public interface IParameterizedContentConditionCollection : IEnumerable
    {
        /// <summary>
        /// Number of content conditions
        /// </summary>
        int Count 
        { 
            get; 
        }

        void Add(IContentCondition contentConditionArg);
        /// <summary>
        /// A quantity applies only to predefined conditions; custom ones are added with Add.
        /// </summary>
        void AddWithQuantity(IPredefinedContentCondition contentConditionArg, int quantityArg);

        bool Contains(IContentCondition contentConditionArg);

        IContentConditionCollection ContentConditions
        {
            get;
        }

        bool Remove(IContentCondition contentConditionArg);

        /// <summary>
        /// Returns false if the condition is not in this collection.
        /// </summary>
        bool TryGetQuantity(IPredefinedContentCondition contentConditionArg, out int quantityArg);
        /// <summary>
        /// Returns false instead of adding the condition when it is missing.
        /// </summary>
        bool TrySetQuantity(IPredefinedContentCondition contentConditionArg, int quantityArg);

        void Clear();

    }
}
