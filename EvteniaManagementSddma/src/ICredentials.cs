/*
 * COM-visible value object pairing a user name with a password, both readable and writable, and
 * validatable.
 */
using System;
using System.Runtime.InteropServices;

namespace Evtenia.Management.Sddma
{
    [ComVisible(true)]
    [Guid("4C5FB01C-9E01-4018-9162-26CD99225AAB")]
    public interface ICredentials : IValueObject, IHashableObject, IValidatable
    {
        string UserName { get; set; }

        string Password { get; set; }
    }
}
