/*
 * Typed collection of dashboard event configurations that adds no behaviour to the generic
 * collection base.
 */
using Evtenia.Management.Collections;
using Evtenia.Management.Common;

namespace Evtenia.Management.Services.Dashboard
{
    internal class DashboardEventConfigurationCollection : CollectionImpl<IDashboardEventConfiguration>, IDashboardEventConfigurationCollection
    {
    }
}
