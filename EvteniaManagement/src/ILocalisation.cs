/*
 * Declares a COM-visible contract with a settable language string, plus an enum of localisable
 * object kinds.
 */
using System;

namespace Evtenia.Management
{

	[System.Runtime.InteropServices.Guid("9AD9CADC-C282-41be-8976-FEC05E017CB4")]
	[System.Runtime.InteropServices.ComVisible(true)]
	public interface ILocalisation
	{
		string Language { get; set; }
	}

	/// <summary>
	/// Members start at one, so a default zero value matches neither member.
	/// </summary>
	public enum ILocalisationObjectType
	{
		TagCategories = 1,
		TagValues = 2
	}
}
