/*
 * Gives callers a unit of work, repositories bound to it and a sub-estate factory, as a service
 * whose ObjectFactory is supplied through Spring's IObjectFactoryAware hook. ObjectFactory must be
 * set before CreateUnitOfWork is called, since each unit of work is fetched from it by the object
 * name "UnitOfWork". A user session set through UserSession is attached to each unit of work
 * created afterwards. GetSystemIdentityTag opens its own unit of work just to read the system
 * identifier, then discards it.
 */
using log4net;

using Spring.Objects.Factory;

using Evtenia.Management.DomainInfrastructure;
using Evtenia.Management.SubEstates;
using Evtenia.Management.SubEstates.Dali;
using Evtenia.Management.SubEstates.DomainInfrastructure;
using Evtenia.Management.SubEstates.Factories;

namespace Evtenia.Management.Services.SubEstates
{
    public sealed class SubEstatesService : ISubEstatesService, IObjectFactoryAware, IUserSessionAware
    {
        #region Construction/destruction/initialisation
		
        public SubEstatesService()
        {
            // One sub-estate factory is created here and returned by every later SubEstateFactory
            // call.
            subEstateFactory = new SubEstateFactory();

            log.Debug("Initialised the sub-estates service");
        }
 
        #endregion
	
        #region Public-API methods and properties

        /// <summary>
        /// To enable the service to create 'prototype' objects
        /// </summary>
        public IObjectFactory ObjectFactory
        {
            get
            {
                Contract.Ensures(objectFactory != null);

                return objectFactory;
            }
            set
            {
                Contract.Requires(value != null);

                objectFactory = value;
            }
        }

        /// <summary>
        /// Whoever uses UnitOfWork instances to manipulate business objects via
        /// repositories is responsible for connecting amongst other things the
        /// unit of work to a user session.  This is achieved via this property.
        /// </summary>
        public IUserSession UserSession
        {
            get
            {
                return userSession;
            }
            set
            {
                Contract.Requires(value != null);

                userSession = value;
            }
        }

        public ISubEstateFactory SubEstateFactory
        {
            get
            {
                Contract.Assert(subEstateFactory != null);

                return subEstateFactory;
            }
        }

        public IUnitOfWork CreateUnitOfWork()
        {
            // The unit of work comes from the container under the name "UnitOfWork", so its setup
            // is defined there rather than in this class.
            IUnitOfWork result = (IUnitOfWork) ObjectFactory.GetObject("UnitOfWork");

            // When no user session has been set, the unit of work's session holder is left as the
            // container supplied it.
            if (userSession != null)
            {
                result.DatabaseSessionHolder.UserSession = userSession;
            }

            return result;
        }

        public ISubEstateRepository CreateSubEstateRepository(IUnitOfWork unitOfWorkArg)
        {
            Contract.Assert(unitOfWorkArg != null);

            // Each call gives a new repository, which also registers its persister with the given
            // unit of work.
            return new SubEstateRepository(unitOfWorkArg);
        }

        public IGroupRepository CreateGroupRepository(IUnitOfWork unitOfWorkArg)
        {
            Contract.Requires(unitOfWorkArg != null);

            return new GroupRepository(unitOfWorkArg);
        }

        public string GetSystemIdentityTag()
        {
            string result = "";

            IUnitOfWork unitOfWork = CreateUnitOfWork();
            // Reads the identifier through a group DAO on a temporary unit of work's persist
            // session, not through a repository.
            IGroupDao groupDao = new Data.SubEstates.DaoFactory(unitOfWork.DatabaseSessionHolder.PersistSession).CreateGroupDao();
            result = groupDao.GetSystemIdentifier();
            Contract.Assert(result != null);

            // The temporary unit of work is discarded once the identifier has been read.
            unitOfWork.Discard();

            Contract.Ensures(result != null);

            return result;
        }

        #endregion


        private IUserSession userSession = null;

        private IObjectFactory objectFactory = null;
        private readonly ISubEstateFactory subEstateFactory = null;

        private static readonly ILog log = LogManager.GetLogger(typeof(SubEstatesService));
    }
}
