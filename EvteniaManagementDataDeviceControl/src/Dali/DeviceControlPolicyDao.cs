namespace Evtenia.Management.Data.DeviceControl.Dali
{
	using System.Collections.Generic;
	using System.Data;
	using Evtenia.Management.Data.Common.Dali;
	using Evtenia.Management.DeviceControl.Dali;

	/// <summary>
	/// DAO class for device control polciy data.
	/// </summary>
	public sealed class DeviceControlPolicyDao : TDaoEx<IDeviceControlPolicyDto, DeviceControlPolicyDto, DeviceControlPolicySql, DeviceControlPolicyDataDefinition>, IDeviceControlPolicyDao
	{ 		
		/// <summary>
		/// Constructor for a non-transactional Dao
		/// </summary>
		public DeviceControlPolicyDao() : base()
		{
		}

		/// <summary>
		/// Constructor for transactional Daos
		/// </summary>
		/// <param name="scc">A <see cref="Evtenia.Management.Dali.ISqlConnectionContext">
		/// ISqlConnectionContext</see> to be used by this Dao.</param>
		public DeviceControlPolicyDao(ISqlConnectionContext scc) : base(scc)
		{
		}


		/// <summary>
		/// Returns a dictionary of common policy properties
		/// </summary>
		/// <returns>Dictionary of properties</returns>
		public new IDictionary<string, int> GetPolicyNames()
		{
			// Reads only policies of the device control type (16), through the type filter in
			// DeviceControlPolicySql.
			DeviceControlPolicySql policySql = new DeviceControlPolicySql();
			policySql.SqlConnectionContext = base.SqlContext;
			DataTable resultDataTable = policySql.FetchAll();
			// The column map for the Dto interface translates result columns into PolicyDto
			// members.
			ICrudCommandMetadata crudCommandMetadata = base.SqlContext.PersisterFactoryMap[DtoInterfaceType].CrudCommandMetadata;
			// One PolicyDto is reused for every row; only its Name and Id are copied out, so reuse
			// is harmless.
			PolicyDto policyDto = new PolicyDto();
			IDictionary<string, int> policyNameIdPairs = new Dictionary<string, int>();
			foreach (DataRow row in resultDataTable.Rows)
			{
				policyDto.ReadFromDataRow(row, crudCommandMetadata.MemberToColumnMap);
				// Indexer assignment, not Add: if two policies share a name, the later row's id
				// wins instead of throwing.
				policyNameIdPairs[policyDto.Name] = policyDto.Id;
			}
			return policyNameIdPairs;
		}

		/// <summary>
		/// Retrieves the id of the default policy
		/// </summary>
		/// <returns>The id of the default policy</returns>
		public int GetDefaultPolicyId()
		{
			DeviceControlPolicySql policySql = new DeviceControlPolicySql();
			policySql.SqlConnectionContext = base.SqlContext;
			// Throws through the assertion in DeviceControlPolicySql if the procedure returns no
			// id.
			return policySql.GetDefaultPolicyId();
		}

		/// <summary>
		/// Sets a policy to be the default policy
		/// </summary>
		/// <param name="policyId">The id of the policy to be defaulted</param>
		public void SetDefaultPolicyId(int policyId)
		{
			DeviceControlPolicySql policySql = new DeviceControlPolicySql();
			policySql.SqlConnectionContext = base.SqlContext;
			// Runs inside a transaction through ExecuteWithTransaction.
			policySql.SetDefaultPolicyId(policyId);
		}
	}
}
