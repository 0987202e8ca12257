using System;
using System.Runtime.InteropServices;
using log4net;
using Spring.Context;
using Spring.Context.Support;
using Spring.Objects.Factory;
using Evtenia.Management.Common;

namespace Evtenia.Management.Services.Com
{
    /// <summary>
    /// A container of services.
    /// </summary>
    [Guid("1890875D-25E3-4739-9AD4-2357C4109908")]
    [ComVisible(true)]
    public sealed class Application : IApplication, IDisposable
    {
        #region Fields

        private static readonly ILog Log = LogManager.GetLogger(
                                              System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private ServicesCore services;
        private Messaging messaging;

        private readonly IApplicationContext ctx;

        private DatabaseAccessConfiguration databaseAccessConfiguration;

        // Only Management Server can initialise that object 
        private readonly DatabaseAccessConfiguration databaseAccessConfigurationForEvteniaSecurity;

        private bool disposed;
        #endregion

        #region Constructors

        /// <summary>
        /// Application constructor.
        /// </summary>
        public Application()
            : this(true)
        {
        }

        /// <summary>
        /// Application constructor.
        /// </summary>
        /// <param name="withAuditing">Switch defining if Application object has to be complemented with an auditing object graph. True to turn on auditing, false to turn off.</param>
        public Application(Boolean withAuditing)
        {
            Log.Debug("Initialising Evtenia.Management.Application");

            //Setup the application.
            try
            {
                // All objects come from the Spring context, so each missing or wrongly typed
                // definition surfaces here as InvalidOperationException.
                ctx = ContextRegistry.GetContext();
                messaging = (Messaging)ctx.GetObject("MessagingComWrapper");
                services = (ServicesCore)ctx.GetObject("ServicesComWrapper");
                databaseAccessConfiguration =
                    (DatabaseAccessConfiguration) ctx.GetObject("DatabaseAccessConfigurationComWrapper");
                PredefinedSubscriptionsChangeNotifier =
                    (IRegistryWatcher)ctx.GetObject("PredefinedSubscriptionsChangeNotifier");
                // A change to the predefined subscriptions in the registry goes to every server's subscription
                // policy through the version rollover service.
                PredefinedSubscriptionsChangeNotifier.RegChanged += delegate
                {
                    ((Evtenia.Management.Sddma.IVersionRolloverService)ctx.GetObject("VersionRolloverService")).PerformPredefinedVersionRollover();
                };
                PredefinedSubscriptionsChangeNotifier.Start();
            }
            catch (Exception ex)
            {
                Log.Error("Failed to initialise the object graph or objects are missing in it. Check if Objects.xml contains correct definitions.", ex);
                throw new InvalidOperationException(
                        "Failed to initialise the object graph or objects are missing in it. Check if Objects.xml contains correct definitions.", ex);
            }

            // The parameterless constructor passes true, so COM callers always get the auditing
            // checks.
            if (withAuditing)
            {
                // Initialise only for Management Server 
                try
                {
                    databaseAccessConfigurationForEvteniaSecurity = 
                        (DatabaseAccessConfiguration) ctx.GetObject(
                            "DatabaseAccessConfigurationForEvteniaSecurityComWrapper");
                }
                catch (Exception ex)
                {
                    Log.Error("Failed to retrieve object DatabaseAccessConfigurationForEvteniaSecurityComWrapper from the object graph. Check if ObjectsForAudting.xml contains correct definitions.", ex);
                    throw new InvalidOperationException(
                            "Failed to retrieve object DatabaseAccessConfigurationForEvteniaSecurityComWrapper from the object graph. Check if ObjectsForAudting.xml contains correct definitions.", ex);
                }

                DomainInfrastructure.UnitOfWork unitOfWork;
                try
                {
                    unitOfWork = (Evtenia.Management.Services.DomainInfrastructure.UnitOfWork)ctx.GetObject("UnitOfWork");
                }
                catch (Exception ex)
                {
                    Log.Error("Could not retrieve object UnitOfWork from the object graph. Check if Objects.xml contains correct definitions.", ex);
                    throw new InvalidOperationException("Could not retrieve object UnitOfWork from the object graph. Check if Objects.xml contains correct definitions.", ex);
                }

                // To avoid an error caused by creating an extended object graph by mistake
                if (unitOfWork.AuditEventFactory.GetType().FullName != "Evtenia.Management.Auditing.AuditEventFactory")
                {
                    throw new InvalidOperationException(
                        "Unexpected object type of the UnitOfWork.AuditEventFactory property. Check if ObjectsForAudting.xml contains correct definitions.");
                }

                // Audit events are written through the security database's connection that the host sets.
                ((Evtenia.Management.Auditing.AuditEventFactory)unitOfWork.AuditEventFactory).ConnectionString =
                    () => databaseAccessConfigurationForEvteniaSecurity.Dac.DatabaseAccessConfiguration.ConnectionString;
            }
        }

        #endregion

        #region IDisposable methods

        /// <summary>
        /// Called on dispose or finalise if this wasn't called explicitly.
        /// </summary>
        /// <param name="disposing">If true, dispose all managed resources</param>
        private void Dispose(bool disposing)
        {
            //Check if dispose has already been called.
            if (!disposed)
            {
                //If disposing is true, dispose all managed resources
                if (disposing)
                {
                    if (PredefinedSubscriptionsChangeNotifier != null)
                    {
                        // Perform clean-up if needed.
                        PredefinedSubscriptionsChangeNotifier.Dispose();
                    }
                
                    Log.Debug("Evtenia.Management.Application Disposed");
                    //Dispose all objects that can be disposed.
                    ctx.Dispose();
                }
            }

            //Record the fact that dispose has been called.
            disposed = true;
        }

        #endregion

        #region IApplication methods

        /// <summary>
        /// Disposes the <see cref="Application" />.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);

            // Cleanup has already run, so the finaliser does not need to run again.
            GC.SuppressFinalize(this);
        }

