/*
 * Pairs a location specification with a bandwidth, an order and a MAC protocol as a value object
 * whose hash covers all four. A factory checks the same preconditions before constructing one.
 * Only MacProtocol can change after construction, and changing it changes GetObjectHash.
 */
using System.IO;
using System.Diagnostics.Contracts;

namespace Evtenia.Management.Sddma
{
    /// <summary>
    /// Encapsulates a single entry in this server's UpdateLocations structure.
    /// This is a wrapper around an ILocationSpecification object with some updating attributes
    /// (e.g. bandwidth, preference).
    /// </summary>
    public class UpdateLocation : ValueObject, IUpdateLocation
    {
        private ILocationSpecification locationSpecification;
        private int bandwidth;
        private int order;
        private MacProtocol macProtocol;

        public UpdateLocation(ILocationSpecification locationSpecification, int bandwidth, int order, MacProtocol macProtocol)
        {
            Contract.Requires(locationSpecification != null);
            this.locationSpecification = locationSpecification;
            // Bandwidth must be a non-negative multiple of 16: 0, 16 and 1024 pass, and 24 fails.
            Contract.Requires(bandwidth >= 0 && bandwidth % 16 == 0);
            this.bandwidth = bandwidth;
            // Order must be zero or greater.
            Contract.Requires(order >= 0);
            this.order = order;
            this.macProtocol = macProtocol;
        }

        #region IUpdateLocation Members

        public ILocationSpecification LocationSpecification
        {
            get { return locationSpecification; }
        }

        public int Bandwidth
        {
            get { return bandwidth; }
        }

        public int Order
        {
            get { return order; }
        }

        public MacProtocol MacProtocol
        {
            get { return macProtocol; }
            // This is the only setter. The protocol feeds the hash, so changing it changes the
            // result of GetObjectHash.
            set { macProtocol = value; }
        }

        /// <summary>
        /// Override of the IValueObject protocol
        /// </summary>
        /// <returns></returns>
        public override Hash GetObjectHash()
        {
            Hasher hasher = Hasher.Create()
                .With(this.locationSpecification)
                .With(this.bandwidth)
                .With(this.order)
                .With((int)this.macProtocol);
            return hasher.Digest();
        }


        #endregion
    }

    public class UpdateLocationFactory : IUpdateLocationFactory
    {
        #region IUpdateLocationFactory Members

        public IUpdateLocation CreateUpdateLocation(ILocationSpecification locationSpecificationArg, int bandwidthArg, int orderArg, MacProtocol macProtocolArg)
        {
            Contract.Requires(locationSpecificationArg != null);
            Contract.Requires(bandwidthArg >= 0 && bandwidthArg % 16 == 0);
            Contract.Requires(orderArg >= 0);
            // The preconditions above repeat the constructor's, so a bad argument is reported at
            // the factory call before construction starts.
            IUpdateLocation updateLocation = new UpdateLocation(locationSpecificationArg, bandwidthArg, orderArg, macProtocolArg);
            Contract.Ensures(updateLocation != null);
            return updateLocation;
        }

        #endregion
    }
}
