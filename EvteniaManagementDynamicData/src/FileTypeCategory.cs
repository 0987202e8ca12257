/*
 * Named file type category with no id, whose file type list is exposed as a mutable collection
 * that the assembler fills.
 */
using System.Collections.Generic;

namespace Evtenia.Management.DynamicData
{
    internal class FileTypeCategory : NamedEntity, IFileTypeCategory
    {
        ICollection<IFileType> m_fileTypes = new List<IFileType>();
        
        public FileTypeCategory (string name) : base (name)
        { }

        #region IFileTypeCategory implementation

        public ICollection<IFileType> FileTypes
        {
            get { return m_fileTypes; }
        }

        #endregion
    }
}
