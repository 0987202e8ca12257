using System;
using System.Runtime.InteropServices;

namespace Evtenia.Management.DataControl 
{	
	/// <summary>This interface declares a simple expression. Simple expressions have a near distance setting.</summary>
	[ComVisible(true), Guid("39947B3A-D05B-4f82-9826-27D39331DDE7")]	
	public interface ISimpleExpression : IExpression, ICloneable 
	{
		/// <summary>This property allows to get and set the near distance.</summary>
		uint NearDistance { get; set; }
	}
}  
