/*
 * A collection of file type entries with the shared collection behaviour, created empty or copied
 * from another such collection.
 */
using Evtenia.Management.Collections;

namespace Evtenia.Management.DataControl
{
    internal class FileTypeCollection : CollectionImpl<IFileType>, IFileTypeCollection
    {
        public FileTypeCollection()
            : base()
        {
        }

        public FileTypeCollection(IFileTypeCollection collection)
            : base(collection)
        {
        }
    }
}
