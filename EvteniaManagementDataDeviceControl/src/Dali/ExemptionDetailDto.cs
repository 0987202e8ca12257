namespace Evtenia.Management.Data.DeviceControl.Dali
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using Evtenia.Management.DeviceControl.Dali;

	/// <summary>
	/// Defines exemption details relating to a particular <see cref="IExemptedDeviceDto"> IExemptedDeviceDto </see>
	/// </summary>
	public class ExemptionDetailDto : UnitOfWorkObject, IExemptionDetailDto
	{	
		/// <summary>
		/// Default constructor, required for datalayer instanciation.
		/// </summary>
		public ExemptionDetailDto() : base()
		{
		}

		/// <summary>
		/// Constructor for building a new exemption detail
		/// </summary>
		/// <param name="id">Id for this expemtion detail</param>
		/// <param name="exemptionLevel">Exemption level</param>
		internal ExemptionDetailDto(int id, int exemptionLevel) : this ()
		{
			m_id = id;
			m_exemptionLevel = exemptionLevel;
		}


		/// <summary>
		/// Sets an IExemptedDeviceDto as the target for this exception detail
		/// </summary>
		/// <remarks>
		/// We cannot simply call the base getter in the setter, since this member
		/// is also referenced by DeviceControlPolicyDto.Exemptions. So it is neccessary to
		/// explicitly reference the ExemptedDeviceDto type.
		/// </remarks>
		/// <value>IExemptedDeviceDto</value>
		internal IExemptedDeviceDto TheDevice
		{
			set
			{
				Utils.AssertNullParameter(value, @"internal set TheDevice");
				// The device is set only the first time; if m_devices is already loaded, later
				// assignments are ignored.
				if (m_devices == null)
				{
					ExemptedDeviceDao exemptedDeviceDao = new ExemptedDeviceDao(base.SqlContext);
					// Uses dbo.ExemptionDetailDeviceGet with this detail's Id.
					m_devices = exemptedDeviceDao.FetchObjectsReferencedByRelation(Id, IDtoType);
					if (m_devices.Count == 0)
					{	// If the detail isn't yet persisted it won't be referencing any devices.
						m_devices.Add(value);
					}
					// The passed value becomes the device even when stored devices were found.
					m_Device = value;
				}
			}
		}

		/// <summary>
		/// Exemption level
		/// </summary>
		/// <value>ExemptionLevel</value>
		public int ExemptionLevel
		{
			get
			{
				return m_exemptionLevel;
			}
			set
			{
				m_exemptionLevel = value;
			}
		}

		/// <summary>
		/// Exempted device referenced by this detail.
		/// </summary>
		/// <value>IExemptedDeviceDto</value>
		public IExemptedDeviceDto Device
		{
			get
			{
				if (m_devices == null)
				{					
					ExemptedDeviceDao exemptedDeviceDao = new ExemptedDeviceDao(base.SqlContext);
					m_devices = exemptedDeviceDao.FetchObjectsReferencedByRelation(Id, IDtoType);
					// If no device is linked, m_Device stays null and null is returned.
					if (m_devices.Count > 0)
					{
						m_Device = m_devices[0]; // There is only ever 1 device per detail
					}
				}
				return m_Device;
			}	
		}

		/// <summary>
		/// Returns the type of this IDto.
		/// </summary>
		/// <value>Type</value>
		public override Type IDtoType
		{
			get
			{
				return typeof(IExemptionDetailDto);
			}
		}


		/// <summary>
		/// Returns the data for this Dto as a DataRow
		/// </summary>
		/// <param name="dr">The target column.</param>
		/// <param name="nameMap">IMemberToColumnMap</param>
		public override void SaveToDataRow(DataRow dr, IMemberToColumnMap nameMap)
		{
			base.SaveToDataRow(dr, nameMap);
			dr[nameMap.FindColumnName(@"m_exemptionLevel")] = m_exemptionLevel;
			// m_exemptedDeviceId is only filled by ReadFromDataRow; a detail that was never read
			// writes 0 here.
			dr[nameMap.FindColumnName(@"m_exemptedDeviceId")] = m_exemptedDeviceId;
		}

		/// <summary>
		/// Populates the dto from a DataRow
		/// </summary>
		/// <param name="dr">The DataRow to copy data from</param>
		/// <param name="nameMap">IMemberToColumnMap</param>
		public override void ReadFromDataRow(DataRow dr, IMemberToColumnMap nameMap)
		{
			base.ReadFromDataRow(dr, nameMap);
			m_exemptionLevel = Utils.ObjToInt(dr[nameMap.FindColumnName(@"m_exemptionLevel")]);
			m_exemptedDeviceId = Utils.ObjToInt(dr[nameMap.FindColumnName(@"m_exemptedDeviceId")]);
		}

		/// <summary>
		/// Override of object responsibility to determine whether two objects are the same
		/// </summary>
		/// <param name="obj">The object to compare this object to</param>
		/// <returns>Boolean indicating if the two objects are the same</returns>
		public override bool Equals(object obj)
		{
			if (obj == null) 
			{ 
				return false; 
			}
			ExemptionDetailDto rhs = obj as ExemptionDetailDto;
			if (rhs == null)
			{
				return false;
			}
			// The Id and the exemption level are both compared, so distinct details with the same
			// level do not count as equal.
			return rhs.Id == Id && rhs.m_exemptionLevel == m_exemptionLevel;
		}

		/// <summary>
		/// Override of object resposibility to return a hash code
		/// </summary>
		/// <returns>Hashcode</returns>
		public override int GetHashCode()
		{
			// Matches Equals by hashing only the exemption level.
			return m_exemptionLevel.GetHashCode();
		}


		/// <summary>
		/// Exemption level
		/// </summary>
		private int m_exemptionLevel;

		/// <summary>
		/// Device exempted by this exemption detail
		/// </summary>
		private IExemptedDeviceDto m_Device;

		/// <summary>
		/// The ID of the exempted device
		/// </summary>
		private int m_exemptedDeviceId;

		/// <summary>
		/// List of devices exempted by this detail
		/// </summary>
		private IList<IExemptedDeviceDto> m_devices;
	}
}
