/*
 * COM-visible value object for a proxy: a settable address and port, read-only credentials and a
 * validation sequence.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace Evtenia.Management.Sddma
{
    [ComVisible(true), Guid("D27F8B2E-1E19-4c0b-965E-AD45FF610664")]
    public interface IProxySpecification : IValueObject, IHashableObject, IValidatable
    {
        string Address { get; set; }

        ICredentials Credentials { get; }

        int Port { get; set; }

        IEnumerable Validate();
    }
}
