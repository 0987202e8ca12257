namespace Evtenia.Management.Services.Com
{
	/// <summary>
	/// Interface for the Application COM object.
	/// </summary>	
	[System.Runtime.InteropServices.ComVisible(true)]
	[System.Runtime.InteropServices.GuidAttribute("3F6D0947-B536-4f89-8A3F-B8B19EF34E35")]
	public interface IApplication
	{
		/// <summary>
		/// Gets the database access configuration.
		/// </summary>
		IDatabaseAccessConfiguration DatabaseAccessConfiguration { get; }

		/// <summary>
		/// Gets the database access configuration for evtenia composite configuration
		/// </summary>
		IDatabaseAccessConfiguration DatabaseAccessConfigurationForEvteniaSecurity { get; }		

		/// <summary>
		/// Gets the services core.
		/// </summary>
		IServicesCore Services { get; }

		/// <summary>
		/// Gets the client services core.
		/// </summary>
		IServicesCore ClientServices { get; }

		/// <summary>
		/// Gets the messaging object.
		/// </summary>
		IMessaging Messaging { get; }

		/// <summary>
		/// Gets the user session object.
		/// </summary>
		IUserSession UserSession { get; }
	}
}
