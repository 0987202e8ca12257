using System;

namespace Evtenia.Management.Services
{
	/// <summary>
	/// Interface for the ServicesCore COM object.
	/// </summary>	
	[System.Runtime.InteropServices.ComVisible(true)]
	[System.Runtime.InteropServices.GuidAttribute("B1A0D0BD-E443-4f94-8D47-BDD90F0A1C58")]
	public interface IServicesCore
	{
		/// <summary>
		/// Retrieves a service.
		/// </summary>
		/// <param name="serviceNameArg">the name of the service being retrieved</param>
		/// <returns>the service</returns>
		object GetService(String serviceNameArg);
	}
}
