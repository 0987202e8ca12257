using System.Collections;

namespace Evtenia.Management.DataControl
{
    /// <summary>
    /// Content condition collection.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("C6A9A0EF-905D-4bbb-91F4-7E1C7EF40163")]
    public interface IContentConditionCollection : IEnumerable
    {
        void Add(IContentCondition itemArg);

        void Clear();

        bool Contains(IContentCondition itemArg);

        int Count { get; }

        bool IsReadOnly { get; }

        bool Remove(IContentCondition itemArg);

        /// <summary>
        /// Wrapper to provide index operator in C++, VBScript, java etc
        /// </summary>
        /// <param name="indexArg">Index in collection</param>
        IContentCondition ItemAt(int indexArg);
    }
}
