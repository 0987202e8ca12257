/*
 * Maps the three log settings between a GeneralPolicy and the log element of its
 * GeneralConfiguration data, in both directions.
 */
using System;
using Evtenia.Management.DomainInfrastructure;
using Evtenia.Management.Protocol.Parser;

namespace Evtenia.Management.Sddma
{
    [CLSCompliant(false)]
    public class GeneralPolicyObjectUpdater : IObjectUpdater<GeneralPolicy, GeneralConfiguration>
    {
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods")]
        public void UpdateObjectFromData(GeneralPolicy domainObject, GeneralConfiguration data)
        {
            Contract.Requires(domainObject != null);
            Contract.Requires(data != null);
            Contract.Requires(data.log != null);
            
            // Values from the data go through the range-checking setters. If maxSize is out of
            // range, the exception comes after recordTtl has already been applied.
            domainObject.LogRecordTimeToLive = data.log.recordTtl;
            domainObject.LogDiskUsageLimit = data.log.maxSize;
            domainObject.IsLogDiskUsageLimitEnabled = data.log.useMaxSize;
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods")]
        public void UpdateDataFromObject(GeneralConfiguration data, GeneralPolicy domainObject)
        {
            Contract.Requires(domainObject != null);
            Contract.Requires(data != null);
            
            // A new Log object replaces whatever data.log held, so nothing from an earlier log
            // element stays in the data.
            data.log = new Log();
            data.log.recordTtl = domainObject.LogRecordTimeToLive;
            data.log.maxSize = domainObject.LogDiskUsageLimit;
            data.log.useMaxSize = domainObject.IsLogDiskUsageLimitEnabled;
        }
    }
}
