/*
 * File type entity built with no name or id that carries localised names only.
 */
namespace Evtenia.Management.DynamicData
{
    internal class FileType : NamedEntity, IFileType
    {
        public FileType()
        {
        }
    }
}
