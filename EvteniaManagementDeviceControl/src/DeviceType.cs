/*
 * Describes device types and the devices exempted under them. DeviceType holds an id, a localised
 * name, a numeric id, an access level and its own exemption list, and DeviceTypeCollection groups
 * these types. Cloning a collection clones every type, and each type clone gets its own cloned
 * exemption list, so the copy shares no exemption objects with the source.
 */
using System;
using System.Runtime.InteropServices;
using Evtenia.Management.Collections;

namespace Evtenia.Management.DeviceControl
{
    #region interfaces

    [ComVisible(true)]
    [Guid("F59F04C2-FDBC-43bf-B58C-A1BFEB156462")]
    public interface IDevice
    {
        string DeviceId { get; }
        string InstanceId { get; }
        string Description { get; }

        IDeviceType DeviceType { get; }
        Accessibility DefaultAccessLevel { get; }
        string Comment { get; set; }
    }

    #endregion

    class DeviceType : IDeviceType
    {
        private int m_numericId;
        /// <summary>
        /// A new type allows access until a caller sets another level.
        /// </summary>
        private Accessibility m_accessLevel = Accessibility.Allow;
        private string m_name = "";
        private string m_id = "";
        private ExemptionCollection m_exemptions = new ExemptionCollection();

        public DeviceType( string id, string localisedName, int numericId)
        {
            m_id = id;
            m_name = localisedName;
            m_numericId = numericId;
        }

        #region IDeviceType Members

        public Accessibility AccessLevel
        {
            get { return m_accessLevel; }
            set { m_accessLevel = value; }
        }

        public string Name
        {
            get { return m_name; }
        }

        public string Id
        {
            get { return m_id; }
        }

        public IExemptionCollection Exemptions
        {
            get { return m_exemptions; }
        }

        /// <summary>
        /// This value is what the service passes to the exempted-device DAO as the device type id.
        /// </summary>
        public int NumericId
        {
            get { return m_numericId; }
        }

        public object Clone()
        {
            // MemberwiseClone would leave both objects sharing one exemption list. The next line
            // replaces it with a clone in which each exemption is rebuilt through the device
            // control service.
            DeviceType clonedDeviceType = MemberwiseClone() as DeviceType;
            clonedDeviceType.m_exemptions = m_exemptions.Clone() as ExemptionCollection;

            return clonedDeviceType;
        }

        #endregion
    }

    class DeviceTypeCollection : CollectionImpl<IDeviceType>, IDeviceTypeCollection
    {
        #region IDeviceTypeCollection Members

        public object Clone()
        {
            DeviceTypeCollection clonedCollection = new DeviceTypeCollection();
            foreach ( IDeviceType item in this )
            {
                clonedCollection.Add( (IDeviceType) item.Clone() );
            }

            return clonedCollection;
        }

        #endregion
    }
}
