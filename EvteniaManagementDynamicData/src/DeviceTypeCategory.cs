/*
 * Named device type category that holds a set of permitted access levels and a mutable list of
 * device types, both filled by the assembler.
 */
using System.Collections.Generic;

namespace Evtenia.Management.DynamicData
{
    internal class DeviceTypeCategory : NamedEntity, IDeviceTypeCategory
    {
        /// <summary>
        /// Used as a set: only the keys matter and the values are always null, so adding the same
        /// level twice keeps a single entry.
        /// </summary>
        private Dictionary<Accessibility, int?> m_allowedAccessLevels = new Dictionary<Accessibility, int?>();
        private ICollection<IDeviceType> m_deviceTypeCollection = new List<IDeviceType>();

        public DeviceTypeCategory(string name)
            : base(name)
        {
        }

        public void AddAllowedAccessLevel(Accessibility accessLevel)
        {
            m_allowedAccessLevels[accessLevel] = null;
        }
        #region IDeviceTypeCategory implementation

        /// <summary>
        /// Returns a fresh array of the stored keys on each call, and the array is empty if no
        /// level was added.
        /// </summary>
        public Accessibility[] GetAllowedAccessLevels()
        {
            Accessibility[] allowedAccessLevels = new Accessibility[m_allowedAccessLevels.Keys.Count];
            m_allowedAccessLevels.Keys.CopyTo(allowedAccessLevels, 0);
            return allowedAccessLevels;
        }

        public ICollection<IDeviceType> DeviceTypes
        {
            get { return m_deviceTypeCollection; }
        }
        #endregion
    }
}
