/////////////////////////////////////////////////////////////////////

/**
 *
 * \file "PortNumberMustBeWithinRange.cs"
 *
 * \brief PortNumberMustBeWithinRange class
 *
**/

namespace Evtenia.Management.BusinessRules {

	public class PortNumberMustBeWithinRange : BusinessRule {
		private const int ID = 2;

		public PortNumberMustBeWithinRange( string fieldName, object holder, ValueGetter valueGetter )
			: base( ID, fieldName, holder, valueGetter ) { }

		/// <summary>
		/// The value must be a boxed int, or the unboxing cast fails. The accepted range is
		/// IPEndPoint.MinPort to MaxPort inclusive, 0 to 65535, so 65535 passes and 65536 breaks
		/// the rule.
		/// </summary>
		protected override bool Test() {
			int candidate = (int) GetValue();
			return ( candidate >= System.Net.IPEndPoint.MinPort ) && ( candidate <= System.Net.IPEndPoint.MaxPort );
		}
	}
}
