namespace Evtenia.Management.Data.DeviceControl.Dali
{
	using System;
	using System.Collections.Generic;
	using Evtenia.Management.Data.Common.Dali;
	using Evtenia.Management.DeviceControl.Dali;

	/// <summary>
	/// Represents a Device Control Policy.
	/// </summary>
	public class DeviceControlPolicyDto : PolicyDto, IDeviceControlPolicyDto
	{ 		
		/// <summary>
		/// Constructor.
		/// </summary>
		public DeviceControlPolicyDto()
		{
			// Must match m_policyType in DeviceControlPolicySql (16), or these policies fall
			// outside the lists and defaults fetched there.
			base.Type = (int)PolicyType.DeviceControl;
		}


		/// <summary>
		/// Returns the type of this IDto.
		/// </summary>
		/// <value>Type</value>
		public override Type IDtoType
		{
			get
			{
				return typeof(IDeviceControlPolicyDto);
			}
		}

		/// <summary>
		/// The exemption details for this policy. The return value is a dictionary of
		/// device/exemption detail pairs
		/// </summary>
		/// <value>IDictionary of pairs</value>
		public IDictionary<IExemptedDeviceDto, IExemptionDetailDto> Exemptions
		{
			get
			{
				// Loaded once on first access and cached; later database changes are not seen by
				// this instance.
				if (m_exemptionDetails == null)	
				{
					ExemptionDetailDao exemptionDetailDao = new ExemptionDetailDao(base.SqlContext);
					// Fetches details by relation using dbo.PolicyExemptionsGet with this policy's
					// Id.
					TracedList<IExemptionDetailDto> details = exemptionDetailDao.FetchObjectsReferencedByRelation(Id, IDtoType);
					List<IExemptedDeviceDto> exemptedDevices = new List<IExemptedDeviceDto>();
					for (int i = 0; i < details.Count; ++i)
					{
						// Reading Device on each detail can issue a further query per detail.
						exemptedDevices.Add(details[i].Device);
					}
					// Keys and values pair up by index. Two details whose devices compare equal
					// would collide as keys.
					m_exemptionDetails = new TracedDictionary<IExemptedDeviceDto, IExemptionDetailDto>(exemptedDevices, details);
					// Cleared so a freshly loaded dictionary does not count as a pending change.
					m_exemptionDetails.ModifiedFlag = false;
				}

				return m_exemptionDetails;
			}
		}
		private TracedDictionary<IExemptedDeviceDto, IExemptionDetailDto> m_exemptionDetails;
	}
}
