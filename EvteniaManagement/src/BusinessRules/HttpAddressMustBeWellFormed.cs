/////////////////////////////////////////////////////////////////////

/**
 *
 * \file "HttpAddressMustBeWellFormed.cs"
 *
 * \brief HttpAddressMustBeWellFormed class
 *
**/

using System;

namespace Evtenia.Management.BusinessRules {

	public sealed class HttpAddressMustBeWellFormed : BusinessRule {
		private const int ID = 1;

		public HttpAddressMustBeWellFormed( string fieldName, object holder, ValueGetter valueGetter )
			: base( ID, fieldName, holder, valueGetter ) { }

		protected override bool Test() {
			string candidate = (string) GetValue();
			Uri checker = null;

			try {
				// A null candidate makes this constructor throw ArgumentNullException, which is
				// not caught here.
				checker = new Uri( candidate, UriKind.Absolute );
			} catch( UriFormatException ) {
				return false;
			}

			return (checker != null) &&
			       (checker.Scheme == Uri.UriSchemeHttp || checker.Scheme == Uri.UriSchemeHttps) &&
			       string.IsNullOrEmpty( checker.UserInfo ) &&
			       checker.IsAbsoluteUri &&
			       !checker.OriginalString.StartsWith( checker.Scheme + "://@" );
		}
	}
}
