namespace Evtenia.Management.Data.DeviceControl.Dali
{
	using System.Collections.Generic;
	using System.Data;
	using Evtenia.Management.Data.Common.Dali;
	using Evtenia.Management.DeviceControl.Dali;

	/// <summary>
	/// DAO class for ExemptedDeviceDto.
	/// </summary>
	/// <seealso cref="Evtenia.Management.DeviceControl.Dali.IExemptedDeviceDao">IExemptedDeviceDao</seealso>
	internal class ExemptedDeviceDao : TDaoEx<IExemptedDeviceDto, ExemptedDeviceDto, ExemptedDeviceSql, ExemptedDeviceDataDefinition>, IExemptedDeviceDao
	{	
		/// <summary>
		/// Constructor for a non-transactional Dao
		/// </summary>
		public ExemptedDeviceDao() : base()
		{
		}

		/// <summary>
		/// Constructor for transactional Daos
		/// </summary>
		/// <param name="scc">A <see cref="Evtenia.Management.Dali.ISqlConnectionContext">
		/// ISqlConnectionContext</see> to be used by this Dao.</param>
		internal ExemptedDeviceDao(ISqlConnectionContext scc) : base(scc)
		{
		}


		/// <summary>
		/// Create an excemption for the given device
		/// </summary>
		/// <param name="deviceTypeId">DeviceTypeId</param>
		/// <param name="deviceModel">DeviceModel</param>
		/// <param name="deviceInstance">DeviceInstance</param>
		/// <param name="deviceDescription">DeviceDescription</param>
		/// <returns>The new or updated IExemptedDeviceDto</returns>
		public IExemptedDeviceDto CreateExemption(int deviceTypeId, string deviceModel, string deviceInstance, string deviceDescription)
		{
			// Get the ID of the exemption (will add if necessary)
			ExemptedDeviceSql exemptedDeviceSql = new ExemptedDeviceSql();
			exemptedDeviceSql.SqlConnectionContext = base.SqlContext;
			// The find-or-create procedure adds the device when no match exists, so repeated calls
			// with the same four values return the same id rather than duplicates.
			int id = exemptedDeviceSql.FindExemptedDeviceID(deviceTypeId, deviceModel, deviceInstance, deviceDescription);

			// Retrieve the exemption
			return GetById(id);
		}

		/// <summary>
		/// Retrieves a list of default exempted devices
		/// </summary>
		/// <returns>The list of default exempted devices</returns>
		public IList<IExemptedDeviceDto> GetDefaultExemptedDevices()
		{
			ExemptedDeviceSql exemptedDeviceSql = new ExemptedDeviceSql();
			exemptedDeviceSql.SqlConnectionContext = base.SqlContext;
			// Passes 0 for @DefaultLevelNone, which the parameter doc says controls whether
			// devices with level none are returned.
			DataTable resultDataTable = exemptedDeviceSql.FetchAllDefaultExemptedDevices(0);
			List<IExemptedDeviceDto> items = new List<IExemptedDeviceDto>();
			foreach (DataRow row in resultDataTable.Rows)
			{
				IExemptedDeviceDto item = base.ObjectFromDataRow(row);
				items.Add(item);
			}
			// Read-only wrapper so callers cannot change the returned list.
			return items.AsReadOnly();
		}

		/// <summary>
		/// Sets whether or not all policies are exempted for this device
		/// </summary>
		/// <param name="exemptedDeviceDto">The exemption to be amended</param>
		/// <param name="exemptionLevel">The new exemption level of the exemption</param>
		/// <param name="forceForAllPolicies">Whether or not all policies are exempted</param>
		public void SetExemptionForPolicies(IExemptedDeviceDto exemptedDeviceDto, int exemptionLevel, bool forceForAllPolicies)
		{
			ExemptedDeviceSql exemptedDeviceSql = new ExemptedDeviceSql();
			exemptedDeviceSql.SqlConnectionContext = base.SqlContext;
			// Only the device's Id is sent; the Dto's own DefaultExemptionLevel is not updated
			// here.
			exemptedDeviceSql.ExemptedDeviceExemptForPoliciesSet(exemptedDeviceDto.Id, exemptionLevel, forceForAllPolicies);
		}
	}
}
