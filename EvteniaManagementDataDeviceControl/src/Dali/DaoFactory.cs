namespace Evtenia.Management.Data.DeviceControl.Dali
{
	using Evtenia.Management.Dali;

	/// <summary>
	/// Dao creator class.	
	/// </summary>
	/// <seealso cref="Evtenia.Management.DeviceControl.Dali.IDaoFactory">IDaoFactory</seealso>
	public class DaoFactory : Evtenia.Management.DeviceControl.Dali.IDaoFactory
	{ 		
		/// <summary>
		/// DAO factory constructor
		/// </summary>
		/// <param name="persistSession">The IPersistSession containing connection data</param>
		public DaoFactory(IPersistSession persistSession)
		{
			// Fails fast on a null session so no factory exists without a connection context.
			Utils.AssertNullParameter(persistSession, @"DaoFactory");
			// Only sessions that also implement IPersistSessionContext expose the SQL connection
			// context; any other session type fails the assertion below.
			IPersistSessionContext persistSessionContext = persistSession as IPersistSessionContext;
			Utils.AssertThatObjectIsNotNull(persistSessionContext, "cast to IPersistSessionContext");
			// Every Dao this factory creates shares this one context, so they all take part in the
			// same connection and transaction.
			m_scc = persistSessionContext.SqlConnectionContext;
		}


		/// <summary>
		/// Create a IExemptedDeviceDao
		/// </summary>
		/// <returns>An IExemptedDeviceDao implementation</returns>
		public Evtenia.Management.DeviceControl.Dali.IExemptedDeviceDao CreateExemptedDeviceDao()
		{
			// Built on the shared context, so work done by this Dao joins the session's
			// transaction.
			return new ExemptedDeviceDao(m_scc);
		}

		/// <summary>
		/// Create a IExemptionDetailDao
		/// </summary>
		/// <returns>An IExemptionDetailDao implementation</returns>
		public Evtenia.Management.DeviceControl.Dali.IExemptionDetailDao CreateExemptionDetailDao()
		{
			return new ExemptionDetailDao(m_scc);
		}

		/// <summary>
		/// Create an IDeviceControlPolicyDao
		/// </summary>
		/// <returns>An IDeviceControlPolicyDao implementation</returns>
		public Evtenia.Management.DeviceControl.Dali.IDeviceControlPolicyDao CreateDeviceControlPolicyDao()
		{
			return new DeviceControlPolicyDao(m_scc);
		}


		private ISqlConnectionContext m_scc;
	}
}
