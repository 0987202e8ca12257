/*
 * COM-visible entry point to this domain. It creates units of work and, for each one, repositories
 * of servers, locations, policies, release catalogues, currency entities and bootstrap data; it
 * also exposes the matching factories plus clock and environment services. Other members apply or
 * reset policies on a server, start an update that returns a monitor, and ensure that defaults
 * exist, such as predefined locations, policies, and the default source and self-update locations.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

using Evtenia.Management.DomainInfrastructure;

namespace Evtenia.Management.Sddma
{
    [ComVisible(true), Guid("a7835468-71b2-4962-99b9-89b38aa77a52")]
    public interface ISddmaService
    {
        /// <summary>
        /// Every Create…Repository method below takes a unit of work, so callers create one here
        /// first and pass the same one to repositories that should share it.
        /// </summary>
        IUnitOfWork CreateUnitOfWork();

        IServerRepository CreateServerRepository(IUnitOfWork unitOfWorkArg);

        ILocationRepository CreateLocationRepository(IUnitOfWork unitOfWorkArg);

        ISubscriptionPolicyRepository CreateSubscriptionPolicyRepository(IUnitOfWork unitOfWorkArg);

        ISubscriptionPolicyFactory  SubscriptionPolicyFactory { get; }

        IUpdatingPolicyRepository  CreateUpdatingPolicyRepository(IUnitOfWork unitOfWorkArg);

        ISchedulePolicyRepository CreateSchedulePolicyRepository(IUnitOfWork unitOfWorkArg);

        ISchedulePolicyFactory SchedulePolicyFactory { get; }

        IGeneralPolicyRepository CreateGeneralPolicyRepository(IUnitOfWork unitOfWorkArg);

        IUpdatingPolicyFactory UpdatingPolicyFactory { get; }

        IUpdateLocationFactory UpdateLocationFactory { get; }

        IProductReleasesDataRepository CreateProductReleasesDataRepository(IUnitOfWork unitOfWorkArg);
        
        ILocationFactory LocationFactory { get; }

        IUpstreamPolicyRepository CreateUpstreamPolicyRepository(IUnitOfWork unitOfWorkArg);

        IUpstreamPolicyFactory UpstreamPolicyFactory { get; }

        IDownstreamPolicyRepository CreateDownstreamPolicyRepository(IUnitOfWork unitOfWorkArg);

        IDownstreamPolicyFactory DownstreamPolicyFactory { get; }        

        IServerSubscriptionPolicyRepository CreateServerSubscriptionPolicyRepository(IUnitOfWork unitOfWorkArg);

        IServerSubscriptionPolicyFactory ServerSubscriptionPolicyFactory { get; }

        ICurrencyEntityRepository CreateCurrencyEntityRepository(IUnitOfWork unitOfWorkArg);

        IClockTicker ClockTicker { get; }

        ISystemEnvironment SystemEnvironment { get; }

        bool IsLocalServerPresent { get; }

        /// <summary>
        /// Applies one policy type to a server; ResetPolicy below takes the same pair of arguments.
        /// </summary>
        void ApplyPolicy(IServer serverArg, PolicyType polTypeArg);

        void ApplyAllPolicies(IServer serverArg);

        void ResetPolicy(IServer serverArg, PolicyType polTypeArg);

        void ResetAllPolicies(IServer serverArg);

        /// <summary>
        /// Returns a monitor object rather than a result, so callers follow the update through it.
        /// </summary>
        IUpdateMonitor UpdateNow(IServer serverArg);

        void EnsureServerHasPredefinedLocations(IServer serverArg);

        void EnsureServerHasPolicies(IServer serverArg);

        void EnsureDefaultSourceLocationExists();
        
        void EnsureSelfUpdateLocationExists();
        
        /// <summary>
        /// Takes no server, unlike EnsureServerHasPredefinedLocations and EnsureServerHasPolicies
        /// above, which each work on one given server.
        /// </summary>
        void EnsureAllServersHaveDefaults();

        /// <summary>
        /// The only member of this interface kept out of COM.
        /// </summary>
        [ComVisible(false)]
        void EnsurePredefinedSubscriptionsAddressIsPublished();

        void EnforceInvariants();

        IBootstrapDataRepository CreateBootstrapDataRepository(IUnitOfWork unitOfWorkArg);
    }
}
