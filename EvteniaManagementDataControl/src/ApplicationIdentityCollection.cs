/*
 * Typed collection of application identities on CollectionImpl. It either starts empty or is
 * filled from whatever an existing identity collection enumerates.
 */
namespace Evtenia.Management.DataControl
{
    using Evtenia.Management.Collections;
    using System.Collections;

    internal class ApplicationIdentityCollection : CollectionImpl<IApplicationIdentity>, IEnumerable, IApplicationIdentityCollection
    {
        public ApplicationIdentityCollection()
        {
        }

        public ApplicationIdentityCollection(IApplicationIdentityCollection collection) : base((IEnumerable) collection)
        {
        }
    }
}
