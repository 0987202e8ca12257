namespace Evtenia.Management.Data.DeviceControl
{
	using System;
	using System.Data;
	using System.Data.SqlClient;
	using Evtenia.Management.Dali;
	using Evtenia.Management.Data.Common.Dali;
	using Evtenia.Management.DeviceControl.Dali;

	/// <summary>
	/// This class is used to call Device Control specific Policy stored procedures.
	/// </summary>
	public sealed class DeviceControlPolicySql : CrudPersister
	{
		/// <summary>
		/// Device control policy type code. It must stay equal to the Type set in
		/// DeviceControlPolicyDto.
		/// </summary>
		private static int m_policyType = (int)PolicyType.DeviceControl;

		/// <summary>
		/// Constructor
		/// </summary>
		public DeviceControlPolicySql() : base()
		{
		}

		/// <summary>
		/// Retrieves a list of device control policies
		/// </summary>
		/// <returns>Datatable of policies properties</returns>
		internal DataTable FetchAll()
		{
			GeneralCommandMetadata generalCommandMetadata = new GeneralCommandMetadata(@"dbo.PolicyListGet");
			generalCommandMetadata.AddParameter(@"@Type", m_policyType);
			return base.ExecuteAndReturnDataTable(generalCommandMetadata);
		}

		/// <summary>
		/// Retrieves the id of the default device control policy
		/// </summary>
		/// <returns>ID of the default policy</returns>
		internal int GetDefaultPolicyId()
		{
			GeneralCommandMetadata generalCommandMetadata = new GeneralCommandMetadata(@"dbo.DefaultPolicyIdGet");
			generalCommandMetadata.AddParameter(@"@PolicyType", m_policyType);
			// The procedure returns the id through this output parameter, not as a result set.
			SqlParameter outputParameter = generalCommandMetadata.AddOutputParameter(@"@PolicyID", SqlDbType.Int);
			base.Execute(generalCommandMetadata);
			Utils.AssertThatObjectIsNotNull(outputParameter.Value, @"Output SQL parameter value");
			// Unboxing cast: a DBNull value would throw here, which the assertion above does not
			// catch.
			return (int)outputParameter.Value;
		}

		/// <summary>
		/// Sets a device control policy to be the default device control policy
		/// </summary>
		/// <param name="policyId">The id of the policy to be defaulted</param>
		internal void SetDefaultPolicyId(int policyId)
		{
			GeneralCommandMetadata generalCommandMetadata = new GeneralCommandMetadata(@"dbo.DefaultPolicyIdSet");
			generalCommandMetadata.AddParameter(@"@PolicyType", m_policyType);
			generalCommandMetadata.AddParameter(@"@PolicyID", policyId);
			// Runs in a transaction, so the default-policy change commits or rolls back as one
			// unit.
			base.ExecuteWithTransaction(generalCommandMetadata);
		}
	}
}
