using System;
using System.Collections.Generic;
using Evtenia.Management.DomainInfrastructure;
using Evtenia.Management.Sddma;
using SddmaDali = Evtenia.Management.Sddma.Dali;
using System.Collections.ObjectModel;
using Evtenia.Management.Auditing.Interfaces;
using log4net;

namespace Evtenia.Management.Services.Sddma
{
    /// <summary>
    /// Hands out Server objects through the unit of work's identity map, so each id maps to one
    /// in-memory instance per unit of work.
    /// </summary>
    internal sealed class ServerRepository : IServerRepository, IBulkRepository<IServer>
    {
        private readonly IUnitOfWork unitOfWork;
        private readonly SddmaDali.IServerDao dao;
        private readonly IServerAssembler assembler;
        private static readonly ILog log = LogManager.GetLogger(typeof(ServerRepository));

        public ServerRepository(IUnitOfWork unitOfWork, IClockTicker ticker)
        {
            Contract.Requires(unitOfWork != null);
            Contract.Requires(ticker != null);

            this.unitOfWork = unitOfWork;
            SddmaDali.IDaoFactory factory = new Evtenia.Management.Data.Sddma.DaoFactory(this.unitOfWork.DatabaseSessionHolder.PersistSession);
            this.dao = factory.ServerDao;
            this.assembler = new ServerAssembler();
            // Registering the persister here makes commits of Server objects in this unit of work
            // go through ServerPersister.
            this.unitOfWork.TypePersistenceRegistrar.RegisterPersister(
                new ServerPersister(this.assembler, this.dao, ticker));

            Contract.Ensures(this.dao != null);
            Contract.Ensures(this.assembler != null);
        }

        internal ServerRepository(IUnitOfWork unitOfWork, SddmaDali.IServerDao dao, IServerAssembler assembler, IClockTicker ticker)
        {
            Contract.Requires(unitOfWork != null);
            Contract.Requires(dao != null);
            Contract.Requires(assembler != null);
            Contract.Requires(ticker != null);

            this.unitOfWork = unitOfWork;
            this.dao = dao;
            this.assembler = assembler;
            this.unitOfWork.TypePersistenceRegistrar.RegisterPersister(
                new ServerPersister(this.assembler, this.dao, ticker));
        }


        #region IRepository<Server> Members

        /// <summary>Adds a new server to the unit of work for subsequent staging to the persistent data store.</summary>
        /// <param name="serverArg">The server.</param>
        /// <remarks> <para> On the next commit of the unit of work, the server will be added to the persistent data store.</para> </remarks>
        public void Add(IServer serverArg)
        {
            Contract.Requires(serverArg != null);
            unitOfWork.RegisterNew(serverArg);
        }

        /// <summary>Deletes a server from the unit of work for subsequent staging in the persistent data store.</summary>
        /// <param name="serverArg">The server.</param>
        /// <remarks> <para>On the next commit of the unit of work, the server will be removed from the persistent data store. </para> </remarks>
        public void Delete(IServer serverArg)
        {
            Contract.Requires(serverArg != null);
            unitOfWork.RegisterDeleted(serverArg);
        }

        /// <summary>Discards any changes for the server in the unit of work.</summary>
        /// <param name="serverArg">The server.</param>
        /// <remarks> <para>No further changes can be made to a discarded domain object.</para> </remarks>
        public void Discard(IServer serverArg)
        {
            Contract.Requires(serverArg != null);
            this.unitOfWork.Unregister(serverArg);
        }

        /// <summary>Retrieves a server by unique identifier.</summary>
        /// <param name="id">The identifier.</param>
        /// <returns>The server with the specified unique identifier.</returns>
        /// <returnvalue>A server.</returnvalue>
        /// <exception cref="ObjectNotFoundException"/>
        public IServer GetById(int id)
        {
            // The identity map is checked first so unsaved changes to a cached server are returned
            // instead of a fresh copy from the store.
            if (this.unitOfWork.IdentityMap.Contains<Server>(id))
            {
                Server objCache = this.unitOfWork.IdentityMap.Find<Server>(id);
                Contract.Ensures(objCache != null);
                return objCache;
            }

            SddmaDali.IServerDto serverDto = this.dao.GetById(id);
            Contract.Assert(serverDto != null);
            IServer server = this.assembler.CreateDomainObject(serverDto);
            Contract.Assert(server != null);
            // Registering as clean puts the new object in the identity map, so later lookups
            // return this same instance.
            this.unitOfWork.RegisterClean(server);
            Contract.Ensures(server != null);
            return server;
        }

        /// <summary>Retrieves all servers.</summary>
        /// <returns>A collection of servers.</returns>
        /// <returnvalue>A collection of servers.</returnvalue>
        // Will return an empty collection if no servers are found.
        public ReadOnlyCollection<IServer> GetAll()
        {
            ICollection<SddmaDali.IServerDto> serverDtos = this.dao.FetchAll();
            Contract.Assert(serverDtos != null);
            List<IServer> list = new List<IServer>(serverDtos.Count);

            foreach (SddmaDali.IServerDto dto in serverDtos)
            {
                Contract.Assert(dto != null);
                Server server = null;
                // Servers already in the identity map are reused so pending edits are not hidden
                // by stored values.
                if (this.unitOfWork.IdentityMap.Contains<Server>(dto.Id))
                {
                    server = this.unitOfWork.IdentityMap.Find<Server>(dto.Id);
                }
                else
                {
                    server = this.assembler.CreateDomainObject(dto);
                    Contract.Assert(server != null);
                    this.unitOfWork.RegisterClean(server);
                }
                Contract.Assert(server != null);

                list.Add(server);
            }
            // Adds servers held in memory but not returned by the store, such as ones added and
            // not yet committed.
            foreach (Server server in this.unitOfWork.IdentityMap.FindAll<Server>())
            {
                Contract.Assert(server != null);
                if (!list.Contains(server))
                {
                    list.Add(server);
                }
            }
            return list.AsReadOnly();
        }


