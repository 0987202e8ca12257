namespace Evtenia.Management.Data.DeviceControl
{
	using Evtenia.Management.Dali;

	/// <summary>
	/// This class is used to call Device Control specific Exemption Detail stored procedures
	/// </summary>
	internal class ExemptionDetailSql : CrudPersister
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public ExemptionDetailSql()
		{
		}
	}
}
