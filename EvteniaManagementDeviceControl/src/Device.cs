using System;
using System.Runtime.InteropServices;
using Evtenia.Management.DeviceControl.Dali;

namespace Evtenia.Management.DeviceControl
{
    /// <summary>
    /// This class represents a removable device.
    /// </summary>
    [ComVisible(true)]
    [Guid("8A8B92D3-63B6-4106-8E5F-73AB4DD745AC")]
    internal class Device : IDevice
    {
        private IDeviceType         m_deviceType;
        private IExemptedDeviceDto  m_deviceDto;

        private string              m_deviceId = "";
        private string              m_instanceId = "";
        private string              m_description = "";

        /// <summary>
        /// Replaced in the constructor by the level stored on the record.
        /// </summary>
        private Accessibility       m_defaultAccessLevel = Accessibility.Allow;

        /// <summary>
        /// Constructor to create a Device based on the DTO read from the Database.
        /// </summary>
        /// <param name="deviceDto">Device DTO</param>
        /// <param name="deviceType">Devicetype to which this device belongs to</param>
        public Device(IExemptedDeviceDto deviceDto, IDeviceType deviceType)
        {
            m_deviceDto             = deviceDto;

            // The stored integer is cast straight to the enum; no range check is made.
            m_defaultAccessLevel    = (Accessibility)deviceDto.DefaultExemptionLevel;
            m_instanceId            = deviceDto.DeviceInstance;
            // The device id is taken from the record's model field.
            m_deviceId              = deviceDto.DeviceModel;
            m_description = deviceDto.DeviceDescription;
            m_deviceType            = deviceType;
        }

        /// <summary>
        /// The Device ID of the device.
        /// </summary>
        public string DeviceId
        {
            get { return m_deviceId; }
        }


        /// <summary>
        /// The Instance ID of the device.
        /// </summary>
        public string InstanceId
        {
            get { return m_instanceId; }
        }

        /// <summary>
        /// The device description of the device.
        /// </summary>
        public string Description
        {
            get { return m_description; }
        }

        /// <summary>
        /// The Device Type to which this device belongs to.
        /// This can be used to determine the category this device belongs to.
        /// </summary>
        public IDeviceType DeviceType
        {
            get { return m_deviceType; }
        }

        /// <summary>
        /// Gets or sets the comment of the exempted device.
        /// </summary>
        public string Comment
        {
            get { return m_deviceDto.Comment; }
            // Only a real change sets the record's ModifiedFlag, so assigning the same comment
            // does not cause a needless write.
            set
            {
                // Marks the flag that this device was modified.
                if (m_deviceDto.Comment != value)
                {
                    m_deviceDto.Comment = value;
                    m_deviceDto.ModifiedFlag = true;
                }
            }
        }
        /// <summary>
        /// Gets or sets the Default Accesslevel of the exempted devices.
        /// </summary>
        public Accessibility DefaultAccessLevel
        {
            get { return m_defaultAccessLevel; }
            // Unlike Comment, this does not set ModifiedFlag, and the value is not copied back to
            // the record here.
            set { m_defaultAccessLevel = value; }
        }
    }
}
