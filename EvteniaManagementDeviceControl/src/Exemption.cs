using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Evtenia.Management.Collections;
using Evtenia.Management.Common.Dali;
using Evtenia.Management.DeviceControl.Dali;
using Evtenia.Management.Dali;
using Evtenia.Management.Session;

namespace Evtenia.Management.DeviceControl
{
    [ComVisible(true)]
    [Guid("A269A896-F1E3-4a52-B8DC-4EFBAE551E9C")]
    public enum Accessibility
    {
        /// <summary>
        /// Numeric values are stored as exemption levels in the database, so they must not be
        /// renumbered.
        /// </summary>
        ReadOnly = 0, Allow = 1, Block = 2, BlockBridged = 3
    }

    #region Interfaces

    [ComVisible(true)]
    [Guid("875F17B9-CCE1-407e-B10F-6C025C26D22C")]
    public interface IExemption : ICloneable
    {
        Accessibility AccessLevel { get; set; }
        IDevice Device { get; }
    }

    [ComVisible(true)]
    [Guid("0298EDE4-06A0-4c03-A2C5-04DC6C4BCE7D")]
    public interface IExemptionCollection : System.Collections.IEnumerable, ICloneable
    {
        void Add(IExemption itemArg);
        void Clear();
        bool Remove(IExemption itemArg);
        bool Contains(IExemption itemArg);
        int Count { get; }
        IExemption ItemAt(int indexArg);
    }

    #endregion

    #region Implementatatio of IExemption

    class Exemption : IExemption, IPersistentObject
    {
        // available for DeviceControlService
        public IExemptionDetailDto Dto
        {
            get { return m_dbExemption; }
        }

        /// <summary>
        /// intialize all data members
        /// subscribe for database committed event id data factory given
        /// </summary>
        /// <param name="registrar">global evtenia session object</param>
        /// <param name="device"></param>
        /// <param name="dbExemption"></param>
        public Exemption( ISessionRegistrar registrar, IDevice device, IExemptionDetailDto dbExemption)
        {
            m_session = registrar;
            m_device = device;
            m_dbExemption = dbExemption;

            // get settings from database
            m_access = (Accessibility)m_dbExemption.ExemptionLevel;
            // A random name keeps each exemption unique in the session registry; it is never
            // persisted.
            m_name = Guid.NewGuid().ToString();

            // register for all events so we can get non default exemptions
            m_session.Register(this);
        }

        #region IExemption Members

        /// <summary>
        /// Gets and sets the access level for the device exception.
        /// The device id and the device instance id cannot be changed.
        /// </summary>
        public Accessibility AccessLevel
        {
            get { return m_access; }
            set { m_access = value; }
        }

        /// <summary>
        /// Gets the device which is exempted in this exemption object.
        /// </summary>
        public IDevice Device
        {
            get { return m_device; }
        }

        #endregion

        #region ICloneable Members

        public object Clone()
        {
            IDeviceControlService service = m_session.Service as IDeviceControlService;

            Contract.Ensures(service != null, "service must be IDeviceControlService");

            // Cloning goes through the service, so the clone gets a new detail dto instead of
            // sharing this one, and keeps this exemption's access level.
            IExemption exemption = service.CreateExemption( m_device );
            exemption.AccessLevel = AccessLevel;

            return exemption;
        }

        #endregion

        #region IPersistentObject Members

        public int Id
        {
            get { return m_dbExemption.Id; }
        }

        public string Name
        {
            get { return m_name; }
        }

        public bool Modified
        {
            get { return m_dbExemption.ModifiedFlag; }
        }

        /// <summary>
        /// Deliberately empty: Modified reflects only the dto's flag, which UpdateDatabaseObject
        /// sets.
        /// </summary>
        public void ForceModified()
        {
        }

        public ICollection<IPersistentObject> GetReferencingObjects()
        {
            return new IPersistentObject[0];
        }

        public void UpdateDatabaseObject( Auditing.Interfaces.AuditEventBatch auditEventBatch = null )
        {
            m_dbExemption.ExemptionLevel = (int) m_access;
            m_dbExemption.ModifiedFlag = true;
        }

        public void DatabaseObjectCommitted()
        {
        }

        public void DatabaseObjectRollback()
        {
        }

        #endregion

        #region implementation

        private IDevice m_device = null;
        private Accessibility m_access = Accessibility.Allow;

        private IExemptionDetailDto m_dbExemption = null;
        // name is for session identification only
        private string m_name = null;
        // re-reference session object
        private ISessionRegistrar m_session = null;

        #endregion
    }

    class ExemptionCollection : CollectionImpl<IExemption>, IExemptionCollection
    {
        #region IExemptionCollection Members

        /// <summary>
        /// adds an exemption item to this collection.
        /// The device of passed exemption won't be added if it is a duplicate of an already added device
        /// in this case the access level will be added in the for the device only
        /// </summary>
        /// <param name="item"></param>
        public void Add(IExemption item)
        {
            foreach (IExemption exemption in Items)
            {
                // Devices are matched on device id, instance id and type id; the description is
                // ignored, so a duplicate only overwrites the stored access level.
                if (exemption.Device.DeviceId == item.Device.DeviceId
                    && exemption.Device.InstanceId == item.Device.InstanceId
                    && exemption.Device.DeviceType.Id == item.Device.DeviceType.Id)
                {
                    exemption.AccessLevel = item.AccessLevel;
                    return;
                }
            }

            base.Add(item);
        }

        public object Clone()
        {
            ExemptionCollection clonedCollection = new ExemptionCollection();
            foreach (IExemption item in this)
            {
                clonedCollection.Add((IExemption) item.Clone());
            }

            return clonedCollection;
        }


        #endregion
    }
    #endregion
}
