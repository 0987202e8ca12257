/*
 * Converts bootstrap data between the parsed protocol form and the domain BootstrapData, in both
 * directions. Reading clears the domain object and rebuilds one domain command per protocol
 * command. It resolves the target site through a TargetSiteObjectUpdater and the product instance
 * through the current product releases data. A command whose target site or product instance
 * cannot be resolved is logged and left out rather than failing the whole update. Writing walks
 * every domain command, hidden ones included, and replaces the protocol command array with freshly
 * built entries. Addresses are carried as Unc or Custom path elements in both directions.
 */
using System;
using System.Collections.Generic;
using Evtenia.Management.DomainInfrastructure;
using Evtenia.Management.Protocol.Parser;

namespace Evtenia.Management.Sddma
{
    [CLSCompliant(false)]
    public class BootstrapDataObjectUpdater :
        IObjectUpdater<BootstrapData, Evtenia.Management.Protocol.Parser.BootstrapData>
    {
        public BootstrapDataObjectUpdater(IProductReleasesDataRepository productReleasesDataRepository, ILocationRepository locationRepository)
        {
            Contract.Requires(productReleasesDataRepository != null);
            Contract.Requires(locationRepository != null);

            this.productReleasesDataRepository = productReleasesDataRepository;
            // The target-site updater is built once here and shared by every conversion this
            // instance performs.
            this.objectUpdater = new TargetSiteObjectUpdater(locationRepository, false);
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods")]
        public void UpdateObjectFromData(BootstrapData domainObject, Evtenia.Management.Protocol.Parser.BootstrapData data)
        {
            Contract.Requires(domainObject != null);
            Contract.Requires(data != null);
            
            // Product instances are looked up in whatever release data the repository reports as
            // current at call time, after its query mode is switched to ShowAll.
            IProductReleasesData productReleasesData = productReleasesDataRepository.GetCurrent();
            Contract.Assert(productReleasesData != null);
            productReleasesData.QueryMode = QueryMode.ShowAll;
            
            // Clearing first makes the result a full replacement. Because this happens before any
            // conversion, an exception that escapes the loop leaves the domain object holding only
            // the commands added so far.
            domainObject.RemoveAllCommands();
            
            // A missing command array is treated as empty, which leaves the domain object with no
            // commands.
            foreach(Evtenia.Management.Protocol.Parser.BootstrapCommand protocolBootstrapCommand in data.bootstrapCommand ?? new Evtenia.Management.Protocol.Parser.BootstrapCommand[0])
            {
                Contract.Assert(protocolBootstrapCommand != null);
                Contract.Assert(protocolBootstrapCommand.bootstrapper != null);
                Contract.Assert(!String.IsNullOrEmpty(protocolBootstrapCommand.bootstrapper.name));
                
                BootstrapCommand domainBootstrapCommand = new BootstrapCommand();
                
                domainBootstrapCommand.FileName = protocolBootstrapCommand.bootstrapper.name;
                // The CommandLineArguments setter rejects null, so absent arguments become an
                // empty string.
                domainBootstrapCommand.CommandLineArguments = protocolBootstrapCommand.bootstrapper.args ?? String.Empty;

                // Source and Target Site addresses 
                string sourceSiteAddress = String.Empty;
                Contract.Assert(protocolBootstrapCommand.distributionSite.Item != null);
                
                // Item is expected to be either a Unc or a Custom element; both casts run, and the
                // first non-null one supplies the address. Any other type leaves the address empty
                // and trips the assertion below.
                Evtenia.Management.Protocol.Parser.Unc protocolUncDistributionSite = protocolBootstrapCommand.distributionSite.Item as Evtenia.Management.Protocol.Parser.Unc;
                Evtenia.Management.Protocol.Parser.Custom protocolCustomDistributionSite = protocolBootstrapCommand.distributionSite.Item as Evtenia.Management.Protocol.Parser.Custom;
                
                if(protocolUncDistributionSite != null)
                {
                    Contract.Assert(!String.IsNullOrEmpty(protocolUncDistributionSite.uri));
                    
                    sourceSiteAddress = protocolUncDistributionSite.uri;
                }
                else if(protocolCustomDistributionSite != null)
                {
                    Contract.Assert(!String.IsNullOrEmpty(protocolCustomDistributionSite.uri));
                    
                    sourceSiteAddress = protocolCustomDistributionSite.uri;
                }

                Contract.Assert(!String.IsNullOrEmpty(sourceSiteAddress), "Schema in BootstrapData.xsd is ahead of the code.");
                
                domainBootstrapCommand.DistributionSiteAddress = sourceSiteAddress;
                
                string targetSiteAddress = String.Empty;
                Contract.Assert(protocolBootstrapCommand.bootstrapper.Item != null);
                // The bootstrapper element carries its own location in Item, read the same way as
                // the distribution site to give BootstrapperAddress.
                Evtenia.Management.Protocol.Parser.Unc protocolUncTargetSite = protocolBootstrapCommand.bootstrapper.Item as Evtenia.Management.Protocol.Parser.Unc;
                Evtenia.Management.Protocol.Parser.Custom protocolCustomTargetSite = protocolBootstrapCommand.bootstrapper.Item as Evtenia.Management.Protocol.Parser.Custom;
                
                if(protocolUncTargetSite != null)
                {
                    Contract.Assert(!String.IsNullOrEmpty(protocolUncTargetSite.uri));
                    
                    targetSiteAddress = protocolUncTargetSite.uri;
                }
                else if(protocolCustomTargetSite != null)
                {
                    Contract.Assert(!String.IsNullOrEmpty(protocolCustomTargetSite.uri));
                    
                    targetSiteAddress = protocolCustomTargetSite.uri;
                }
                
                Contract.Assert(!String.IsNullOrEmpty(targetSiteAddress), "Schema in BootstrapData.xsd is ahead of the code.");
                
                domainBootstrapCommand.BootstrapperAddress = targetSiteAddress;
                
                // SourceLocation
                Contract.Assert(protocolBootstrapCommand.targetSite != null);
                
                // A scratch TargetSite is filled from the protocol data only to obtain its
                // Location, which becomes the command's SourceLocation.
                TargetSite targetSite = new TargetSite();
                
                try
                {
                    objectUpdater.UpdateObjectFromData(targetSite, protocolBootstrapCommand.targetSite);
                }
                catch (SECException se)
                {
                    log.ErrorFormat("Error when attempting to read target site from bootstrap data. Details: {0}", se);

                    // A target site that cannot be read skips only this command and the loop
                    // carries on with the next one, so the domain object can end up with fewer
                    // commands than the data held.
                    continue;
                }
                
                domainBootstrapCommand.SourceLocation = targetSite.Location;
                
                // Copied as is with no check, matching the unguarded SubscriptionGroup setter;
                // this value later decides visibility in BootstrapData.
                domainBootstrapCommand.SubscriptionGroup = protocolBootstrapCommand.subscriptionGroupId;
                
                // ProductInstance
                string productLine = protocolBootstrapCommand.productInstance.productLine;
                Contract.Assert(!String.IsNullOrEmpty(productLine));
                string productVersion = protocolBootstrapCommand.productInstance.version;
                Contract.Assert(!String.IsNullOrEmpty(productVersion));
                
                // The line and version pair forms a ProductRelease key. A null result means the
                // current release data holds no instance for that pair, and the command is skipped
                // after logging.
                IProductInstance productInstance = productReleasesData.GetProductInstance(new ProductRelease(productLine, productVersion));
                
                if(productInstance == null)
                {
                    log.ErrorFormat("Failed to find the product instance {0}#{1} referenced by the bootstrap data. The bootstrap data or the product releases data may be out-of-date.", productLine, productVersion);
                    
                    continue;
                }
                
                domainBootstrapCommand.ProductInstance = productInstance;
                
                // Only fully populated commands reach this point, so every added command has a
                // source location and a product instance.
                domainObject.AddCommand(domainBootstrapCommand);
            }
        }

        public void UpdateDataFromObject(Evtenia.Management.Protocol.Parser.BootstrapData data, BootstrapData domainObject)
        {
            Contract.Requires(data != null);
            Contract.Requires(domainObject != null);

            // Collected in a list and turned into an array at the end, so data.bootstrapCommand is
            // replaced wholesale; an empty domain object yields an empty array, not null.
            List<Evtenia.Management.Protocol.Parser.BootstrapCommand> bootstrapCommands = new List<Evtenia.Management.Protocol.Parser.BootstrapCommand>();
            
            Contract.Assert(domainObject.Commands != null);
            // Commands rather than VisibleCommands is used, so hidden commands are written out as
            // well.
            foreach(IBootstrapCommand domainBootstrapCommand in domainObject.Commands)
            {
                Contract.Assert(domainBootstrapCommand != null);
                
                Evtenia.Management.Protocol.Parser.BootstrapCommand bootstrapCommand = new Evtenia.Management.Protocol.Parser.BootstrapCommand();
                
                // targetSite
                Contract.Assert(domainBootstrapCommand.SourceLocation != null);

                Evtenia.Management.Protocol.Parser.TargetSite targetSite = new Evtenia.Management.Protocol.Parser.TargetSite();
                // The domain location is wrapped in a temporary TargetSite so the shared
                // target-site updater can write the protocol targetSite element.
                TargetSite tmpTargetSite = new TargetSite(domainBootstrapCommand.SourceLocation);
                objectUpdater.UpdateDataFromObject(targetSite, tmpTargetSite);
                bootstrapCommand.targetSite = targetSite;
                
                // distributionSite
                Evtenia.Management.Protocol.Parser.Path protocolDistributionSite = null;
                // The element type follows the protocol deduced from the address: a Unc address
                // becomes a Unc element and a File address becomes a Custom element, which reading
                // accepts back as a Custom address.
                LocationProtocol sourceSiteProtocol = Location.DeduceProtocolFromAddress(domainBootstrapCommand.DistributionSiteAddress);
                
                if(sourceSiteProtocol == LocationProtocol.Unc)
                {
                    protocolDistributionSite = new Evtenia.Management.Protocol.Parser.Unc();
                }
                else if(sourceSiteProtocol == LocationProtocol.File)
                {
                    protocolDistributionSite = new Evtenia.Management.Protocol.Parser.Custom();
                }
                
                Contract.Assert(protocolDistributionSite != null, "Schema in BootstrapData.xsd is ahead of the code.");
                
                protocolDistributionSite.uri = domainBootstrapCommand.DistributionSiteAddress;
                Contract.Assert(!String.IsNullOrEmpty(protocolDistributionSite.uri));
                
                bootstrapCommand.distributionSite = new Evtenia.Management.Protocol.Parser.DistributionSite();
                bootstrapCommand.distributionSite.Item = protocolDistributionSite;
                
                
                // bootstrapper
                Evtenia.Management.Protocol.Parser.Path protocolTargetSite = null;
                LocationProtocol targetSiteProtocol = Location.DeduceProtocolFromAddress(domainBootstrapCommand.BootstrapperAddress);
                
                if(targetSiteProtocol == LocationProtocol.Unc)
                {
                    protocolTargetSite = new Evtenia.Management.Protocol.Parser.Unc();
                }
                else if(targetSiteProtocol == LocationProtocol.File)
                {
                    protocolTargetSite = new Evtenia.Management.Protocol.Parser.Custom();
                }

                Contract.Assert(protocolTargetSite != null, "Schema in BootstrapData.xsd is ahead of the code.");
                
                protocolTargetSite.uri = domainBootstrapCommand.BootstrapperAddress;
                Contract.Assert(!String.IsNullOrEmpty(protocolTargetSite.uri));
                
                bootstrapCommand.bootstrapper = new Evtenia.Management.Protocol.Parser.Bootstrapper();
                // Arguments may be an empty string here, since the domain side never stores null.
                bootstrapCommand.bootstrapper.args = domainBootstrapCommand.CommandLineArguments;
                bootstrapCommand.bootstrapper.name = domainBootstrapCommand.FileName;
                bootstrapCommand.bootstrapper.Item = protocolTargetSite;
                
                // productInstance
                bootstrapCommand.productInstance = new Evtenia.Management.Protocol.Parser.ProductInstanceSelector();
                // ProductInstance must have been set on every command for its getter's
                // postcondition to hold; the reading path only adds commands that have one.
                bootstrapCommand.productInstance.productLine = domainBootstrapCommand.ProductInstance.Line;
                bootstrapCommand.productInstance.version = domainBootstrapCommand.ProductInstance.Version;

                bootstrapCommand.subscriptionGroupId = domainBootstrapCommand.SubscriptionGroup;

                bootstrapCommands.Add(bootstrapCommand);
            }

            data.bootstrapCommand = bootstrapCommands.ToArray();
        }


        private readonly IProductReleasesDataRepository productReleasesDataRepository;
        
        private readonly TargetSiteObjectUpdater objectUpdater;

        /// <summary>
        /// Shared by all instances and used only to record commands skipped while reading.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(BootstrapDataObjectUpdater));
    }
}
