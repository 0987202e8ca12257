/*
 * Typed collection of categories on CollectionImpl. It either starts empty or is filled from
 * whatever an existing category collection enumerates.
 */
namespace Evtenia.Management.DataControl
{
    using Evtenia.Management.Collections;
    using System.Collections;

    internal class ApplicationCategoryCollection : CollectionImpl<IApplicationCategory>, IEnumerable, IApplicationCategoryCollection
    {
        public ApplicationCategoryCollection()
        {
        }

        public ApplicationCategoryCollection(IApplicationCategoryCollection collection) : base((IEnumerable) collection)
        {
        }
    }
}
