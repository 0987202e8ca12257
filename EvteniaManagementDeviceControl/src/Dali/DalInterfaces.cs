using System.Collections.Generic;
using System.Collections.ObjectModel;
using Evtenia.Management.Common.Dali;
using Evtenia.Management.DeviceControl.Dali;
using Evtenia.Management.Dali;

namespace Evtenia.Management.DeviceControl.Dali
{
    #region enums

    /// <summary>
    /// Stores available exemption levels for devices.
    /// 
    /// This enum is the "central point" of this constants.
    /// It MUST be in sync with other implementations, like
    /// c++ enum definition.
    /// </summary>
    public enum DefaultExemptionLevels
    {
        /// <summary>
        /// Its numeric value is shared with the native definition; adding or reordering members
        /// changes that value.
        /// </summary>
        ExemptionLevelNone
    }

    #endregion

    /// <summary>
    /// Defines a DAO factory for accessing device control stuff in database.
    /// </summary>
    public interface IDaoFactory
    {
        IExemptedDeviceDao CreateExemptedDeviceDao();
        IExemptionDetailDao CreateExemptionDetailDao();
        IDeviceControlPolicyDao CreateDeviceControlPolicyDao();
    }

    public interface IDeviceControlPolicyDao : IDao<IDeviceControlPolicyDto>
    {
        /// <summary>
        /// Gets a dictionary of policies ids and their names 
        /// </summary>
        /// <returns>dictionary with key policy name and value policy id</returns>
        IDictionary<string, int> GetPolicyNames();

        /// <summary>
        /// Get Id of the default policy which is assigned to all non explicitly exempted devices.
        /// </summary>
        /// <returns></returns>
        int GetDefaultPolicyId();

        /// <summary>
        /// Set Id of the default policy which is assigned to all non explicitly exempted devices.
        /// </summary>
        /// <returns></returns>
        void SetDefaultPolicyId(int policyId);
    }

    public interface IDeviceControlPolicyDto : IPolicyDto, IDto
    {
        /// <summary>
        /// Exemptions of device models which are not blocked.
        /// </summary>
        IDictionary<IExemptedDeviceDto, IExemptionDetailDto> Exemptions { get; }
    }

    /// <summary>
    /// Holds information about the devices which are exempted in all device control policies.
    /// </summary>
    public interface IExemptedDeviceDao : IDao<IExemptedDeviceDto>
    {
        /// <summary>
        /// Gets or creates an exemption from database.
        /// 
        /// The new exemption is definetly not committed to the database.
        /// </summary>
        IExemptedDeviceDto CreateExemption(int deviceTypeId, string deviceModel, string deviceInstance, string deviceDescription );

        /// <summary>
        /// Gets the default exemptions which are kept for each newly created device control policy.
        /// </summary>
        /// <returns>returns never null reference</returns>
        IList<IExemptedDeviceDto> GetDefaultExemptedDevices();

        /// <summary>
        /// Sets the exemption level of all existing device control policies.
        /// </summary>
        /// <param name="exemptedDeviceDto"></param>
        /// <param name="exemptionLevel"></param>
        /// <param name="forceForAllPolicies">force exemption detail even if there is already one set</param>
        void SetExemptionForPolicies( IExemptedDeviceDto exemptedDeviceDto, int exemptionLevel, bool forceForAllPolicies );
    }

    /// <summary>
    /// A device which is exempted in a device control policy.
    /// </summary>
    public interface IExemptedDeviceDto : IDto
    {
        /// <summary>
        /// Gets the device type id of the exempted device.
        /// </summary>
        int DeviceTypeId { get; }

        /// <summary>
        /// Gets or sets the description (the Windows standard - friendly name) of the exempted device.
        /// </summary>
        string DeviceDescription { get; set; }

        /// <summary>
        /// Gets the model or vendor id ("vendor/product id") of the defined exemption.
        /// </summary>
        string DeviceModel { get; }

        /// <summary>
        /// Gets the instance or serial id of the defined exemption.
        /// </summary>
        string DeviceInstance { get; }

        /// <summary>
        /// Gets or sets the comment, i.e. for devices which can't be scanned.
        /// The value NullOrWhiteSpace (for .NET 4.0) or NullOrEmpty (for .NET 2.0)
        /// should be set if no content is used. This corresponds to the SQL-definition
        /// where the comment content may be empty or null.
        /// </summary>
        string Comment { get; set; }

        /// <summary>
        /// Gets or sets the default exemption level of this exempted device for new created device control policies.
        /// </summary>
        int DefaultExemptionLevel { get; set; }

        /// <summary>
        /// Gets a list of exemption detail settings which are defined for policies
        /// </summary>
        ReadOnlyCollection<IExemptionDetailDto> ExemptionDetails { get; }
    }

    public interface IExemptionDetailDao : IDao<IExemptionDetailDto>
    {
        /// <summary>
        /// The detail is bound to the given exempted device; the service passes the result of
        /// CreateExemption here.
        /// </summary>
        IExemptionDetailDto CreateNew(IExemptedDeviceDto exemptedDeviceDto );
    }

    /// <summary>
    /// Gives details about the exemption of a device for a device control policy.
    /// </summary>
    public interface IExemptionDetailDto : IDto
    {
        /// <summary>
        /// Gets or sets the level of the exemption granted for a policy.
        /// </summary>
        int ExemptionLevel { get; set; }

        /// <summary>
        /// Gets the references device dto
        /// </summary>
        IExemptedDeviceDto Device { get; }
    }
}
