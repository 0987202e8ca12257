/*
 * COM-visible enumeration of how a configuration compares with reference data, with Unknown pinned
 * to zero.
 */
using System;
using System.Runtime.InteropServices;

namespace Evtenia.Management.Sddma
{
    [ComVisible(true)]
    [Guid("645690f5-1dac-4488-bd4f-d4b64ec39115")]
    public enum ConfigurationMatchType
    {
        Unknown = 0,
        ConfigurationSame,
        ConfigurationDiffers,
        NoReferenceData
    }
}
