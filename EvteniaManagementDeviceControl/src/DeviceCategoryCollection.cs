using System;
using Evtenia.Management.Collections;

namespace Evtenia.Management.DeviceControl
{
    /// <summary>
    /// Collection class used to hold device type categories
    /// This can be used to manage categories
    /// </summary>
    internal class DeviceCategoryCollection : CollectionImpl<IDeviceCategory>, IDeviceCategoryCollection
    {

        #region IDeviceCategoryCollection Members

        /// <summary>
        /// Get the device type category instance for the category id.
        /// </summary>
        public IDeviceCategory GetDeviceCategory(string id)
        {
            // Returns the first category with a matching id, or null. Ids are compared
            // case-sensitively.
            foreach (DeviceCategory category in this)
            {
                if (category.Id == id)
                {
                    return category;
                }
            }

            return null;
        }

        /// <summary>
        /// Get the device type for which category id and device type id are
        /// given specifically. 
        /// This is most helpful when we have the category id and device type id as 
        /// string as in the policy xml that we receive from the server.
        /// </summary>
        public IDeviceType GetDeviceType(string categoryId, string deviceTypeId)
        {
            // Returns null both when the category is unknown and when the type is not in it.
            IDeviceCategory category = GetDeviceCategory(categoryId);

            if(category != null)
            {
                foreach (DeviceType deviceType in category.DeviceTypes)
                {
                    if (deviceType.Id == deviceTypeId)
                    {
                        return deviceType;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Get the device type for which category id and device type id are
        /// given specifically. 
        /// This is most helpful when we have the category id and device type id as 
        /// Numeric value.
        /// </summary>
        public IDeviceType GetDeviceType(string categoryId, int deviceTypeId)
        {
            // Same lookup as above, but matched on the numeric id used by exemption records.
            IDeviceCategory category = GetDeviceCategory(categoryId);

            if (category != null)
            {
                foreach (DeviceType deviceType in category.DeviceTypes)
                {
                    if (deviceType.NumericId == deviceTypeId)
                    {
                        return deviceType;
                    }
                }
            }
            return null;
        }

        #endregion

        #region ICloneable Members

        public object Clone()
        {
            DeviceCategoryCollection clonedCategories = new DeviceCategoryCollection();

            foreach (DeviceCategory category in this)
            {
                clonedCategories.Add(category.Clone() as IDeviceCategory);
            }

            return clonedCategories;
        }

        #endregion
    }
}
