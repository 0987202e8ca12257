using System;
using System.Runtime.InteropServices;

namespace Evtenia.Management {
	/// <summary>
	/// Enumeration providing a list of valid/supported policy comparison results.
	/// </summary>
	[Guid("8338E7ED-89E7-4ead-BDF1-9EC36020A333")]
	[ComVisible(true)]
	public enum PolicyComparisonResult {
		/// <summary>
		/// This is the value returned by the <see cref="IPolicyManager.Compare"/>
		/// when comparing two identical policies. 
		/// </summary>
		Same = 0 ,

		/// <summary>
		/// This is the value returned by the <see cref="IPolicyManager.Compare"/>
		/// when comparing two non-identical policies. 
		/// </summary>
		Diff = 1,
		
		/// <summary>
		/// This is the value returned by the <see cref="IPolicyManager.Compare"/>
		/// when the comparison cannot take place due to missing references. 
		/// </summary>
		NoRef = 2,
		
		/// <summary>
		/// This is the value returned by the <see cref="IPolicyManager.Compare"/>
		/// when the comparison cannot take place due to invalid input policy
		/// </summary>
		Failure = 3
	}
}
