using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using log4net;
using Evtenia.Management.Auditing.Interfaces;
using Evtenia.Management.Collections;
using Evtenia.Management.Common;
using Evtenia.Management.Common.Dali;
using Evtenia.Management.Dali;
using Evtenia.Management.DeviceControl.Dali;
using Evtenia.Management.DynamicData;
using Evtenia.Management.Session;

namespace Evtenia.Management.DeviceControl
{
    #region interfaces

    [Guid("9BE736A5-4EDB-477d-B171-81EC00E51033")]
    [ComVisible(true)]
    public interface IDeviceControlService
    {
        IDeviceControlPolicy CreatePolicy();

        IDeviceControlPolicy GetPolicy( string nameArg );

        string[] GetPolicyNames();

        IDeviceControlPolicy DefaultPolicy { get; }

        /// <summary>
        /// Get the Factory Configuration XML.
        /// </summary>
        string FactoryConfiguration { get; }

        IDeviceCategory[] GetDeviceCategories();

        /// <summary>
        /// Gets device by type with id, instanceId and description.
        /// Device type must be set to get device allowed access level and exemptions.
        /// The method always returns a device object even if the device is not exempt yet.
        /// </summary>
        /// <param name="deviceTypeArg"></param>
        /// <param name="deviceIdArg"></param>
        /// <param name="instanceIdArg"></param>
        /// <param name="descriptionArg"></param>
        /// <returns></returns>
        IDevice GetDevice( IDeviceType deviceTypeArg, string deviceIdArg, string instanceIdArg, string descriptionArg );

        /// <summary>
        /// Creates an exemption object based on the <see cref="IDevice"/>
        /// </summary>
        /// <param name="deviceArg"></param>
        /// <returns></returns>
        /// <seealso cref="IExemption"/>
        /// <seealso cref="IDeviceControlService.GetDevice"/>
        IExemption CreateExemption( IDevice deviceArg );

        /// <summary>
        /// Applys the exemption to all existing policies or only to policies where the exemption is not defined yet.
        /// The access level for existing exemptions is also changed.
        /// </summary>
        /// <param name="deviceArg"></param>
        /// <param name="accessLevelArg"></param>
        /// <param name="policyLevelArg"></param>
        void ApplyExemptionToPolicies( IDevice deviceArg, Accessibility accessLevelArg,
                                       ExemptPolicyLevel policyLevelArg );

        IDeviceControlPolicy CopyPolicy( string nameOfOriginalArg, string nameOfCopyArg );

        /// <summary>
        /// Gets a session object which accesses all policy objects created by the service.
        /// </summary>
        ISession Session { get; }
    }

    #endregion

    /// <summary>
    /// Produces <see cref="IDeviceControlPolicy"/> objects 
    /// which represent the single device control policies
    /// </summary>
    public class DeviceControlService : IDeviceControlService, ILocalisation, IUserSessionAware
    {
        #region implementation

        // dao factory for data access layer
        private IDaoFactory m_daoFactory = null;
        private IService m_dynamicDataService = null;
        private DeviceCategoryCollection m_deviceCategoryCollection = null;
        /// <summary>
        /// Built once from the language current at first access; a later change to Language does
        /// not rebuild it.
        /// </summary>
        private DeviceCategoryCollection DeviceCategories
        {
            get
            {
                if ( m_deviceCategoryCollection == null )
                {
                    m_deviceCategoryCollection = PopulateDeviceCategories( m_dynamicDataService, m_language );
                }

                return m_deviceCategoryCollection;
            }
        }

        // maps policy names to ids
        private IDictionary<string, int> m_namesIds = new Dictionary<string, int>();

        // the Evtenia SNDP protocol service specific policy Dao
        private IDeviceControlPolicyDao m_policyDao = null;

        // device control session holds policy objects
        private Session.Session m_session = null;

        // factoryconfiguration
        private static string m_factoryConfiguration = null;

        private IExemptedDeviceDao m_exemptedDeviceDao = null;
        private IExemptionDetailDao m_exemptionDetailDao = null;
        private string m_language = "en";

        private static readonly ILog m_log = LogManager.GetLogger( MethodBase.GetCurrentMethod().DeclaringType );

