using Evtenia.Management.DynamicData;
using Evtenia.Management.Collections;
using Evtenia.Management.Session;

namespace Evtenia.Management.DataControl
{
    /// <summary>
    /// Pairs a device type's identifier with its name localised at construction time; the name does
    /// not follow later language changes.
    /// </summary>
    class DeviceTypeDefn : IDeviceTypeDefn
    {
        private string m_id;
        private string m_localisedName;

        public DeviceTypeDefn(Evtenia.Management.DynamicData.IDeviceType deviceType, string language)
            : base()
        {
            // The device type's Name serves as the identifier, while the displayed name is the
            // localised one.
            m_id = deviceType.Name;
            m_localisedName = deviceType.GetLocalisedName(language);
        }

        public DeviceTypeDefn(string id, string localisedName)            
        {
            m_id = id;
            m_localisedName = localisedName;
        }

        public string Id
        {
            get { return m_id; }
        }

        public string Name
        {
            get { return m_localisedName; }
        }
    }

    class DeviceTypeDefnCollection : CollectionImpl<IDeviceTypeDefn>, IDeviceTypeDefnCollection
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceTypeDefnCollection"/> class.
        /// </summary>
        public DeviceTypeDefnCollection()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceTypeDefnCollection"/> class.
        /// </summary>
        /// <param name="collection">The collection.</param>
        public DeviceTypeDefnCollection(IDeviceTypeDefnCollection collection)
            : base(collection)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceTypeDefnCollection"/> class.
        /// </summary>
        /// <param name="collection">The collection.</param>
        public DeviceTypeDefnCollection(System.Collections.ObjectModel.ReadOnlyCollection<IDeviceTypeDefn> collection)
            : base(collection)
        {
        }

        #endregion
    }
}
