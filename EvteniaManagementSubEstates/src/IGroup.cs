/*
 * COM-visible group view with a read-only id and identity tag and an editable name and parent id.
 */
using System.Runtime.InteropServices;
using Evtenia.Management;
using Evtenia.Management.SubEstates;


namespace Evtenia.Management.SubEstates
{
    [Guid("B6F3F2F3-7BAE-4c08-857B-81B312DAB353"), ComVisible(true)]
    public interface IGroup : IDomainObject
    {
        int Id { get; }

        string IdentityTag { get; }

        string Name { get; set; }

        int ParentId { get; set; }
    }
}
