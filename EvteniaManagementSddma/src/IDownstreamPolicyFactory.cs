/*
 * COM-visible factory for target-site specifications, built either from a location with
 * credentials or as a server's default target site.
 */
using System;
using System.Runtime.InteropServices;

namespace Evtenia.Management.Sddma
{
    [ComVisible(true), Guid("27B95354-3965-4159-9C5A-4A1D5A5A3A61")]
    public interface IDownstreamPolicyFactory
    {
        // target sites

        ILocationSpecification CreateTargetSite(ILocation locationArg, string userNameArg, string passwordArg);

        ILocationSpecification CreateDefaultTargetSite(IServer serverArg);
    }
}