        /// <summary>
        /// Refreshes the name-to-id map before the lookup, so a policy created or renamed since the
        /// last call is still found. Costs one DAO round trip per lookup.
        /// </summary>
        private bool GetIdFromName( string name, out int id )
        {
            // get latest names and ids
            GetPolicyNames();
            return m_namesIds.TryGetValue( name, out id );
        }

        private string GetFactoryconfig()
        {
            // Builds an unsaved policy inside a nested transaction scope that is never committed,
            // so creating it leaves no policy row behind; only its XML is kept, and the policy
            // leaves the session again.
            using ( m_session.CreateNestedDatabaseTransactionScope() )
            {
                DeviceControlPolicy policy = (DeviceControlPolicy) CreatePolicy();
                m_session.Unregister( policy );
                return policy.ToXml();
            }
        }

        /// <summary>
        /// Builds the category and device-type tree from dynamic data, with names localised to the
        /// given language. A null category list yields an empty collection rather than an error.
        /// </summary>
        internal static DeviceCategoryCollection PopulateDeviceCategories( IService dynamicDataService, string language )
        {
            DeviceCategoryCollection deviceCategories = new DeviceCategoryCollection();
            ICollection<IDeviceTypeCategory> categories = dynamicDataService.DeviceTypeCategories;
            if ( categories == null )
            {
                m_log.Debug( "no device types available for device control session" );
                return deviceCategories;
            }

            foreach ( IDeviceTypeCategory categoryDynamicData in categories )
            {
                DeviceCategory category = new DeviceCategory();

                category.Id = categoryDynamicData.Name;
                category.Name = categoryDynamicData.GetLocalisedName( language );

                // get the allowed access levels for this category
                List<Accessibility> allowedAccessLevels = new List<Accessibility>();
                foreach ( Evtenia.Management.DynamicData.Accessibility dynamicAccesibility in categoryDynamicData.GetAllowedAccessLevels() )
                {
                    // The cast relies on the dynamic-data Accessibility values having the same
                    // numeric values as this namespace's Accessibility enum.
                    allowedAccessLevels.Add( (Accessibility) dynamicAccesibility );
                }
                category.SetAllowedAccessLevels( allowedAccessLevels.ToArray() );

                DeviceTypeCollection deviceTypes = new DeviceTypeCollection();
                foreach ( DynamicData.IDeviceType deviceTypeDynamicData in categoryDynamicData.DeviceTypes )
                {
                    // Id.Value throws if a device type arrives without an id, so every
                    // dynamic-data device type must carry one.
                    DeviceType deviceType = new DeviceType( deviceTypeDynamicData.Name, deviceTypeDynamicData.GetLocalisedName( language ), deviceTypeDynamicData.Id.Value );
                    deviceTypes.Add( deviceType );
                }

                category.DeviceTypes = deviceTypes;

                deviceCategories.Add( category );
            }

            return deviceCategories;
        }


        #endregion

        /// <summary>
        /// Initialisation
        /// </summary>
        /// <param name="deviceControlDaoFactoryHolder"></param>
        public DeviceControlService(IDaoFactoryHolder<IDaoFactory> deviceControlDaoFactoryHolder, IService dynamicDataService)
        {
            m_log.Debug( "constructor" );

            m_daoFactory = deviceControlDaoFactoryHolder.DaoFactory;
            m_dynamicDataService = dynamicDataService;

            // Checked only after the factory has been stored, and before any DAO is created from
            // it.
            Contract.Requires( m_daoFactory != null, "device control daoFactory must be valid" );

            m_exemptedDeviceDao = m_daoFactory.CreateExemptedDeviceDao();
            m_exemptionDetailDao = m_daoFactory.CreateExemptionDetailDao();
            m_policyDao = m_daoFactory.CreateDeviceControlPolicyDao();

            // The session is told the service, so session objects such as Exemption can reach
            // CreateExemption through it when cloning.
            m_session = new Evtenia.Management.Session.Session(deviceControlDaoFactoryHolder.PersistSession);
            m_session.Service = this;
        }

