/*
 * Carries a named data source entry with its version and data, all held as strings.
 */
using System;
using Evtenia.Management.Dali;

namespace Evtenia.Management.Common.Dali
{
    public interface IDataSourceEntryDto : IDto
    {
        string DataSourceName { get; set; }

        string Version { get; set; }

        string Data { get; set; }
    }
}
