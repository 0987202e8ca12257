namespace Evtenia.Management.Data.DeviceControl.Dali
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Collections.ObjectModel;
	using Evtenia.Management.DeviceControl.Dali;

	/// <summary>
	/// <para> Defines a Dto for device exclusions or exemptions. An exemption is a
	/// device that should not be included by anyone in a particular policy
	/// (which is specified where the exemption is referenced). There can
	/// be various exemptions for each device exemption.</para>
	/// </summary>
	public class ExemptedDeviceDto : UnitOfWorkObject, IExemptedDeviceDto
	{	
		/// <summary>
		/// Default constructor
		/// </summary>
		public ExemptedDeviceDto() : base()
		{
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="deviceTypeId">Machine typeId</param>
		/// <param name="deviceDescription">Description</param>
		/// <param name="deviceModel">Model</param>
		/// <param name="deviceInstance">Instance</param>
		internal ExemptedDeviceDto(int deviceTypeId, string deviceDescription, string deviceModel, string deviceInstance) : this()
		{
			// Id is left unset here; this constructor describes a device not yet matched to a
			// stored row.
			m_deviceTypeId = deviceTypeId;
			m_deviceDescription = deviceDescription;
			m_deviceModel = deviceModel;
			m_deviceInstance = deviceInstance;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="id">Exempted device id</param>
		/// <param name="deviceTypeId">Device type id</param>
		/// <param name="deviceDescription">Description</param>
		/// <param name="deviceModel">Model</param>
		/// <param name="deviceInstance">Instance</param>
		/// <param name="defaultExemptionLevel">Default exemption level</param>
		/// <param name="comment">Comments</param>
		internal ExemptedDeviceDto( int id,
			int deviceTypeId,
			string deviceDescription,
			string deviceModel,
			string deviceInstance,
			int defaultExemptionLevel,
			string comment) : this(deviceTypeId, deviceDescription, deviceModel, deviceInstance)
		{
			m_id = id;
			m_defaultExemptionLevel = defaultExemptionLevel;
			m_comment = comment;
		}


		/// <summary>
		/// Comment about this device
		/// </summary>
		/// <value>Comment</value>
		public string Comment
		{
			get
			{
				return m_comment;
			}
			set
			{
				m_comment = value;
			}
		}

		/// <summary>
		/// The default exemption level for this device
		/// </summary>
		/// <value>DefaultExemptionLevel</value>
		public int DefaultExemptionLevel
		{
			get
			{
				return m_defaultExemptionLevel;
			}
			set
			{
				m_defaultExemptionLevel = value;
			}
		}

		/// <summary>
		/// A description of the device
		/// </summary>
		/// <value>DeviceDescription</value>
		public string DeviceDescription
		{
			get
			{
				return m_deviceDescription;
			}
			set
			{
				m_deviceDescription = value;
			}
		}

		/// <summary>
		/// Instance of the device.
		/// </summary>
		/// <example>
		/// Name of current user 
		/// </example>
		/// <value>DeviceInstance</value>
		public string DeviceInstance
		{
			// No setter: instance, model and type id are set only through constructors or
			// ReadFromDataRow, because together with the description they identify the device in
			// the find-or-create procedure.
			get
			{
				return m_deviceInstance;
			}
		}

		/// <summary>
		/// Model of the device
		/// </summary>
		/// <example>
		/// 'Apple iPod USB Device'
		/// </example>
		/// <value>DeviceModel</value>
		public string DeviceModel
		{
			get
			{
				return m_deviceModel;
			}
		}

		/// <summary>
		/// Type of platform, OS, Device, etc.
		/// This is a property in the base class as well.
		/// </summary>
		/// <treatasenum>PlatformId</treatasenum>
		/// <value>DeviceTypeId</value>
		public int DeviceTypeId
		{
			get
			{
				return m_deviceTypeId;
			}
		}

		/// <summary>
		/// Returns a collection of exemption details that this device relates to
		/// </summary>
		/// <value>ReadOnlyCollection of details</value>
		public ReadOnlyCollection<IExemptionDetailDto> ExemptionDetails
		{
			get
			{
				// Cached after first load; a detail added later is not seen by this instance.
				if (m_exemptionDetails == null)
				{					
					ExemptionDetailDao exemptionDetailDao = new ExemptionDetailDao(base.SqlContext);
					// Copied into a List so AsReadOnly below can wrap it.
					m_exemptionDetails = new List<IExemptionDetailDto>(exemptionDetailDao.FetchObjectsReferencedByRelation(Id, IDtoType));
				}

				return m_exemptionDetails.AsReadOnly();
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
				return typeof(IExemptedDeviceDto);
			}
		}

		/// <summary>
		/// Returns the data for this Dto as a DataRow
		/// </summary>
		/// <param name="dr">The target column.</param>
		/// <param name="nameMap">IMemberToColumnMap</param>
		public override void SaveToDataRow(DataRow dr, IMemberToColumnMap nameMap)
		{
			// The base writes the shared members, such as m_id, before the device columns.
			base.SaveToDataRow(dr, nameMap);
			// Each key must match a member name registered in ExemptedDeviceDataDefinition, or the
			// column lookup fails.
			dr[nameMap.FindColumnName(@"m_deviceTypeId")] = m_deviceTypeId;
			dr[nameMap.FindColumnName(@"m_deviceModel")] = m_deviceModel;
			dr[nameMap.FindColumnName(@"m_deviceDescription")] = m_deviceDescription;
			dr[nameMap.FindColumnName(@"m_deviceInstance")] = m_deviceInstance;
			dr[nameMap.FindColumnName(@"m_comment")] = m_comment;
			dr[nameMap.FindColumnName(@"m_defaultExemptionLevel")] = m_defaultExemptionLevel;
		}

		/// <summary>
		/// Populates the dto from a DataRow
		/// </summary>
		/// <param name="dr">The DataRow to copy data from</param>
		/// <param name="nameMap">IMemberToColumnMap</param>
		public override void ReadFromDataRow(DataRow dr, IMemberToColumnMap nameMap)
		{
			base.ReadFromDataRow(dr, nameMap);
			// Read through Utils conversions, so null column values get converted before
			// assignment.
			m_comment = Utils.ObjToString(dr[nameMap.FindColumnName(@"m_comment")]);
			m_deviceTypeId = Utils.ObjToInt(dr[nameMap.FindColumnName(@"m_deviceTypeId")]);
			m_deviceDescription = Utils.ObjToString(dr[nameMap.FindColumnName(@"m_deviceDescription")]);
			m_deviceModel = Utils.ObjToString(dr[nameMap.FindColumnName(@"m_deviceModel")]);
			m_deviceInstance = Utils.ObjToString(dr[nameMap.FindColumnName(@"m_deviceInstance")]);
			m_defaultExemptionLevel = Utils.ObjToInt(dr[nameMap.FindColumnName(@"m_defaultExemptionLevel")]);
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
			ExemptedDeviceDto rhs = obj as ExemptedDeviceDto;
			if (rhs == null)
			{
				return false;
			}

			// Compares field values, not Id, so two rows with identical fields count as equal.
			// Comment and default level are part of equality.
			return (rhs.m_deviceTypeId == m_deviceTypeId &&
				rhs.m_deviceModel == m_deviceModel &&
				rhs.m_deviceInstance == m_deviceInstance &&
				rhs.m_deviceDescription == m_deviceDescription &&
				rhs.m_comment == m_comment &&
				rhs.m_defaultExemptionLevel == m_defaultExemptionLevel);
		}

		/// <summary>
		/// Override of object resposibility to return a hash code
		/// </summary>
		/// <returns>Hashcode</returns>
		public override int GetHashCode()
		{
			// XOR of the fields compared in Equals, less the description, so equal objects still
			// hash alike. Calls GetHashCode on the string fields, so each must be non-null; they
			// start as string.Empty.
			return m_deviceTypeId.GetHashCode() ^ 
				m_deviceModel.GetHashCode() ^ 
				m_deviceInstance.GetHashCode() ^ 
				m_comment.GetHashCode() ^ 
				m_defaultExemptionLevel.GetHashCode();
		}


		private int m_deviceTypeId;
		private string m_deviceModel = string.Empty;
		private string m_deviceInstance = string.Empty;
		private string m_deviceDescription = string.Empty;
		private string m_comment = string.Empty;
		private int m_defaultExemptionLevel;
		/// <summary>
		/// Lazy cache for ExemptionDetails; null means not yet loaded.
		/// </summary>
		private List<IExemptionDetailDto> m_exemptionDetails;
	}
}
