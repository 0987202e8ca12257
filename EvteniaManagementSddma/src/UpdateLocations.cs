using System.Collections.Generic;
using System.IO;

namespace Evtenia.Management.Sddma
{    
    /// <summary>
    /// This class encapsulates e settings that certain servers (typically, the "Source")
    /// need to keep about the addresses that clients will connect against for subscription
    /// updates.
    /// The servers whose local area will match these locations will be controlled via
    /// an UpdateSourceOutOfDateAlertPolicy.
    /// This is a list of IUpdateLocation.
    /// </summary>    
    public class UpdateLocations : ValueObject, IUpdateLocations
    {
        private IList<IUpdateLocation> locations;

        public UpdateLocations()
        {
            this.locations = new List<IUpdateLocation>();
        }
        #region IUpdateLocations Members

        /// <summary>
        /// Returns an enumeration over the list of locations.
        /// </summary>
        public System.Collections.IEnumerable Locations
        {
            get
            {
                // The getter is an iterator, so these assertions run lazily during enumeration,
                // not when the property is read.
                Contract.Assert(locations != null);
                foreach (IUpdateLocation loc in locations)
                {
                    Contract.Assert(loc != null);
                    yield return loc;
                }
            }
        }

        public void AddLocation(IUpdateLocation locationArg)
        {
            Contract.Requires(locationArg != null);                       
            // Duplicates are not rejected; the same location can appear more than once.
            this.locations.Add(locationArg);
        }

        public void RemoveLocation(IUpdateLocation locationArg)
        {
            Contract.Requires(locationArg != null);
            // Remove drops only the first equal entry, and does nothing if the location is absent.
            this.locations.Remove(locationArg);
        }

        public void RemoveAllLocations()
        {
            this.locations.Clear();
        }

        public int Count()
        {
            return this.locations.Count;
        }

        /// <summary>
        /// Override of the IValueObject protocol
        /// </summary>
        /// <returns></returns>
        public override Hash GetObjectHash()
        {
            Hasher hasher = Hasher.Create();
            // Hashing follows list order, so the same locations added in a different order produce
            // a different hash.
            foreach (IUpdateLocation location in locations)
            {
                Contract.Assert(location != null);
                hasher.With(location);
            }
            return hasher.Digest();
        }

        #endregion
    }
}
