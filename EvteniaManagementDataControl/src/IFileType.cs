/*
 * Declares the COM-visible contract for a file type: a string Id, a Name, and GetTrueFileTypes,
 * which returns an array of strings.
 */
using System.Runtime.InteropServices;
using Evtenia.Management.DataControl.Dali;

namespace Evtenia.Management.DataControl
{
    /// <summary>
    /// File type interface.
    /// </summary>
    [ComVisible(true)]
    [Guid("7D014EE5-C91D-4ba2-8E7C-EA685F465318")]
    public interface IFileType
    {
        string Id { get; }

        string Name { get; }
        
        string[] GetTrueFileTypes();
    }
}
