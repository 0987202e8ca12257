/*
 * COM-visible sub-estate contract. Groups, a generic collection, is hidden from COM, so COM
 * callers reach groups through GroupIds, EnumerateGroups and the add and remove methods, and users
 * travel as a plain string array.
 */
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Evtenia.Management;


namespace Evtenia.Management.SubEstates
{
    [Guid("E13CADE4-A654-40d2-8B85-E5773750D320"), ComVisible(true)]
    public interface ISubEstate : IDomainObject
    {
        int Id { get; }

        string Name { get; set; }

        string IdentityTag { get; }

        [ComVisible(false)]
        ICollection<IGroup> Groups { get; }

        int[] GroupIds { get; }

        string[] Users { get; set; }

        ISubEstate Clone(string nameArg);

        IEnumerable EnumerateGroups();

        void AddGroup(IGroup groupArg);

        void RemoveGroup(IGroup groupArg);

        void RemoveAllGroups();

        bool IsDefaultSubEstate();
    }
}
