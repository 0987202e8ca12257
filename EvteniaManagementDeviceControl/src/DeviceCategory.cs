using Evtenia.Management.Collections;

namespace Evtenia.Management.DeviceControl
{
    /// <summary>
    /// This class represents a device category.
    /// </summary>
    internal class DeviceCategory : IDeviceCategory
    {
        /// <summary>
        /// The name of the device category.
        /// </summary>
        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        /// <summary>
        /// Gets the allowed access levels of this category.
        /// </summary>
        /// <returns>Allowed access levels list</returns>
        public Accessibility[] GetAllowedAccessLevels()
        {
            return m_allowedAccessLevels;
        }

        public void SetAllowedAccessLevels(Accessibility[] accessibilities)
        {
            m_allowedAccessLevels = accessibilities;
        }

        /// <summary>
        /// All device types of this device category.
        /// </summary>
        public IDeviceTypeCollection DeviceTypes
        {
            get { return m_deviceTypeCollection; }
            set { m_deviceTypeCollection = value; }
        }


        public string Id
        {
            get { return m_id; }
            set { m_id = value; }
        }

        /// <summary>
        /// The clone gets its own device type collection, but the allowed access level array is
        /// still shared with the original.
        /// </summary>
        public object Clone()
        {
            DeviceCategory category = MemberwiseClone() as DeviceCategory;
            category.m_deviceTypeCollection = m_deviceTypeCollection.Clone() as IDeviceTypeCollection;
            return category;
        }

        private string              m_name;
        private Accessibility[]     m_allowedAccessLevels;
        private IDeviceTypeCollection m_deviceTypeCollection = new DeviceTypeCollection();
        private string m_id = "";
    }
}
