/*
 * Maps exempted device records to stored procedures and table columns, so the generic DAO can
 * insert, select, update and delete ExemptedDeviceDto rows and load the exemption details that
 * reference a device.
 */
namespace Evtenia.Management.Data.DeviceControl
{
	using System;
	using System.Data;
	using Evtenia.Management.DeviceControl.Dali;
	using Evtenia.Management.Dali;

	/// <summary>
	/// Mapping of commands and names needed by <see cref="Evtenia.Management.Dali.CrudPersister">CrudPersister</see> for name based persist operations.
	/// </summary>
	internal sealed class ExemptedDeviceDataDefinition : CrudCommandMetadata
	{
		public ExemptedDeviceDataDefinition() : base("ExemptedDevice")
		{
			base.AddCommandName(CrudOperation.Insert, @"dbo.ExemptedDeviceAdd");
			base.AddCommandName(CrudOperation.Select, @"dbo.ExemptedDeviceGet");
			base.AddCommandName(CrudOperation.Update, @"dbo.ExemptedDeviceUpdate");
			base.AddCommandName(CrudOperation.Delete, @"dbo.ExemptedDeviceDelete");

			// The member strings must match the ones ExemptedDeviceDto passes to FindColumnName in
			// SaveToDataRow and ReadFromDataRow, so renaming one side alone breaks the lookup. The
			// Dto's own row methods leave m_id to the base call.
			base.AddMemberToColumnMapEntry( new MemberToColumnMapEntry( @"m_id",  "ID",  typeof(Int32),  SqlDbType.Int ) );
			base.AddMemberToColumnMapEntry( new MemberToColumnMapEntry( @"m_deviceTypeId",  "DeviceTypeID",  typeof(Int32),  SqlDbType.Int ) );
			// The NVarChar sizes (256 here, 200 for model and instance, 512 for comment) cap the
			// parameter length.
			base.AddMemberToColumnMapEntry( new MemberToColumnMapEntry( @"m_deviceDescription",  "DeviceDescription",  typeof(String),  SqlDbType.NVarChar, 256 ) );
			base.AddMemberToColumnMapEntry( new MemberToColumnMapEntry( @"m_deviceModel",  "DeviceModel",  typeof(String),  SqlDbType.NVarChar, 200 ) );
			base.AddMemberToColumnMapEntry( new MemberToColumnMapEntry( @"m_deviceInstance",  "DeviceInstance",  typeof(String),  SqlDbType.NVarChar, 200 ) );
			base.AddMemberToColumnMapEntry( new MemberToColumnMapEntry( @"m_comment",  "Comment",  typeof(String),  SqlDbType.NVarChar, 512 ) );
			base.AddMemberToColumnMapEntry( new MemberToColumnMapEntry( @"m_defaultExemptionLevel",  "DefaultExemptionLevel",  typeof(Int32),  SqlDbType.Int) );

			// Serves ExemptedDeviceDto.ExemptionDetails. Only a fetch command is registered here,
			// so device-to-detail links are written through the exemption detail definition's
			// update command.
			base.RelationFetchCommands.Add(typeof(IExemptionDetailDto),
				new RelationCommandMetadata(@"dbo.ExemptedDeviceDetailsGet", "@ExemptedDeviceID"));
		}
	}
}