        /// <summary>
        /// Create new device control policies session, <see cref="IDeviceControlPolicy"/>
        ///
        /// This method is useful when changes were made and should not be effective for all policies,
        /// e.g. policy-editing-wizard which allows to cancel policy editing.
        /// </summary>
        /// <returns>new policy object</returns>
        public IDeviceControlPolicy CreatePolicy()
        {
            // Every policy gets its own clone of the categories, so exemptions and access levels
            // set on one policy do not leak into another or into the shared cache.
            return new DeviceControlPolicy(m_session, m_policyDao.CreateNew(), DeviceCategories.Clone() as IDeviceCategoryCollection, false );
        }

        /// <summary>
        /// Gets the whole set of settings for a device control policy which is identified in
        /// the policy name.
        /// <see cref="IDeviceControlPolicy"/>
        /// </summary>
        /// <param name="nameArg">name of the policy</param>
        /// <returns>IDeviceControlPolicy object</returns>
        public IDeviceControlPolicy GetPolicy( string nameArg )
        {
            // A policy already held by the session is returned as is, keeping unsaved edits; only
            // unknown names go to the DAO.
            DeviceControlPolicy item = m_session.Get<DeviceControlPolicy>(nameArg);
            if (item != null) return item;

            int id;
            if (GetIdFromName( nameArg, out id ))
            {
                // get from DAO
                IDeviceControlPolicyDto dto = m_policyDao.GetById( id );
                if ( dto == null )
                {
                    string s = "device control policy with id " + id + " does not exist";
                    m_log.Error( s );
                    throw new ObjectNotFoundException( s );
                }
                // The default flag is derived by comparing ids, which costs one extra DAO call per
                // load.
                return new DeviceControlPolicy( m_session, dto, DeviceCategories.Clone() as IDeviceCategoryCollection, m_policyDao.GetDefaultPolicyId() == id );
            }

            string err = "policy name " + nameArg + " is unknown";
            m_log.Error( err );
            throw new ObjectNotFoundException( err );
        }

        /// <summary>
        /// Gets the SessionObject which is maintaining all policy objects created by this service.
        /// </summary>
        public ISession Session
        {
            get { return m_session; }
        }

        /// <summary>
        /// Gets a list of policy names which are known to the device control service
        /// </summary>
        /// <returns>array of policy names</returns>
        public string[] GetPolicyNames()
        {
            // The field is replaced with the DAO's dictionary right after. Clear() also empties
            // the previous dictionary object in place, so anything still holding it sees it empty.
            m_namesIds.Clear();
            m_namesIds = m_policyDao.GetPolicyNames();
            List<string> names = new List<string>( m_namesIds.Keys );
            return names.ToArray();
        }

        /// <summary>
        /// Gets the default policy which is applied to not exempted devices
        /// </summary>
        public IDeviceControlPolicy DefaultPolicy
        {
            get
            {
                try
                {
                    // If no default policy exists, ObjectNotFoundException from these calls falls
                    // through to the catch, which creates one.
                    int id = m_policyDao.GetDefaultPolicyId();
                    DeviceControlPolicy policy = m_session.Get<DeviceControlPolicy>(id);
                    if (policy != null) return policy;

                    IDeviceControlPolicyDto dto = m_policyDao.GetById( id );
                    return new DeviceControlPolicy(m_session, dto, DeviceCategories.Clone() as IDeviceCategoryCollection, true );
                }
                catch (ObjectNotFoundException)
                {
                    m_log.Info("GetDefaultPolicy : default policy does not exist, one will be created");
                    IDeviceControlPolicyDto policyDto;
                    using (ITransactionScope ts = m_session.CreateNestedDatabaseTransactionScope())
                    {
                        policyDto = m_policyDao.CreateNew();
                        // A GUID name keeps the generated default from colliding with a
                        // user-chosen policy name.
                        policyDto.Name = Guid.NewGuid().ToString();
                        // Submitted and committed before SetDefaultPolicyId so the new row and its
                        // Id exist when it is marked as default.
                        m_policyDao.Submit( policyDto );
                        ts.Commit();

                        m_policyDao.SetDefaultPolicyId( policyDto.Id );
                        policyDto = m_policyDao.GetById( policyDto.Id );
                    }

                    return new DeviceControlPolicy( m_session, policyDto, DeviceCategories.Clone() as IDeviceCategoryCollection, true );
                }
            }
        }

