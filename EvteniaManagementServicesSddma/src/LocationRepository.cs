using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using log4net;
using Evtenia.Management.DomainInfrastructure;
using Evtenia.Management.Sddma.Dali;

namespace Evtenia.Management.Services.Sddma
{
    /// <summary>
    /// Repository over locations; every loaded object goes through the unit of work's identity map,
    /// so a given id yields the same instance for the life of that unit of work.
    /// </summary>
    internal sealed class LocationRepository : Management.Sddma.ILocationRepository
    {
        /// <summary>
        /// unitOfWork
        /// </summary>
        private IUnitOfWork unitOfWork;

        /// <summary>
        /// Data access object
        /// </summary>
        private readonly Management.Sddma.Dali.ILocationDao dao;

        /// <summary>
        /// Used to convert data into domain objects and back
        /// </summary>
        private readonly ILocationAssembler assembler;

        #region Predicates

        /// <summary>
        /// Combines two filters; the second is evaluated only when the first is false.
        /// </summary>
        private static Predicate<Management.Sddma.ILocation> Or(Predicate<Management.Sddma.ILocation> first, Predicate<Management.Sddma.ILocation> second)
        {
            return delegate(Management.Sddma.ILocation match)
            {
                return first(match) || second(match);
            };
        }
        /// <summary>
        /// Combines two filters; the second is evaluated only when the first is true.
        /// </summary>
        private static Predicate<Management.Sddma.ILocation> And(Predicate<Management.Sddma.ILocation> first, Predicate<Management.Sddma.ILocation> second)
        {
            return delegate(Management.Sddma.ILocation match)
            {
                return first(match) && second(match);
            };
        }

        private static Predicate<Management.Sddma.ILocation> LocationIsAShare
        {
            get
            {
                return delegate(Management.Sddma.ILocation match)
                {
                    return match.Protocol == Management.Sddma.LocationProtocol.Unc;
                };
            }
        }
        private static Predicate<Management.Sddma.ILocation> LocationIsALocalDirectory
        {
            get
            {
                return delegate(Management.Sddma.ILocation match)
                {
                    return match.Protocol == Management.Sddma.LocationProtocol.File;
                };
            }
        }
        private static Predicate<Management.Sddma.ILocation> LocationHasTheAddress(string address)
        {
            return delegate(Management.Sddma.ILocation match)
            {
                return Management.Sddma.Location.AreSameAddress(match.Address, address);
            };
        }
        /// <summary>
        /// A location counts as unowned when its publisher tag is null or empty, so an empty tag
        /// and a missing tag are treated alike.
        /// </summary>
        private static Predicate<Management.Sddma.ILocation> LocationIsNotOwned
        {
            get
            {
                return delegate(Management.Sddma.ILocation match)
                {
                    return string.IsNullOrEmpty(match.PublisherIdentityTag);
                };
            }
        }
        private static Predicate<Management.Sddma.ILocation> LocationIsOwnedByAPublisher
        {
            get
            {
                return delegate(Management.Sddma.ILocation match)
                {
                    return !string.IsNullOrEmpty(match.PublisherIdentityTag);
                };
            }
        }
        /// <summary>
        /// Filter that accepts every location.
        /// </summary>
        private static Predicate<Management.Sddma.ILocation> MatchAll
        {
            get
            {
                return delegate(Management.Sddma.ILocation match)
                {
                    return true;
                };
            }
        }

        #endregion

        #region Helper routines

        /// <summary>
        /// Converts a location to an ILocation
        /// </summary>
        private static readonly Converter<Management.Sddma.Location, Management.Sddma.ILocation> locationToILocation =
            delegate(Management.Sddma.Location location) { return location; };

        #endregion

        /// <summary>
        /// Logger, for use in this class only.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(LocationRepository));

