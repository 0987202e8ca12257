/*
 * COM-visible identifiable location. Its name, address, protocol and type are fixed, while its
 * description and publisher tag are editable. It also carries default source and default target
 * flags, an address comparison and a validation sequence.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace Evtenia.Management.Sddma
{
    [ComVisible(true), Guid("EE4E5FE3-3995-4593-A30C-4771767E359F")]
    public interface ILocation : IDomainObject, IIdentifiable
    {
        int Id { get; }

        string Name { get; }

        string Description { get; set; }

        string Address { get; }

        LocationProtocol Protocol { get; }

        LocationType Type { get; }

        string PublisherIdentityTag { get; set; }

        IEnumerable Validate();

        bool IsDefaultSource { get; }

        bool IsDefaultTarget { get; }

        bool HasSameAddress(ILocation otherArg);
    }
}
