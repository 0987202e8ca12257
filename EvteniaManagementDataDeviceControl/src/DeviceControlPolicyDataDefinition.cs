/*
 * Extends the base policy definition with the stored procedures that load and rewrite the
 * exemption details linked to a device control policy.
 */
namespace Evtenia.Management.Data.DeviceControl
{
	using Evtenia.Management.Dali;
	using Evtenia.Management.Data.Common;
	using Evtenia.Management.DeviceControl.Dali;

	/// <summary>
	/// Describes the DeviceControlPolicy data
	/// </summary>
	public sealed class DeviceControlPolicyDataDefinition : PolicyDataDefinition
	{ 		
		/// <summary>
		/// Constructor
		/// </summary>
		public DeviceControlPolicyDataDefinition() : base()
		{	
			// Reads a policy's exemption details, passing the policy id as @PolicyID.
			base.RelationFetchCommands.Add(typeof(IExemptionDetailDto),
				new RelationCommandMetadata(@"dbo.PolicyExemptionsGet", "@PolicyID"));

			// Replaces the policy's detail links with the ids passed in @ExemptionDetailIDList.
			base.RelationUpdateCommands.Add(typeof(IExemptionDetailDto),
				new RelationUpdateMetadata(@"dbo.PolicyExemptionDetailMappingUpdate", "@PolicyID", "@ExemptionDetailIDList"));
		}
	}
}
