/*
 * Builds the pieces an upstream policy's sources are made of: a proxy specification, and source
 * site specifications carrying credentials and an optional proxy.
 */
using System.Runtime.InteropServices;
namespace Evtenia.Management.Sddma
{
    [Guid ( "C94999C8-EBEE-4540-B1A3-7FCF69CBED99" )]
    [ComVisible ( true )]
    public interface IUpstreamPolicyFactory
    {
        IProxySpecification CreateProxySpecification ( string addressArg, int portArg, string userNameArg, string passwordArg );
        ILocationSpecification CreateSourceSite ( ILocation locationArg, string userNameArg, string passwordArg, IProxySpecification proxySpecificationArg, bool useProxyArg );
        /// <summary>
        /// Same inputs as CreateSourceSite except that no location is passed.
        /// </summary>
        ILocationSpecification CreateDefaultSourceSite ( string userNameArg, string passwordArg, IProxySpecification proxySpecificationArg, bool useProxyArg );
    }
}