        /// <summary>Retrieves the Server corresponding to the agent running on the local machine.</summary>
        /// <returns>An instance of a Server.</returns>
        /// <exception cref="GeneralException"/>
        public IServer GetLocalServer()
        {
            // Returns an already loaded local server first, without querying the store.
            foreach (Server tmpServer in this.unitOfWork.IdentityMap.FindAll<Server>())
            {
                if (tmpServer.IsLocal)
                {
                    return tmpServer;
                }
            }

            SddmaDali.IServerDto seerverDto = null;

            try
            {
                // Try to reteive the server using the machine's name first.
                seerverDto = this.dao.GetByName(Environment.MachineName);
            }
            catch (Evtenia.Management.Dali.ObjectNotFoundException )
            {
                // If we can't retrieve the server using the machine's name, try the machine's name without its
                // extention. This handles the case where domain management creates a record for the server using
                // the domain name.
                try
                {
                    // Example: a machine name "host.corp.local" is retried as "host". A name
                    // without dots gives back the whole name, so the retry repeats the first
                    // query.
                    seerverDto = this.dao.GetByName(Environment.MachineName.Split(".".ToCharArray())[0]);
                }
                catch (Evtenia.Management.Dali.ObjectNotFoundException )
                {
                    //We ignore this error and simply leave seerverDto=null so we can throw a unified, cleaner
                    // error message.
                }
            }

            if (seerverDto != null)
            {
                IServer server = this.assembler.CreateDomainObject(seerverDto);
                Contract.Assert(server != null);
                // The record is found by machine name, so the resulting server is expected to
                // report itself as local.
                Contract.Assert(server.IsLocal);
                this.unitOfWork.RegisterClean(server);

                return server;
            }
           
            // Both lookups failing ends here, giving one error instead of the lower-level
            // not-found exception.
            throw new GeneralException("Could not find a server on the host " + Environment.MachineName + ".");
        }

        /// <summary>Checks whether a Server corresponding to the agent running on the local machine is present.</summary>
        /// <returnvalue>True if the corresponding server is present, otherwise false.</returnvalue>
        public bool IsLocalServerPresent()
        {
            try
            {
                IServer server = GetLocalServer();
                Contract.Assert(server != null);
            }
            catch (GeneralException)
            {
                // Only GeneralException counts as absent; other exceptions from the lookup still
                // propagate.
                return false;
            }

            return true;
        }

        /// <summary>Retrieves a server as identified by its identity tag.</summary>
        /// <param name="identityTag">The identity tag.</param>
        /// <returns>A server as identified by its identity tag</returns>
        public IServer GetByIdentityTag(string identityTag)
        {
            foreach (Server server in this.unitOfWork.IdentityMap.FindAll<Server>())
            {
                Contract.Assert(server != null);
                // Identity tags are matched with ordinal, case-sensitive string equality in
                // memory.
                if (server.IdentityTag == identityTag)
                {
                    return server;
                }
            }

            SddmaDali.IServerDto serverDto = this.dao.GetByIdentityTag(identityTag);
            Contract.Assert(serverDto != null);
            Server newServer = this.assembler.CreateDomainObject(serverDto);
            Contract.Assert(newServer != null);
            this.unitOfWork.RegisterClean(newServer);
            Contract.Ensures(newServer != null);
            return newServer;
        }

        public IServer GetByEndpointAddress(string endpointAddress)
        {
            foreach (Server server in this.unitOfWork.IdentityMap.FindAll<Server>())
            {
                Contract.Assert(server != null);
                if (server.EndpointAddress == endpointAddress)
                {
                    return server;
                }
            }

            SddmaDali.IServerDto serverDto = this.dao.GetByEndpointAddress(endpointAddress);
            Contract.Assert(serverDto != null);
            Server newServer = this.assembler.CreateDomainObject(serverDto);
            Contract.Assert(newServer != null);
            this.unitOfWork.RegisterClean(newServer);
            Contract.Ensures(newServer != null);
            return newServer;
        }

        public IServer GetByName(string nameArg)
        {
            foreach (Server server in this.unitOfWork.IdentityMap.FindAll<Server>())
            {
                Contract.Assert(server != null);
                // Names in memory are compared with Server.AreSameHostName rather than plain
                // equality, so cached matches may differ in form from the stored-name query.
                if (Server.AreSameHostName(server.Name, nameArg))
                {
                    return server;
                }
            }

            SddmaDali.IServerDto serverDto = this.dao.GetByName(nameArg);
            Contract.Assert(serverDto != null);
            Server newServer = this.assembler.CreateDomainObject(serverDto);
            Contract.Assert(newServer != null);
            this.unitOfWork.RegisterClean(newServer);
            Contract.Ensures(newServer != null);
            return newServer;
        }

        #endregion
    }
}