        private void AssertNotDisposed()
        {
            if (disposed)
            {
                throw new ObjectDisposedException("Evtenia.Management.Services.Com.Application");
            }
        }

        /// <summary>
        /// Finaliser for <see cref="Application"/>.
        /// </summary>
        ~Application()
        {
            Dispose(false);
        }

        #endregion

        #region Public properties

        /// <summary>
        /// The <see cref="IServicesCore"/> being held by this object.
        /// </summary>
        public IServicesCore Services
        {
            get
            {
                AssertNotDisposed();
                return services;
            }
        }

        /// <summary>
        /// The client <see cref="IServicesCore"/> taken from the object graph.
        /// </summary>
        public IServicesCore ClientServices
        {
            get
            {
                // Taken from the context on each call, with no disposed check; after Dispose this
                // uses a context that has already been disposed.
                return (ClientServicesCore)ctx.GetObject("ClientServicesComWrapper");
            }
        }

        /// <summary>
        /// The <see cref="IMessaging"/> being held by this object.
        /// </summary>
        public IMessaging Messaging
        {
            get
            {
                AssertNotDisposed();
                return messaging;
            }
        }

        /// <summary>
        /// A new user session, for the host to fill in and set on the client <see cref="IServicesCore"/>.
        /// </summary>
        public IUserSession UserSession
        {
            get { return new UserSession(); }
        }

        public IDatabaseAccessConfiguration DatabaseAccessConfiguration
        {
            // Unlike Services and Messaging, there is no disposed check, so this still returns the
            // stored value after Dispose.
            get { return databaseAccessConfiguration; }
        }

        public IDatabaseAccessConfiguration DatabaseAccessConfigurationForEvteniaSecurity
        {
            get
            {
                // Null when the object was built with auditing turned off.
                return databaseAccessConfigurationForEvteniaSecurity;
            }
        }

        #endregion

        #region Internal properties

        /// <summary>
        /// Services accessor.
        /// </summary>
        internal ServicesCore ServicesSystem
        {
            get { return services; }
            set { services = value; }
        }

        /// <summary>
        /// Messaging accessor.
        /// </summary>
        internal Messaging MessagingSystem
        {
            get { return messaging; }
            set { messaging = value; }
        }

        internal DatabaseAccessConfiguration DatabaseAccessSettings
        {
            get { return databaseAccessConfiguration; }
            set { databaseAccessConfiguration = value; }
        }

        private IRegistryWatcher PredefinedSubscriptionsChangeNotifier { get; set; }

        #endregion
    }
}
