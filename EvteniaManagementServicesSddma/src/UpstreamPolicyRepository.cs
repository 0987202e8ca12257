/*
 * Loads and tracks upstream policies through a shared unit of work. The constructor builds server
 * and location repositories from the service, feeds them to an assembler, opens a DAO on the unit
 * of work's persist session, and registers a persister that receives the same assembler and DAO.
 * Add, Delete and Discard only mark objects in the unit of work. The getters check the identity
 * map first, and on a miss they load a DTO, assemble a domain object and register it as clean.
 * GetByServer falls back to a new default policy when a name lookup throws
 * ObjectNotFoundException.
 */
using Evtenia.Management.Common.Dali;
using Evtenia.Management.Dali;
using Evtenia.Management.DomainInfrastructure;
using Evtenia.Management.Sddma;
using Evtenia.Management.Data.Common.Dali;
using log4net;

namespace Evtenia.Management.Services.Sddma {

    internal sealed class UpstreamPolicyRepository : IUpstreamPolicyRepository {
        /// <summary>
        /// Integer form of the upstream policy type, passed to FetchByTypeAndName so that a name
        /// lookup only matches policies of this type.
        /// </summary>
        private const int UpstreamPolicyType = (int)PolicyType.UpdateManagerUpstream;

        /// <summary>
        /// Shared by every member: the getters read and fill its identity map, and the mutators
        /// only register objects with it.
        /// </summary>
        private IUnitOfWork unitOfWork;
        private static readonly ILog log = LogManager.GetLogger( typeof( UpstreamPolicyRepository ) );

        private readonly IComputerBasedPolicyDao dao;
        private readonly IUpstreamPolicyAssembler assembler;
        private readonly IServerRepository serverRepository;

        public UpstreamPolicyRepository( IUnitOfWork unitOfWork, ISddmaService service ) {
            Contract.Requires( unitOfWork != null );
            Contract.Requires( service != null );
            this.unitOfWork = unitOfWork;

            serverRepository = service.CreateServerRepository( unitOfWork );
            ILocationRepository locationRepository = service.CreateLocationRepository( unitOfWork );

            assembler = new UpstreamPolicyAssembler( serverRepository, locationRepository );

            // The DAO works on the unit of work's persist session, and the same instance goes to
            // the persister, so reads and persisted changes use one session.
            TDaoFactory< IComputerBasedPolicyDao > daoFactory = new TDaoFactory< IComputerBasedPolicyDao >( this.unitOfWork.DatabaseSessionHolder.PersistSession );
            dao = daoFactory.Create();
            Contract.Assert( dao != null );

            // register our one and only persister
            this.unitOfWork.TypePersistenceRegistrar.RegisterPersister( new UpstreamPolicyPersister( assembler, dao, service ) );
        }

        #region IUpstreamPolicyRepository Members

        public void Add( IUpstreamPolicy obj ) {
            Contract.Requires( obj != null );

            unitOfWork.RegisterNew( obj );
        }

        public void Delete( IUpstreamPolicy obj ) {
            Contract.Requires( obj != null );

            unitOfWork.RegisterDeleted( obj );
        }

        public void Discard( IUpstreamPolicy obj ) {
            Contract.Requires( obj != null );

            unitOfWork.Unregister( obj );
        }

        /// <summary>
        /// An identity map hit returns the cached instance, so one id always maps to one object
        /// within this unit of work. A loaded object is registered clean so that the next GetById
        /// for the same id hits the map.
        /// </summary>
        public IUpstreamPolicy GetById( int id ) {
            // check if in identity map
            if ( unitOfWork.IdentityMap.Contains< UpstreamPolicy >( id ) ) {
                UpstreamPolicy policy = unitOfWork.IdentityMap.Find< UpstreamPolicy >( id );
                Contract.Ensures( policy != null );
                return policy;
            }

            // not in identity map, retrieve from DB
            IComputerBasedPolicyDto dto = dao.GetById( id );
            Contract.Assert( dto != null );

            UpstreamPolicy pol = assembler.CreateDomainObject( dto );
            Contract.Assert( pol != null );

            // register the new object as clean
            unitOfWork.RegisterClean( pol );

            Contract.Ensures( pol != null );
            return pol;
        }

        public IUpstreamPolicy GetByName( string policyName ) {
            Contract.Assert( !string.IsNullOrEmpty( policyName ) );

            // Linear scan of every cached UpstreamPolicy by exact Name; if the map already holds a
            // policy named "A", GetByName("A") returns it without touching the DAO.
            foreach ( IUpstreamPolicy pol in unitOfWork.IdentityMap.FindAll< UpstreamPolicy >() ) {
                Contract.Assert( pol != null );
                // return if found
                if ( pol.Name == policyName )
                    return pol;
            }

            // not in identity map, fetch from DB
            IComputerBasedPolicyDto dto = dao.FetchByTypeAndName( UpstreamPolicyType, policyName );
            Contract.Assert( dto != null );

            UpstreamPolicy pol2 = assembler.CreateDomainObject( dto );
            Contract.Assert( pol2 != null );

            unitOfWork.RegisterClean( pol2 );

            Contract.Ensures( pol2 != null );
            return pol2;
        }

        /// <summary>
        /// Same pattern as GetByName but matches IdentityTag; the fetch passes no policy type,
        /// unlike the name lookup.
        /// </summary>
        public IUpstreamPolicy GetByIdentityTag( string identityTag ) {
            Contract.Assert( !string.IsNullOrEmpty( identityTag ) );

            foreach ( IUpstreamPolicy pol in unitOfWork.IdentityMap.FindAll< UpstreamPolicy >() ) {
                Contract.Assert( pol != null );
                // return if found
                if ( pol.IdentityTag == identityTag )
                    return pol;
            }

            // not in identity map, fetch from DB
            IComputerBasedPolicyDto dto = dao.FetchByIdentityTag( identityTag );
            Contract.Assert( dto != null );

            UpstreamPolicy pol2 = assembler.CreateDomainObject( dto );
            Contract.Assert( pol2 != null );

            unitOfWork.RegisterClean( pol2 );

            Contract.Ensures( pol2 != null );
            return pol2;
        }
        #endregion

        #region IServerPolicyRepository<IUpstreamPolicy> Members

        public IUpstreamPolicy GetByServer( IServer server ) {
            Contract.Requires( server != null );
            Contract.Requires( !string.IsNullOrEmpty( server.IdentityTag ) );

            IUpstreamPolicy policy = null;
            try {
                // The server's identity tag is used as the policy name, so this goes through
                // GetByName, not GetByIdentityTag.
                policy = GetByName( server.IdentityTag );
            } catch ( ObjectNotFoundException ) {
                log.WarnFormat( "GetByName for {0} didn't work. Returning default policy.", server.IdentityTag );
                // The default is built from the server and registered as new, so the unit of work
                // tracks it as an object still to be persisted, and callers get a policy instead
                // of the exception.
                policy = UpstreamPolicy.CreateDefault( server );
                Contract.Assert( policy != null );
                unitOfWork.RegisterNew( policy );
            }
            Contract.Assert( policy != null );
            return policy;
        }
        #endregion
    }
}
