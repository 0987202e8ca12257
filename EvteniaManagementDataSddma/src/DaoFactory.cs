#region Using directives


using Evtenia.Management.Common.Dali;

using Evtenia.Management.Data.Sddma.Dali;
using Evtenia.Management.Dali;

using Evtenia.Management.Sddma.Dali;

#endregion

#region Public DaoFactory

namespace Evtenia.Management.Data.Sddma
{
    /// <summary>
    /// SDDMA DAO Factory.
    /// </summary>
    public class DaoFactory : Evtenia.Management.Sddma.Dali.IDaoFactory
    {
        #region Constructors

        /// <summary>
        /// Creates a new instance of <see cref="DaoFactory"/>.
        /// </summary>
        /// <param name="persistSession">
        /// Persistence session required to access the database.
        /// </param>
        public DaoFactory( IPersistSession persistSession )
        {
            // The session is checked once here, so every factory below shares the same non-null
            // session and a null session fails at construction rather than on first DAO access.
            Utils.AssertNullParameter( persistSession, "DaoFactory" );
            // Each property call creates a new DAO through its factory; callers get a fresh
            // instance every time, never a cached one.
            m_locationDaoFactory = new TDaoFactory<ILocationDao>( persistSession );
            m_serverDaoFactory = new TDaoFactory<IServerDao>( persistSession );
            // The policy factory comes from the common data namespace, so IPolicyDao is resolved
            // by that creator, not by the SDDMA DaoObjectCreator below.
            m_policyDaoFactory = new Evtenia.Management.Data.Common.Dali.TDaoFactory<IPolicyDao>( persistSession );
            m_sddmPackageDaoFactory = new TDaoFactory<ISddmPackageDao>( persistSession );
        }
        #endregion

        #region IDaoFactory Members

        /// <summary>
        /// Create server dao.
        /// </summary>
        public IServerDao ServerDao
        {
            // A new ServerDao is built on every read of this property; hold the returned reference
            // if several calls must share one instance.
            get { return m_serverDaoFactory.Create(); }
        }

        /// <summary>
        /// Create location dao.
        /// </summary>
        public ILocationDao LocationDao
        {
            get { return m_locationDaoFactory.Create(); }
        }

        /// <summary>
        /// Create policy dao.
        /// </summary>
        public IPolicyDao PolicyDao
        {
            get { return m_policyDaoFactory.Create(); }
        }

        /// <summary>
        /// SDDM package dao.
        /// </summary>
        public ISddmPackageDao SddmPackageDao
        {
            get { return m_sddmPackageDaoFactory.Create(); }
        }

        #endregion

        #region Private Members

        /// <summary>
        /// Dao factory.
        /// </summary>
        private TDaoFactory<ILocationDao> m_locationDaoFactory;

        /// <summary>
        /// Dao factory.
        /// </summary>
        private TDaoFactory<IServerDao> m_serverDaoFactory;

        /// <summary>
        /// Dao factory.
        /// </summary>
        private Evtenia.Management.Data.Common.Dali.TDaoFactory<IPolicyDao> m_policyDaoFactory;

        /// <summary>
        /// Dao factory.
        /// </summary>
        private TDaoFactory<ISddmPackageDao> m_sddmPackageDaoFactory;

        #endregion
    }
}

#endregion

#region Private DaoFactory

namespace Evtenia.Management.Data.Sddma.Dali
{
    /// <summary>
    /// Object facory used by the DaoFactory class.
    /// </summary>
    public class DaoObjectCreator : Evtenia.Management.Data.Dali.DaoObjectCreator
    {
        /// <summary>
        /// Create a new instance of <see cref="DaoObjectCreator"/>.
        /// </summary>
        /// <param name="persistSession"></param>
        public DaoObjectCreator( IPersistSession persistSession )
            : base( persistSession )
        {
        }

        /// <summary>
        /// Create a domain object.
        /// </summary>
        /// <param name="type">Object type.</param>
        /// <returns>New domain object of the supplied type.</returns>
        public new object Create( System.Type type )
        {
            // Create hides the base method with "new" rather than overriding it, so these branches
            // run only when the call is made through this type, as TDaoFactory does.
            if ( type == typeof( ILocationDao ) )
            {
                // All three SDDMA DAOs receive the SqlConnectionContext of this creator, so they
                // share the connection context of the session passed in.
                return new LocationDao( SqlConnectionContext );
            }
            else if ( type == typeof( IServerDao ) )
            {
                return new ServerDao( SqlConnectionContext );
            }
            else if ( type == typeof( ISddmPackageDao ) )
            {
                return new SddmPackageDao( SqlConnectionContext );
            }
            else
            {
                // Any other DAO interface falls through to the base creator; a type neither side
                // knows is handled by the base class.
                return base.Create( type );
            }
        }
    }
}

#endregion
