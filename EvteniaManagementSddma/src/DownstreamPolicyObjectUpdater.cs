/*
 * Copies target sites between a DownstreamPolicy and its DownstreamConfiguration data, converting
 * each site with a TargetSiteObjectUpdater. Loading routes each parsed site by its ID: the
 * self-update ID goes to SelfUpdateTarget, DEFAULT is logged and dropped, and every other ID is
 * added as a target. Saving skips sites whose location is the default target, so the default is
 * implicit in the data and is rebuilt from the location repository on load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using log4net;
using Evtenia.Management.DomainInfrastructure;
using Evtenia.Management.Protocol.Parser;

namespace Evtenia.Management.Sddma
{
    [CLSCompliant(false)]
    public class DownstreamPolicyObjectUpdater : IObjectUpdater<DownstreamPolicy, DownstreamConfiguration>
    {
        public DownstreamPolicyObjectUpdater(ILocationRepository locationRepository)
        {
            Contract.Requires(locationRepository != null);
            
            objectUpdater = new TargetSiteObjectUpdater(locationRepository, true);
            // The repository is kept because loading looks up the default target's location again.
            this.locationRepository = locationRepository;
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods")]
        public void UpdateObjectFromData(DownstreamPolicy domainObject, DownstreamConfiguration data)
        {
            Contract.Requires(domainObject != null);
            Contract.Requires(data != null);
            
            // Remove all prior targets.
            domainObject.RemoveAllTargets();

            // Next add all the targets.
            foreach(Protocol.Parser.TargetSite targetSite in data.targetSite ?? new Protocol.Parser.TargetSite[0])
            {
                Contract.Assert(targetSite != null);
                
                var tempTarget = new Sddma.TargetSite();
                // Each parsed site is converted into a fresh TargetSite before it is routed.
                objectUpdater.UpdateObjectFromData(tempTarget, targetSite);
                
                if(tempTarget.SiteId == "{EED3C370-5863-426d-BBE9-A392D1821FA0}")
                {
                    // RemoveAllTargets does not touch the self-update target, so if the data has
                    // no self-update site, the previous one stays.
                    domainObject.SelfUpdateTarget = tempTarget;
                }
                else if(tempTarget.SiteId == "DEFAULT")
                {
                    // We really should not have found a default target site in the downstream policy object
                    log.ErrorFormat("Unexpectedly found a target site with the reserved site id '{0}' in the downstream policy XML. This will not be added to the object.", tempTarget.SiteId);
                }
                else
                {
                    // AddTarget throws on an invalid site; targets already added in this loop stay
                    // in the policy.
                    domainObject.AddTarget(tempTarget);
                }
            }

            // Update the default target site with regard to possible port changes.
            ILocation localDefaultTarget = locationRepository.GetByAddress(domainObject.DefaultTarget.Location.Address);
            Contract.Assert(localDefaultTarget != null);
            // The repository's stored location for the current default address replaces the
            // default, so port changes come from the repository rather than the data; the setter
            // moves the publisher tag.
            domainObject.DefaultTarget = new TargetSite(localDefaultTarget);
        }

        public void UpdateDataFromObject(DownstreamConfiguration data, DownstreamPolicy domainObject)
        {
            Contract.Requires(data != null);
            Contract.Requires(domainObject != null);
            
            List<Protocol.Parser.TargetSite> sites = new List<Protocol.Parser.TargetSite>();

            // First add all the targets.
            Contract.Assert(domainObject.Targets != null);
            // The emitted order follows Targets. On a non-local server the self-update entry
            // shares the default location, so it is skipped as well.
            foreach(ILocationSpecification target in domainObject.Targets)
            {
                // The default target is implicit, so we're not adding it to the data object.
                Contract.Assert(target != null);
                Contract.Assert(target.Location != null);
                
                if(target.Location.IsDefaultTarget)
                {
                    continue;
                }
                
                Protocol.Parser.TargetSite tempTarget = new Protocol.Parser.TargetSite();
                objectUpdater.UpdateDataFromObject(tempTarget, target);
                
                if(tempTarget.id == "DEFAULT")
                {
                    // We really should not have found a default target site in the downstream policy object
                    log.ErrorFormat("Unexpectedly found a target with the site id '{0}' in the downstream policy object. This will not be emitted to the XML.", tempTarget.id);
                }
                else
                {
                    // Remember to not add null target sites.
                    Contract.Assert(tempTarget.Item != null);
                    sites.Add(tempTarget);
                }
            }

            // Replaces any earlier array; with only the default present, the result is an empty
            // array rather than null.
            data.targetSite = sites.ToArray();
        }

        private readonly TargetSiteObjectUpdater objectUpdater;
        private readonly ILocationRepository locationRepository;
        
        private static readonly ILog log = LogManager.GetLogger(typeof(DownstreamPolicyObjectUpdater));
    }
}
