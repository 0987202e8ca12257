using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Evtenia.Management.Collections;

namespace Evtenia.Management.DeviceControl
{
    #region interfaces

    [ComVisible(true)]
    [Guid("C569970D-F045-4822-8D38-C925C430397F")]
    public interface IDeviceType : ICloneable
    {
        Accessibility AccessLevel { get; set; }
        string Name { get; }
        int NumericId { get; }
        string Id { get; }
        IExemptionCollection Exemptions { get; }
    }

    [Guid("14967BF6-B8D2-495f-88A2-12041465EE66")]
    [ComVisible(true)]
    public interface IDeviceTypeCollection : System.Collections.IEnumerable, ICloneable
    {
        void Add(IDeviceType itemArg);
        bool Contains(IDeviceType itemArg);
        int Count { get; }
        IDeviceType ItemAt(int indexArg);
    }

    [Guid("F213C32F-0831-405e-9E9D-A6720ED15D99")]
    [ComVisible(true)]
    public interface IDeviceCategory : ICloneable
    {
        string Name { get; }
        Accessibility[] GetAllowedAccessLevels();
        IDeviceTypeCollection DeviceTypes { get; }
        string Id { get; }
    }

    [Guid("7E2626DB-698B-453a-965A-55669C8D029D")]
    [ComVisible(true)]
    [System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Interoperability", "CA1402:AvoidOverloadsInComVisibleInterfaces" )]
    public interface IDeviceCategoryCollection : System.Collections.IEnumerable, ICloneable
    {
        void Add(IDeviceCategory itemArg);
        bool Contains(IDeviceCategory itemArg);
        int Count { get; }
        IDeviceCategory ItemAt(int indexArg);

        /// <summary>
        /// Gets a device category by the passed category id.
        /// </summary>
        /// <param name="idArg">id of the category</param>
        /// <returns></returns>
        IDeviceCategory GetDeviceCategory(string idArg);

        /// <summary>
        /// Gets a specific device type
        /// </summary>
        /// <param name="categoryIdArg"></param>
        /// <param name="deviceTypeIdArg"></param>
        /// <returns></returns>
        [ComVisible(false)]
        IDeviceType GetDeviceType(string categoryIdArg, string deviceTypeIdArg);

        /// <summary>
        /// Overload that looks up the device type by its numeric id instead of its string id; like
        /// the other overload, it is hidden from COM.
        /// </summary>
        [ComVisible(false)]
        IDeviceType GetDeviceType(string categoryIdArg, int deviceTypeIdArg);
    }

    [Guid("E3B1B961-47E4-45EC-88D6-F763183EB4A5")]
    [ComVisible(true)]
    public interface IDeviceControlPolicy
    {
        /// <summary>
        /// Gets / sets the name of the device control policy.
        /// Please be aware that SNDP is case insensitive
        /// in particular in case of names for group and policies.
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Indicates if a desktop alert has to be sent to Enterprise Manager.
        /// </summary>
        bool DesktopAlert { get; set; }

        /// <summary>
        /// Gets and sets the desktop alert message for Enterprise Manager.
        /// </summary>
        string DesktopAlertMessage { get; set; }

        /// <summary>
        /// Determines if an alert has to be sent as E-mail.
        /// </summary>
        bool EmailAlert { get; set; }

        /// <summary>
        /// Gets the E-mail recipients of an E-mail alert,
        /// i.e. E-mail to administrator.
        /// 
        /// Please use the add method of this collection
        /// to make the new item persistent.
        /// </summary>
        IMarkedStringCollection MessagingEmailAddresses { get; }

        /// <summary>
        /// Indicates if the device scanning has to be performed.
        /// </summary>
        bool ScanningEnabled { get; set; }

        /// <summary>
        /// Gets and set the indicator for an SNMP alert.
        /// </summary>
        bool SnmpAlert { get; set; }

        /// <summary>
        /// Gets / sets the alert indicator.
        /// </summary>
        bool AlertOnly { get; set; }

        /// <summary>
        /// Convert this policy to XML snippet defined and shared by Evtenia
        /// WebGUI, SMC and endpoint Windows and Mac and maybe by many
        /// other Evtenia components in the future.
        ///
        /// It is used internally but can be used for testing
        /// and in emergency cases.
        /// </summary>
        /// <returns></returns>
        string ToXml();

        /// <summary>
        /// set this policy to factory default configuration
        /// </summary>
        void SetToFactoryConfiguration();

        /// <summary>
        /// copy all settings from the policy provided
        /// </summary>
        /// <param name="policyToCopyFromArg"></param>
        void Copy(IDeviceControlPolicy policyToCopyFromArg);

        /// <summary>
        /// Gets a collection of device categories which contains
        /// device types belonging to this category.
        /// 
        /// Maintain exemptions over device types.
        /// </summary>
        IDeviceCategoryCollection DeviceCategories { get; }

        /// <summary>
        /// returns if this policy object represents the default policy configuration which is used for devices
        /// without exemption
        /// </summary>
        bool IsDefaultPolicy { get; }
    }

    #endregion
}