        /// <summary>
        /// Constructs a LocationRepository.
        /// </summary>
        public LocationRepository(IUnitOfWork unitOfWork, Management.IClockTicker ticker)
        {
            // A null unit of work is rejected because the persister must be registered with it
            // below.
            Contract.Requires(!(unitOfWork == null));

            // Set up the unit of work
            this.unitOfWork = unitOfWork;

            // Set up our private helper objects
            Management.Sddma.Dali.IDaoFactory myDaoFactory = new Management.Data.Sddma.DaoFactory(this.unitOfWork.DatabaseSessionHolder.PersistSession);

            // The DAO is taken from a factory bound to the unit of work's persist session, so
            // queries share that session.
            this.dao = myDaoFactory.LocationDao;
            this.assembler = new LocationAssembler();

            // Set up the Location persister and inform the UoW about it
            Management.DomainInfrastructure.IDomainObjectPersister locationPersister = new LocationPersister(assembler, dao, ticker);
            // Registering the persister lets the unit of work store and delete locations on
            // commit; without it, Add and Delete would have nothing to act on.
            this.unitOfWork.TypePersistenceRegistrar.RegisterPersister(locationPersister);

            Contract.Ensures(!(dao == null));
            Contract.Ensures(!(assembler == null));
        }

        /// <summary>
        /// Variant that takes the DAO and assembler from the caller instead of building them from
        /// the session.
        /// </summary>
        internal LocationRepository(IUnitOfWork unitOfWork, Management.Sddma.Dali.ILocationDao dao,
            ILocationAssembler assembler, Management.IClockTicker ticker)
        {
            Contract.Requires(!(unitOfWork == null));
            Contract.Requires(!(dao == null));
            Contract.Requires(!(assembler == null));

            this.unitOfWork = unitOfWork;
            this.dao = dao;
            this.assembler = assembler;

            // Set up the Location persister and inform the UoW about it
            Management.DomainInfrastructure.IDomainObjectPersister locationPersister = new LocationPersister(assembler, dao, ticker);
            this.unitOfWork.TypePersistenceRegistrar.RegisterPersister(locationPersister);
        }

        /// <summary>
        /// Add this object to the objects that need to be stored to the database at next commit
        /// </summary>
        public void Add(Management.Sddma.ILocation obj)
        {
            Contract.Requires(!(obj == null));
            // Nothing is written here; the insert happens when the unit of work commits.
            unitOfWork.RegisterNew(obj);
        }

        /// <summary>
        /// Informs the repository that this object is to be deleted when changes are commited.
        /// </summary>
        public void Delete(Management.Sddma.ILocation obj)
        {
            Contract.Requires(!(obj == null));
            // The delete is deferred until the unit of work commits.
            unitOfWork.RegisterDeleted(obj);
        }

        /// <summary>
        /// Informs the repository that this object is no longer needed. Changes made to it will be discarded.
        /// </summary>
        public void Discard(Management.Sddma.ILocation obj)
        {
            Contract.Requires(!(obj == null));
            // Removes the object from the unit of work, so its pending changes are not written.
            unitOfWork.Unregister(obj);
        }

        /// <summary>
        /// Returns an object given the identification number.
        /// </summary>
        public Management.Sddma.ILocation GetById(int id)
        {
            Management.Sddma.Location result;

            // An instance already in the identity map is returned as is, so unsaved edits in this
            // unit of work stay visible and no second copy is made.
            if (unitOfWork.IdentityMap.Contains<Management.Sddma.Location>(id))
            {
                result = unitOfWork.IdentityMap.Find<Management.Sddma.Location>(id);
            }
            else
            {
                Management.Sddma.Dali.ILocationDto dto = dao.GetById(id);
                Evtenia.Management.Contract.Assert(!(dto == null));

                result = assembler.CreateDomainObject(dto);
                Evtenia.Management.Contract.Assert(!(result == null));

                // Registered as clean so later changes to it are tracked and the next lookup by
                // this id hits the identity map.
                unitOfWork.RegisterClean(result);
            }

            Contract.Ensures(!(result == null));
            return result;
        }

