namespace Evtenia.Management.Data.DeviceControl
{
	using System.Data;
	using System.Data.SqlClient;
	using Evtenia.Management.Dali;

	/// <summary>
	/// This class is used to call Device Control specific Exempted Device stored procedures
	/// </summary>
	public class ExemptedDeviceSql : CrudPersister
	{	
		/// <summary>
		/// Find the ID for an exemption given it's device type, model, instance and description.
		/// </summary>
		/// <param name="deviceTypeID">DeviceTypeID</param>
		/// <param name="deviceModel">DeviceModel</param>
		/// <param name="deviceInstance">DeviceInstance</param>
		/// <param name="deviceDescription">DeviceDescription</param>
		/// <returns>The ID for the given exemption</returns>
		internal int FindExemptedDeviceID(int deviceTypeID, string deviceModel, string deviceInstance, string deviceDescription)
		{
			// Finds or creates the row, so this call can write even though it is named as a
			// lookup.
			GeneralCommandMetadata generalCommandMetadata = new GeneralCommandMetadata(@"dbo.ExemptedDeviceFindOrCreate");
			generalCommandMetadata.AddParameter(@"@DeviceTypeID", deviceTypeID);
			generalCommandMetadata.AddParameter(@"@DeviceModel", deviceModel);
			generalCommandMetadata.AddParameter(@"@DeviceInstance", deviceInstance);
			generalCommandMetadata.AddParameter(@"@DeviceDescription", deviceDescription);
			SqlParameter outputParameter = generalCommandMetadata.AddOutputParameter("@ID", SqlDbType.Int);
			// Runs in a transaction because the procedure may insert a row.
			base.ExecuteWithTransaction(generalCommandMetadata);
			Utils.AssertThatObjectIsNotNull(outputParameter.Value, @"Output SQL parameter value");
			// Output is expected to be set; an unset value fails the assertion above and DBNull
			// throws on the cast.
			return (int)outputParameter.Value;
		}

		/// <summary>
		/// Gets a list of default exempted devices. 
		/// </summary>
		/// <param name="defaultLevelNone">Indicates whether to return exempted devices with level none</param>
		/// <returns>The list of default exempted devices</returns>
		internal DataTable FetchAllDefaultExemptedDevices(int defaultLevelNone)
		{
			GeneralCommandMetadata generalCommandMetadata = new GeneralCommandMetadata(@"dbo.ExemptedDeviceDefaultExemptedDevicesGetAll");
			// Passed straight to the procedure as an int flag.
			generalCommandMetadata.AddParameter(@"@DefaultLevelNone", defaultLevelNone);
			return base.ExecuteAndReturnDataTable(generalCommandMetadata);
		}

		/// <summary>
		/// Sets whether or not the device is exempted for all policies
		/// </summary>
		/// <param name="exemptedDeviceID">The exempted device</param>
		/// <param name="exemptionLevel">The exemption level</param>
		/// <param name="forceForAll">Whether or not the device is exempt for all policies</param>
		internal void ExemptedDeviceExemptForPoliciesSet(int exemptedDeviceID, int exemptionLevel, bool forceForAll)
		{
			GeneralCommandMetadata generalCommandMetadata = new GeneralCommandMetadata(@"dbo.ExemptedDeviceExemptForPoliciesSet");
			generalCommandMetadata.AddParameter(@"@ExemptedDeviceID", exemptedDeviceID);
			generalCommandMetadata.AddParameter(@"@ExemptionLevel", exemptionLevel);
			// A bool is sent; how it affects each policy is decided by the procedure.
			generalCommandMetadata.AddParameter(@"@ForceForAll", forceForAll);
			base.ExecuteWithTransaction(generalCommandMetadata);
		}
	}
}
