using Evtenia.Management.Session;
 

namespace Evtenia.Management.Dali
{
    /// <summary>
    /// Describes the extended version of IDto that provide
    /// external or inter-server keys in addition to the
    /// database-centric Id achieved via IDto.
    /// </summary>
    public interface IDtoEx : IDto
    {
        /// <summary>
        /// Gets or sets the external key.
        /// </summary>
        /// <value>The external key.</value>
        string ExternalKey { get; set; }
    }
}
