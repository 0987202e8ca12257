using System.Collections;
using System.Runtime.InteropServices;

namespace Evtenia.Management.Sddma
{
    /// <summary>
    /// The set of updating source locations they should be attempted in.
    /// </summary>
    [Guid("900FB7C8-36B3-4c6e-816B-88AE7089EB3F")]
    [ComVisible(true)]
    public interface IUpdateLocations : IValueObject
    {
        /// <summary>
        /// The locations.
        /// </summary>
        IEnumerable Locations { get; }

        /// <summary>
        /// Locations has no setter, so the set changes only through these methods. Attempt order is
        /// carried by each item's Order value.
        /// </summary>
        void AddLocation(IUpdateLocation locationArg);
        void RemoveLocation(IUpdateLocation locationArg);
        void RemoveAllLocations();

        /// <summary>
        /// The number of locations.
        /// </summary>
        /// <returns>The number of locations.</returns>
        int Count ( );
    }
}