        /// <summary>
        /// Returns all Locations that use the publisher with the given name.
        /// If an object is already available in the current session, it will be returned instead.
        /// </summary>
        public IEnumerable GetByPublisherIdentityTag(string publisherIdentityTag)
        {
            Management.Sddma.Dali.ILocationDto dto;

            // An empty tag would select unowned locations, which GetByOwnership handles instead.
            Contract.Assert(!string.IsNullOrEmpty(publisherIdentityTag));

            // Enumerator to fetch DTOs from the database.
            IEnumerator<Management.Sddma.Dali.ILocationDto> enumerator =
                dao.GetByPublisherIdentityTag(publisherIdentityTag).GetEnumerator();

            while (enumerator.MoveNext())
            {
                dto = enumerator.Current;
                Contract.Assert(!(dto == null));

                // Per row, a cached instance takes precedence over the database copy, as in
                // GetById.
                Management.Sddma.Location result = null;

                // First check whether this Location has already been instantiated.
                if (unitOfWork.IdentityMap.Contains<Management.Sddma.Location>(dto.Id))
                    result = unitOfWork.IdentityMap.Find<Management.Sddma.Location>(dto.Id);
                else // It has not been instantiated, so do it now
                {
                    result = assembler.CreateDomainObject(dto);
                    Contract.Assert(!(result == null));

                    unitOfWork.RegisterClean(result);
                }

                Contract.Ensures(!(result == null));
                yield return result;
            }
        }

        /// <summary>
        /// Returns the location with the given URL/URI/path name.
        /// Throws a GeneralException if no location can be found.
        /// If an object is already available in the current session, it will be returned instead.
        /// </summary>
        public Management.Sddma.ILocation GetByAddress(string address)
        {
            Contract.Requires(!string.IsNullOrEmpty(address));

            // Fetch from database, and handle the result

            // Check the repository if the location has been loaded from the database
            ReadOnlyCollection<Management.Sddma.ILocation> cachedLocations =
                GetCachedLocations(LocationHasTheAddress(address));

            // The cached copy wins even when the database holds a newer state, keeping one
            // instance per address.
            if (cachedLocations.Count > 0)
            {
                Contract.Ensures(!(cachedLocations[0] == null));
                return cachedLocations[0];
            }

            Management.Sddma.ILocation result = null;

            // Collect it from the database
            try
            {
                Management.Sddma.Dali.ILocationDto dto = dao.GetByAddress(address);
                Contract.Assert(!(dto == null));

                result = assembler.CreateDomainObject(dto);
                Contract.Assert(!(result == null));

                unitOfWork.RegisterClean(result);
            }
            catch (Dali.ObjectNotFoundException)
            {
                // A missing row is reported as GeneralException so callers need not know the
                // data-layer exception type.
                throw new GeneralException(string.Format("Location with the address {0} not found.", address));
            }

            Contract.Ensures(!(result == null));
            return result;
        }

        /// <summary>
        /// Returns the locations that have been filtered on location owner and protocols.
        /// </summary>
        public IEnumerable GetByOwnership(bool ownedByAPublisher, bool includeLocal)
        {
            // Owner filter and protocol filter are combined with And; with includeLocal, shares
            // and local directories both pass, otherwise only shares.
            List<Management.Sddma.ILocation> found =
                new List<Management.Sddma.ILocation>(GetCachedLocations(And(
                ownedByAPublisher ? LocationIsOwnedByAPublisher : LocationIsNotOwned,
                includeLocal ? Or(LocationIsAShare, LocationIsALocalDirectory) : LocationIsAShare)));

            ReadOnlyCollection<Management.Sddma.Dali.ILocationDto> dtoCollection =
                                dao.GetByOwnership(ownedByAPublisher, includeLocal);

            Contract.Assert(!(dtoCollection == null));

            // found grows only once ToList finishes, so the Exists check compares against the
            // cached set only; duplicate ids within one database result are not removed by it.
            found.AddRange( //Add new locations found in the database
                (from dto in dtoCollection
                where !found.Exists(location => location.Id == dto.Id)
                    && !unitOfWork.IdentityMap.Contains<Management.Sddma.Location>(dto.Id)
                select ((Func<Management.Sddma.ILocation>)
                (() => { Management.Sddma.ILocation location = assembler.CreateDomainObject(dto);
                Contract.Assert(!(location == null));

                unitOfWork.RegisterClean(location);

                return location; }))()).ToList());

            return found;
        }

        /// <summary>
        /// Filters only objects already in the identity map; it never queries the database.
        /// </summary>
        private ReadOnlyCollection<Management.Sddma.ILocation> GetCachedLocations(Predicate<Management.Sddma.ILocation> predicate)
        {
            return unitOfWork.IdentityMap.FindAll<Management.Sddma.Location>().Where(
                match => predicate(match)).ToList().ConvertAll(locationToILocation).AsReadOnly();
        }
    }
}