        /// <summary>
        /// Gets Factory Default Configuration XML
        /// </summary>
        public string FactoryConfiguration
        {
            get
            {
                // Cached in a static field, so it is shared by all service instances and computed
                // only once per process, using whichever language the first caller had. An empty
                // result is recomputed on each access.
                if ( string.IsNullOrEmpty( m_factoryConfiguration ) )
                {
                    m_factoryConfiguration = GetFactoryconfig();
                }

                return m_factoryConfiguration;
            }
        }

        /// <summary>
        /// Gets the available device categories of the current policy.
        /// </summary>
        /// <returns></returns>
        public IDeviceCategory[] GetDeviceCategories()
        {
            return DeviceCategories.ToArray();
        }

        /// <summary>
        /// Gets device by type with id, instanceId and description.
        /// Device type must be set to get device allowed access level and exemptions from a set device control policy.
        /// The method always returns a device object even if the device is not exempt yet.
        /// </summary>
        /// <param name="deviceTypeArg"></param>
        /// <param name="deviceIdArg"></param>
        /// <param name="instanceIdArg"></param>
        /// <param name="descriptionArg"></param>
        /// <returns></returns>
        public IDevice GetDevice( IDeviceType deviceTypeArg, string deviceIdArg, string instanceIdArg,
                                  string descriptionArg )
        {
            if ( deviceTypeArg == null )
            {
                string msg = "GetDevice: deviceType parameter must not be null";
                m_log.Error( msg );
                throw new ArgumentNullException( "deviceTypeArg", msg );
            }

            // Does not commit anything; the returned dto may be an existing exemption row or a
            // new, unsaved one.
            IExemptedDeviceDto exemptedDeviceDto =
                m_exemptedDeviceDao.CreateExemption( deviceTypeArg.NumericId, deviceIdArg, instanceIdArg,
                                                     descriptionArg );

            return new Device( exemptedDeviceDto, deviceTypeArg );
        }

        /// <summary>
        /// Create a device exemption where the exemption level is set to <see cref="Accessibility.Allow"/>.
        /// 
        /// The method never returns a null reference.
        /// </summary>
        /// <param name="deviceArg"></param>
        /// <returns></returns>
        public IExemption CreateExemption( IDevice deviceArg )
        {
            if ( deviceArg == null )
            {
                string msg = "CreateExemption: device parameter must not be null";
                m_log.Error( msg );
                throw new ArgumentNullException( "deviceArg", msg );
            }

            // Each call creates a new detail dto for the device, starting from the exemption level
            // the DAO supplies.
            IExemptionDetailDto exemptionDetailDto =
                m_exemptionDetailDao.CreateNew( m_exemptedDeviceDao.CreateExemption( deviceArg.DeviceType.NumericId, deviceArg.DeviceId, deviceArg.InstanceId, deviceArg.Description ));

            return new Exemption( m_session, deviceArg, exemptionDetailDto );
        }

