/*
 * COM-visible value object, identified by SiteId, that combines a location with credentials, a
 * proxy specification and a settable switch for whether the proxy is used.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace Evtenia.Management.Sddma
{
    [ComVisible(true), Guid("AC5060AB-0474-4407-B72F-CAB426E294A1")]
    public interface ILocationSpecification : IValueObject, IHashableObject, IValidatable
    {
        string SiteId { get; }
        
        ILocation Location { get; }
        
        ICredentials Credentials { get; }

        IProxySpecification ProxySpecification { get; }

        bool UseProxy { get; set; }
        
        IEnumerable Validate();
    }
}
