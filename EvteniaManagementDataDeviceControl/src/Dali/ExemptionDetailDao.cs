namespace Evtenia.Management.Data.DeviceControl.Dali
{
	using Evtenia.Management.Data.Common.Dali;
	using Evtenia.Management.DeviceControl.Dali;

	/// <summary>
	/// DAO for IExemptionDetailDto
	/// </summary>
	/// <seealso cref="Evtenia.Management.DeviceControl.Dali.IExemptionDetailDao">IExemptionDetailDao</seealso>
	internal class ExemptionDetailDao : TDaoEx<IExemptionDetailDto, ExemptionDetailDto, ExemptionDetailSql, ExemptionDetailDataDefinition>, IExemptionDetailDao
	{	
		/// <summary>
		/// Constructor for a non-transactional Dao
		/// </summary>
		public ExemptionDetailDao() : base()
		{
		}


		/// <summary>
		/// Constructor for transactional Daos
		/// </summary>
		/// <param name="scc">A <see cref="Evtenia.Management.Dali.ISqlConnectionContext">
		/// ISqlConnectionContext</see> to be used by this Dao.</param>
		internal ExemptionDetailDao(ISqlConnectionContext scc) : base(scc)
		{
		}


		/// <summary>
		/// Creates a new exemption detail for the given exempted device. The exemption detail is not yet saved.
		/// </summary>
		/// <param name="exemptedDeviceDto">The device to create the exception detail for</param>
		/// <returns>The new exemption detail</returns>
		public IExemptionDetailDto CreateNew(IExemptedDeviceDto exemptedDeviceDto)
		{
			// Rejects a null device before any Dto is created.
			Utils.AssertNullParameter(exemptedDeviceDto, @"ExemptionDetailDao");
			// The cast holds because this Dao's concrete Dto type is ExemptionDetailDto.
			ExemptionDetailDto ret = (ExemptionDetailDto)(CreateNew());
			// Goes through the internal setter, which links the device in memory only; nothing is
			// saved.
			ret.TheDevice = exemptedDeviceDto;
			return ret;	
		}
	}
}
