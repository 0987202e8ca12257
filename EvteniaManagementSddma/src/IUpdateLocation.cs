using System.Runtime.InteropServices;

namespace Evtenia.Management.Sddma
{
    /// <summary>
    /// An <see cref="ILocation"/> used as an updating source, with information on how to connect to it.
    /// </summary>
    [Guid("6E596B6C-4C88-4d63-9A18-498D4CCDACA9")]
    [ComVisible(true)]
    public interface IUpdateLocation : IValueObject
    {
        /// <summary>
        /// The location of the location.
        /// </summary>
        ILocationSpecification LocationSpecification { get; }

        /// <summary>
        /// The bandwidth that the server should throttle to when accessing his source.
        /// </summary>
        /// <value>
        /// The bandwidth in kilobits / second. A value of <c>-1</c> indicates that the server should not be throttled.
        /// </value>
        int Bandwidth { get; }

        /// <summary>
        /// The order in which the sources should be attempted.
        /// </summary>
        int Order { get; }

        /// <summary>
        /// The MAC protocol to use when connecting to a Mac source.
        /// </summary>
        MacProtocol MacProtocol { get; set; }
    }
}
