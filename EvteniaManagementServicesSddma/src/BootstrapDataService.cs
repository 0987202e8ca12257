/*
 * Rebuilds the stored bootstrap command list from the status that each server last reported.
 * RefreshData holds a lock while it clears the current BootstrapData commands, runs
 * UpdateBootstrapData for every server, and commits one unit of work. For each server,
 * UpdateBootstrapData parses the status XML and skips the server if any reported policy comparison
 * fails. Otherwise it turns each distribution that has a site into a protocol BootstrapCommand
 * with a subscription group, product instance and target site. Those commands are converted to
 * domain commands by BootstrapDataObjectUpdater and merged into the shared BootstrapData,
 * replacing equal ones.
 */
using System;
using System.Collections.Generic;
using Evtenia.Management.DomainInfrastructure;
using Evtenia.Management.Protocol;
using Evtenia.Management.Protocol.Parser;
using Evtenia.Management.Sddma;
using log4net;
using BootstrapCommand = Evtenia.Management.Protocol.Parser.BootstrapCommand;
using TargetSite = Evtenia.Management.Protocol.Parser.TargetSite;

namespace Evtenia.Management.Services.Sddma
{
    internal sealed class BootstrapDataService : IBootstrapDataService
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(BootstrapDataService));
        private readonly SddmaScribe<status> statusScribe;
        private ISddmaService service;
        /// <summary>
        /// Every refresh reads this to create its units of work and repositories, so it must be
        /// assigned before RefreshData runs.
        /// </summary>
        internal ISddmaService Service { get { return service; } set { service = value; } }
        /// <summary>
        /// Serializes RefreshData calls on this instance so that two refreshes cannot interleave
        /// their clearing and rebuilding of the commands.
        /// </summary>
        private readonly object locker = new object();

        public BootstrapDataService()
        {
            statusScribe = new SddmaScribe<status>(System.Text.Encoding.Unicode);
        }

        /// <summary>Updates the bootstrap data, given the data and the status of the server last sent to us.</summary>
        private void UpdateBootstrapData(IBootstrapData bootstrapData, IServer server)
        {
            Contract.Requires(bootstrapData != null);
            Contract.Requires(server != null);
            // The update manager status is the status's product block (Item); a status without
            // one makes the whole refresh throw before anything is committed.
            status tmp = statusScribe.FromXml(server.Status.Xml);
            Contract.Assert(tmp != null);
            // The status's Item must be an update manager status; its distribution groups drive
            // the commands built below.
            UpdateManagerStatus umStatus = tmp.Item as UpdateManagerStatus;
            if (umStatus == null)
            {
                throw new InvalidOperationException(string.Format("The persisted status XML for the server with the identity tag {0} is invalid", server.IdentityTag));
            }
            Contract.Assert(Service != null);
            Contract.Assert(server != null);
            // This second unit of work only supplies the policies, product data and location
            // lookups used to build commands; the commands themselves are written into
            // bootstrapData, which belongs to the caller's unit of work.
            IUnitOfWork localWork = Service.CreateUnitOfWork();
            Contract.Assert(localWork != null);
            ILocationRepository localLocationRepository = Service.CreateLocationRepository(localWork);
            Contract.Assert(localLocationRepository != null);
            IDownstreamPolicyRepository localServerDownstreamPolicyRepository = Service.CreateDownstreamPolicyRepository(localWork);
            Contract.Assert(localServerDownstreamPolicyRepository != null);
            // Both policies are looked up for this server and must exist; their revision ids are
            // what the compliance check below compares against.
            IDownstreamPolicy downstreamPolicy = localServerDownstreamPolicyRepository.GetByServer(server);
            Contract.Assert(downstreamPolicy != null);
            IProductReleasesDataRepository localProductReleasesDataRepository = Service.CreateProductReleasesDataRepository(localWork);
            Contract.Assert(localProductReleasesDataRepository != null);
            IProductReleasesData productReleasesData = localProductReleasesDataRepository.GetCurrent();
            Contract.Assert(productReleasesData != null);
            productReleasesData.QueryMode = QueryMode.ShowAll;
            IServerSubscriptionPolicyRepository serverSubscriptionPolicyRepository = Service.CreateServerSubscriptionPolicyRepository(localWork);
            Contract.Assert(serverSubscriptionPolicyRepository != null);
            IServerSubscriptionPolicy serverSubscriptionPolicy = serverSubscriptionPolicyRepository.GetByServer(server);
            Contract.Assert(serverSubscriptionPolicy != null);
            // A null CompRes array counts as compliant and lets processing continue.
            foreach (CompRes compRes in (tmp.CompRes ?? new CompRes[0]))
            {
                // A single failing comparison skips this server: a result that is present and not
                // Same, an empty revision, or a subscription or downstream revision that differs
                // from the server's current policy. Entries of other policy types pass when their
                // result is Same or not specified and their revision is non-empty.
                if ((compRes.ResSpecified && compRes.Res != ComparisonResult.Same) ||
                    string.IsNullOrEmpty(compRes.RevID) ||
                    (compRes.policyType == (int)PolicyType.UpdateManagerSubscription && compRes.RevID != serverSubscriptionPolicy.RevisionId) ||
                    (compRes.policyType == (int)PolicyType.UpdateManagerDownstream && compRes.RevID != downstreamPolicy.RevisionId))
                {
                    log.Warn("Not processing bootstrap data as either the server subscription policy or the downstream policy is not compliant.");
                    // Only this method's own unit of work is discarded; commands already merged
                    // into bootstrapData for earlier servers stay, and this server contributes
                    // none.
                    localWork.Discard();
                    return;
                }
            }
            Contract.Assert(umStatus != null);
            var commands = new List<BootstrapCommand>();
            // Null group or distribution arrays are treated as empty and give no commands.
            foreach (DistributionGroupStatus distGrp in (umStatus.distributionGroup ?? new DistributionGroupStatus[0]))
            {
                Contract.Assert(distGrp != null);
                foreach (DistributionStatus dist in (distGrp.distribution ?? new DistributionStatus[0]))
                {
                    Contract.Assert(dist != null);
                    if (dist.distributionSite == null)
                    {
                        // A distribution site wasn't specified for the distribution.
                        continue;
                    }
                    var cmd = new BootstrapCommand();
                    cmd.bootstrapper = new Bootstrapper();
                    // Every command gets the same bootstrapper file name and empty arguments; only
                    // the bootstrapper's Item, copied from the distribution site, varies.
                    cmd.bootstrapper.name = "setup.exe";
                    cmd.bootstrapper.args = string.Empty;
                    cmd.bootstrapper.Item = dist.distributionSite.Item;
                    cmd.distributionSite = dist.distributionSite;
                    cmd.productInstance = new ProductInstanceSelector();
                    // Stays null until one of the subscription matches below assigns a group id.
                    cmd.subscriptionGroupId = null;
                    // Associate the server-block distribution with the correct subscription.
                    bool found = false;
                    // Matching is tried in order: the management application subscription first,
                    // then the update manager subscription, then the subscriptions of the server's
                    // distributions. The first branch that matches decides the group id, product
                    // instance and target.
                    if (serverSubscriptionPolicy.IsManagementApplicationSubscriptionAvailable &&
                        dist.subscriptionId == serverSubscriptionPolicy.ManagementApplicationSubscription.ProductReleaseId)
                    {
                        cmd.subscriptionGroupId = "EvteniaMA";
                        IProductInstance prodInst = productReleasesData.GetProductInstance(serverSubscriptionPolicy.ManagementApplicationSubscription);
                        if (prodInst == null)
                        {
                            log.WarnFormat("Not processing bootstrap information for subscription group {0} as the product instance for it is missing from the product release data.", cmd.subscriptionGroupId);
                            // This continue moves to the next distribution, and the half-built
                            // command is dropped because it is never added.
                            continue;
                        }
                        cmd.productInstance.productLine = prodInst.Line;
                        cmd.productInstance.version = prodInst.Version;
                        ILocationSpecification target = null;
                        // A local server gets the downstream policy's self-update target, and any
                        // other server gets its default target.
                        if (server.IsLocal)
                        {
                            target = downstreamPolicy.SelfUpdateTarget;
                        }
                        else
                        {
                            target = downstreamPolicy.DefaultTarget;
                        }
                        Contract.Assert(target != null);
                        var targetSite = new TargetSite();
                        // UNC locations become Unc items and file locations become Custom items;
                        // the per-distribution branch below repeats the same mapping.
                        if (target.Location.Protocol == LocationProtocol.Unc)
                        {
                            var path = new Unc();
                            path.uri = target.Location.Address;
                            targetSite.Item = path;
                        }
                        else if (target.Location.Protocol == LocationProtocol.File)
                        {
                            var path = new Custom();
                            path.uri = target.Location.Address;
                            targetSite.Item = path;
                        }
                        else
                        {
                            Contract.Assert(false, "Schema is ahead of code.");
                        }
                        // The site id comes from the chosen location specification, not from the
                        // distribution site reported in the status.
                        targetSite.id = target.SiteId;
                        cmd.targetSite = targetSite;
                        found = true;
                    }
                    else if (serverSubscriptionPolicy.IsUpdateManagerSubscriptionAvailable &&
                        dist.subscriptionId == serverSubscriptionPolicy.UpdateManagerSubscription.ProductReleaseId)
                    {
                        cmd.subscriptionGroupId = "EvteniaSUM";
                        IProductInstance prodInst = productReleasesData.GetProductInstance(serverSubscriptionPolicy.UpdateManagerSubscription);
                        if (prodInst == null)
                        {
                            log.WarnFormat("Not processing bootstrap information for subscription group {0} as the product instance for it is missing from the product release data.", cmd.subscriptionGroupId);
                            continue;
                        }
                        cmd.productInstance.productLine = prodInst.Line;
                        cmd.productInstance.version = prodInst.Version;
                        // The update manager group uses the default target whatever IsLocal says,
                        // and only a UNC location is expected for it.
                        ILocationSpecification target = downstreamPolicy.DefaultTarget;
                        var targetSite = new TargetSite();
                        Contract.Assert(target.Location.Protocol == LocationProtocol.Unc, "Schema is ahead of code.");
                        var path = new Unc();
                        path.uri = target.Location.Address;
                        targetSite.Item = path;
                        targetSite.id = target.SiteId;
                        cmd.targetSite = targetSite;
                        found = true;
                    }
                    else
                    {
                        Contract.Assert(serverSubscriptionPolicy.Distributions != null);
                        foreach (IDistribution distribution in serverSubscriptionPolicy.Distributions)
                        {
                            Contract.Assert(distribution != null);
                            Contract.Assert(distribution.SubscriptionPolicy != null);
                            // Distributions are first matched to the status group by id, and then
                            // their subscriptions are matched to the status distribution's
                            // subscription id.
                            if (distribution.DistributionId != distGrp.id) continue;
                            foreach (IProductRelease subscription in distribution.SubscriptionPolicy.Subscriptions)
                            {
                                Contract.Assert(subscription != null);
                                if (subscription.ProductReleaseId == dist.subscriptionId)
                                {
                                    IProductInstance prodInst = productReleasesData.GetProductInstance(subscription);
                                    if (prodInst == null)
                                    {
                                        log.WarnFormat("Not processing bootstrap information for subscription group {0} as the product instance for it is missing from the product release data.", distribution.SubscriptionPolicy.IdentityTag);
                                        // This continue only moves on to the next subscription of
                                        // the same policy, so found stays false unless a later
                                        // subscription matches.
                                        continue;
                                    }
                                    cmd.productInstance.productLine = prodInst.Line;
                                    cmd.productInstance.version = prodInst.Version;
                                    cmd.subscriptionGroupId = distribution.SubscriptionPolicy.IdentityTag;
                                    ILocationSpecification target = distribution.TargetSite;
                                    var targetSite = new TargetSite();
                                    if (target.Location.Protocol == LocationProtocol.Unc)
                                    {
                                        var path = new Unc();
                                        path.uri = target.Location.Address;
                                        targetSite.Item = path;
                                    }
                                    else if (target.Location.Protocol == LocationProtocol.File)
                                    {
                                        var path = new Custom();
                                        path.uri = target.Location.Address;
                                        targetSite.Item = path;
                                    }
                                    else
                                    {
                                        Contract.Assert(false, "Schema is ahead of code.");
                                    }
                                    targetSite.id = target.SiteId;
                                    cmd.targetSite = targetSite;
                                    found = true;
                                    // The break leaves only the subscription loop. The
                                    // distribution loop keeps running, so a later distribution
                                    // with the same id and a matching subscription overwrites the
                                    // command's fields.
                                    break;
                                }
                            }
                        }
                    }
                    // A distribution that matched no subscription produces no command.
                    if (!found) continue;
                    commands.Add(cmd);
                }
            }
            var tmpData = new Evtenia.Management.Sddma.BootstrapData();
            var newData = new Protocol.Parser.BootstrapData();
            // Use the object updater to automatically build the environment commands.
            newData.bootstrapCommand = commands.ToArray();
            var updater = new BootstrapDataObjectUpdater(localProductReleasesDataRepository, localLocationRepository);
            // tmpData is a temporary domain object; it only serves to turn the protocol commands
            // into IBootstrapCommand instances, using this method's repositories.
            updater.UpdateObjectFromData(tmpData, newData);
            var currentBootstrapCommands = new List<IBootstrapCommand>();
            // The existing commands are copied into a list so that they can be filtered and
            // extended before the collection is rebuilt.
            Contract.Assert(bootstrapData.Commands != null);
            foreach (IBootstrapCommand current in bootstrapData.Commands)
            {
                Contract.Assert(current != null);
                currentBootstrapCommands.Add(current);
            }
            // We will now merge the commands determined by the most recent status into the current commands from the existing
            // bootstrap data. For this, we need to be able to detect which of the current commands (currentBootstrapCommands)
            // matches new bootstrap commands (newBootstrapCommands) deserialized from the most recent statuses.
            var newBootstrapCommands = new List<IBootstrapCommand>();
            Contract.Assert(tmpData.Commands != null);
            foreach (IBootstrapCommand current in tmpData.Commands)
            {
                Contract.Assert(current != null);
                newBootstrapCommands.Add(current);
            }
            // Remove all the current bootstrap commands that match the new bootstrap commands from the current command list.
            currentBootstrapCommands.RemoveAll(delegate(IBootstrapCommand existingCommand)
              {
                  return newBootstrapCommands.Exists(delegate(IBootstrapCommand newCommand)
                  {
                      // Only these four properties are compared, so an old and a new command that
                      // agree on them count as the same even if they differ in anything else.
                      return existingCommand.BootstrapperAddress == newCommand.BootstrapperAddress &&
                      existingCommand.FileName == newCommand.FileName &&
                      existingCommand.CommandLineArguments == newCommand.CommandLineArguments &&
                      existingCommand.SourceLocation.HasSameAddress(newCommand.SourceLocation);
                  });
              });
            // Old commands without a match stay ahead of the new ones. For example, old [A, B] and
            // new [B2, C], where B2 equals B by the test above, give [A, B2, C].
            currentBootstrapCommands.AddRange(newBootstrapCommands);
            // Emptying the collection and adding every command again rebuilds it in the merged
            // order.
            bootstrapData.RemoveAllCommands();
            foreach (IBootstrapCommand command in currentBootstrapCommands)
            {
                Contract.Assert(command != null);
                bootstrapData.AddCommand(command);
            }
        }

        /// <summary>Queries the persisted statuses for the servers and recalculates the bootstrap data.</summary>
        public void RefreshData()
        {
            lock (locker)
            {
                Contract.Assert(Service != null);
                IUnitOfWork localWork = Service.CreateUnitOfWork();
                Contract.Assert(localWork != null);
                IServerRepository serverRepository = Service.CreateServerRepository(localWork);
                Contract.Assert(serverRepository != null);
                IBootstrapDataRepository bootstrapDataRepository = Service.CreateBootstrapDataRepository(localWork);
                Contract.Assert(bootstrapDataRepository != null);
                // GetLatest returns the stored object, or a new empty one registered as new with
                // this unit of work.
                IBootstrapData bootstrapData = bootstrapDataRepository.GetLatest();
                Contract.Assert(bootstrapData != null);
                // Clearing first means the result holds only commands from the current statuses;
                // because each server's merge replaces equal commands, two servers that yield the
                // same command leave a single copy.
                bootstrapData.RemoveAllCommands();
                foreach (IServer server in serverRepository.GetAll())
                {
                    UpdateBootstrapData(bootstrapData, server);
                }
                // The commit runs only after every server is processed, so an exception from any
                // server leaves this unit of work uncommitted.
                localWork.Commit();
            }
        }
    }
}
