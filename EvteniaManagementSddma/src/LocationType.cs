using System;
using System.Runtime.InteropServices;

namespace Evtenia.Management.Sddma
{
    /// <summary>Corresponds to the LocationType enumeration in the back-end code.</summary>
    [Guid("16287f08-1adc-45c2-ae0e-36374dd72f99")]
    [ComVisible(true)]
    public enum LocationType
    {
        /// <summary>
        /// ILocationDto stores this as an int and saves only predefined locations.
        /// </summary>
        Unknown = 0x0,
        UserDefined = 0x1,
        Predefined = 0x2
    }
}
