using Evtenia.Management.Dali;

namespace Evtenia.Management.Common.Dali
{
    /// <summary>
    /// IEndpointDto contains all the endpoint data retrieved from the EndpointView
    /// </summary>
    public interface IEndpointDto : IDto
    {
        /// <summary>
        /// The endpoint's address, kept as a string.
        /// </summary>
        string Address { get; set; }
  }
}
