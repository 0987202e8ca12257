/*
 * Maps exemption details to their stored procedures and columns, and registers the relation
 * commands that read and rewrite the device a detail points to.
 */
namespace Evtenia.Management.Data.DeviceControl
{
	using System;
	using System.Data;
	using Evtenia.Management.Dali;
	using Evtenia.Management.DeviceControl.Dali;

	/// <summary>
	/// Mapping of commands and names for IExemptionDetailDto
	/// </summary>
	internal sealed class ExemptionDetailDataDefinition : CrudCommandMetadata
	{
		public ExemptionDetailDataDefinition() : base("ExemptionDetail")
		{
			base.AddCommandName(CrudOperation.Insert, @"dbo.ExemptionDetailAdd");
			base.AddCommandName(CrudOperation.Select, @"dbo.ExemptionDetailGet");
			base.AddCommandName(CrudOperation.Update, @"dbo.ExemptionDetailUpdate");
			base.AddCommandName(CrudOperation.Delete, @"dbo.ExemptionDetailDelete");

			base.AddMemberToColumnMapEntry( new MemberToColumnMapEntry( @"m_id",  "ID",  typeof(Int32),  SqlDbType.Int ) );
			base.AddMemberToColumnMapEntry( new MemberToColumnMapEntry( @"m_exemptionLevel",  "ExemptionLevel",  typeof(Int32),  SqlDbType.Int ) );
			// Stored as a plain id column. ExemptionDetailDto saves and reads m_exemptedDeviceId,
			// but its Device property resolves the device through the relation below instead.
			base.AddMemberToColumnMapEntry( new MemberToColumnMapEntry( @"m_exemptedDeviceId",  "ExemptedDeviceID",  typeof(Int32),  SqlDbType.Int ) );

			// Used by ExemptionDetailDto.Device and TheDevice, which call
			// FetchObjectsReferencedByRelation with the detail id.
			base.RelationFetchCommands.Add(typeof(IExemptedDeviceDto),
				new RelationCommandMetadata(@"dbo.ExemptionDetailDeviceGet", "@ExemptionDetailID"));

			// Takes a list of device ids, though Device only ever returns the first device
			// fetched.
			base.RelationUpdateCommands.Add(typeof(IExemptedDeviceDto),
				new RelationUpdateMetadata(@"dbo.ExemptionDetailDeviceMappingUpdate", "@ExemptionDetailID", @"@ExemptedDeviceIDList"));
		}
	}
}
