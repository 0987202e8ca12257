using System;
using System.Collections.Generic;

using Evtenia.Management.DomainInfrastructure;
using Evtenia.Management.Protocol.Parser;

namespace Evtenia.Management.Sddma
{
    /// <summary>
    /// Copies source sites between an UpstreamPolicy and its parser-side UpstreamConfiguration, in
    /// both directions.
    /// </summary>
    [CLSCompliant(false)]
    public class UpstreamPolicyObjectUpdater : IObjectUpdater<UpstreamPolicy, UpstreamConfiguration>
    {
        #region Construction

        /// <summary>
        /// The true flag is passed through to SourceSiteObjectUpdater unchanged; its meaning lives
        /// in that class.
        /// </summary>
        public UpstreamPolicyObjectUpdater(ILocationRepository locationRepository)
        {
            // Preconditions
            Contract.Requires(locationRepository != null);

            // Action
            objectUpdater = new SourceSiteObjectUpdater(locationRepository, true);
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Updates the object parameter from the corresponding object with values obtained from the data parameter.
        /// </summary>
        /// <param name="domainObject">The object to get updated with data from the data parameter.</param>
        /// <param name="data">The object from which the object parameter gets updated.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods")]
        public void UpdateObjectFromData(UpstreamPolicy domainObject, UpstreamConfiguration data)
        {
            // Preconditions
            Contract.Assert(data != null);

            // Action
            domainObject.RemoveAllSources();
            // A missing sourceSite array is treated as empty, so the policy ends up with no
            // sources rather than failing.
            Evtenia.Management.Protocol.Parser.SourceSite[] sources = data.sourceSite == null ? new Evtenia.Management.Protocol.Parser.SourceSite[0] : data.sourceSite;
            // Existing sources were all removed above, so this is a full replacement, not a merge;
            // a duplicate entry in the data is added again.
            foreach (Evtenia.Management.Protocol.Parser.SourceSite sourceSite in sources)
            {
                Contract.Assert(sourceSite != null);
                Evtenia.Management.Sddma.SourceSite siteObject = new Evtenia.Management.Sddma.SourceSite();
                objectUpdater.UpdateObjectFromData(siteObject, sourceSite);
                // The searchOrder from the data is kept as given, so gaps or repeats in it reach
                // AddSource unchanged.
                domainObject.AddSource(siteObject, sourceSite.searchOrder);
            }
        }

        /// <summary>
        /// Updates the data parameter from the corresponding object parameter's values.
        /// </summary>
        /// <param name="data">The data value to be updated with data obtained from the domain object's parameter.</param>
        /// <param name="domainObject">The object to get updated with data from the data parameter.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods")]
        public void UpdateDataFromObject(UpstreamConfiguration data, UpstreamPolicy domainObject)
        {
            // Search order is rebuilt from enumeration position, so three sources always come out
            // as 0, 1 and 2, whatever values they were loaded with.
            List<Evtenia.Management.Protocol.Parser.SourceSite> sources = new List<Evtenia.Management.Protocol.Parser.SourceSite>();
            int order = 0;
            Contract.Assert(domainObject.Sources != null);
            foreach (Evtenia.Management.Sddma.SourceSite siteObject in domainObject.Sources)
            {
                Contract.Assert(siteObject != null);
                Evtenia.Management.Protocol.Parser.SourceSite site = new Evtenia.Management.Protocol.Parser.SourceSite();
                objectUpdater.UpdateDataFromObject(site, siteObject);
                site.searchOrder = order;
                sources.Add(site);
                ++order;
            }
            // Replaces the whole array; an empty policy yields a zero-length array, never null.
            data.sourceSite = sources.ToArray();
        }

        #endregion

        #region Private Member Fields

        private readonly SourceSiteObjectUpdater objectUpdater;

        #endregion
    }
}
