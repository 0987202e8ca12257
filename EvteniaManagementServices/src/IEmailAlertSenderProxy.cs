/*
 * Declares the COM-visible interface that exposes a settable IEmailAlertSender through its
 * Implementation property.
 */
using System;

namespace Evtenia.Management.Services
{
	/// <summary>
	/// Interface for the EmailAlertSenderProxy.
	/// </summary>	
	[System.Runtime.InteropServices.ComVisible(true)]
	[System.Runtime.InteropServices.Guid("D946D7EC-7BA1-4fa5-B5C0-DD18414D6ADB")]
	public interface IEmailAlertSenderProxy
	{
		IEmailAlertSender Implementation
		{ get; set; }
	}
}