        /// <summary>
        /// Applies the exemption to all existing policies or only to policies where the exemption is not defined yet.
        /// The access level for existing exemptions is also changed.
        /// 
        /// This method does not return a value.
        /// In any constraint breek exception is thrown an the whole exemption operation is undone.
        /// </summary>
        /// <param name="deviceArg"></param>
        /// <param name="accessLevelArg"></param>
        /// <param name="policyLevelArg"></param>
        public void ApplyExemptionToPolicies( IDevice deviceArg, Accessibility accessLevelArg,
                                              ExemptPolicyLevel policyLevelArg )
        {
            if ( deviceArg == null )
            {
                string msg = "ApplyExemptionToPolicies: device parameter must not be null";
                m_log.Error( msg );
                throw new ArgumentNullException( "deviceArg", msg );
            }

            //first we have to save all changes in session to database
            bool isSessionEdited = m_session.IsBegun();
            if ( isSessionEdited )
            {
                m_session.Save();
            }
            // create a dto which does not lead to a new database entry if there is already one
            IExemptedDeviceDto exemptedDeviceDto =
                m_exemptedDeviceDao.CreateExemption( deviceArg.DeviceType.NumericId, deviceArg.DeviceId,
                                                     deviceArg.InstanceId, deviceArg.Description );

            // set exemption at existing devices
            m_exemptedDeviceDao.SetExemptionForPolicies( exemptedDeviceDto, (int) accessLevelArg,
                                                         ExemptPolicyLevel.AllPolicies == policyLevelArg );

            // get all names - there might be new policies which are neither modified and therefore persisted nor existing in dao
            m_session.BeginEdit();
            // Names are read again after the DAO update, so policies created by other clients are
            // also sent out.
            StringCollection nameList = new StringCollection( GetPolicyNames() ); ;

            AuditEventBatch batch = m_session.GenerateAuditEventBatch();
            foreach ( string name in nameList )
            {
                IDeviceControlPolicy policy;
                try
                {
                    // replace necessary parts in all existing policies
                    policy = GetPolicy( name );
                }
                catch ( ObjectNotFoundException )
                {
                    // A policy may be deleted between listing and loading; it is skipped but still
                    // stays in nameList for sending out.
                    m_log.WarnFormat( "Device control policy \"{0}\" does not exist anymore, might be deleted by other clients", name );
                    continue;
                }

                IPersistentObject persistentPolicy = policy as IPersistentObject;
                if ( persistentPolicy != null )
                {
                    // device exemption have been changed without this policy knowing
                    persistentPolicy.ForceModified();

                    persistentPolicy.UpdateDatabaseObject( batch );
                }
                else
                {
                    m_log.WarnFormat( "Device control policy \"{0}\" does not implement IPersistentObject and could not be persisted", name );
                }
            }

            // save new databases and trigger database committed handler
            // handling on exempted devices
            m_session.Save(batch);

            //restore session state
            if ( isSessionEdited )
            {
                m_session.BeginEdit();
            }

            // send out policy
            IPolicies policies = m_dynamicDataService.Policies;
            if ( policies != null )
            {
                // Sends every listed name, including ones skipped above.
                policies.SendOutPolicies( PolicyType.DeviceControl, nameList, default(SendMode) );
            }
            else
            {
                m_log.Warn( "Could not send out policies, \"DynamicData.IService.IPolicies\" is null" );
            }
        }

        public IDeviceControlPolicy CopyPolicy( string nameOfOriginalArg, string nameOfCopyArg )
        {
            IDeviceControlPolicy original = GetPolicy( nameOfOriginalArg );

            // A fresh policy receives the original's settings, so the copy has its own DTO and
            // category clones.
            IDeviceControlPolicy copy = CreatePolicy();
            copy.Copy( original );
            copy.Name = nameOfCopyArg;

            // make the policy to be copied from a new object
            DeviceControlPolicy policy = original as DeviceControlPolicy;
            if (policy == null)
            {
                string msg = "policy to be copied from is not DeviceControlPolicy";
                m_log.Error(msg);
                throw new ArgumentException(msg);
            }

            // The original is dropped from the session, so a later GetPolicy for it reloads from
            // the database instead of returning the object used as the copy source.
            m_session.Unregister( policy );

            return copy;
        }

        #region ILocalisation Members

        /// <summary>
        /// Defines the language for the DeviceControlService, i.a. used to produce
        /// device type names.
        /// </summary>
        public string Language
        {
            get { return m_language; }
            set { m_language = value; }
        }

        #endregion

        #region IUserSessionAware Members

        public IUserSession UserSession
        {
            get { return m_session.UserSession; }
            set { m_session.UserSession = value; }
        }

        #endregion
    }

    [ComVisible(true)]
    [Guid("781F87CD-1FC8-498c-BB9A-31DAEB60ED7E")]
    public enum ExemptPolicyLevel
    {
        /// <summary>
        /// AllPolicies is 0, so default(ExemptPolicyLevel) overwrites existing exemptions in every
        /// policy.
        /// </summary>
        AllPolicies = 0, PoliciesWhichDeviceIsNotYetExempt
    }
}
