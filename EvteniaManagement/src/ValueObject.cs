namespace Evtenia.Management {
	using System.Collections.Generic;
	using System.Diagnostics.CodeAnalysis;
	using System.Diagnostics.Contracts;

	/// <summary>
	/// The base class for data that can be modeled as values. All properties and fields are value properties.
	/// </summary>
	/// <remarks>
	/// The value object is the base class for data that can be represented as simple data structures,
	/// rather than entities. All properties and fields are value properties.
	/// The value object can run validation against localized business rules. It also provides features to
	/// inspect and compare the content, but does not implement any notions of identity.
	/// </remarks>
	public abstract class ValueObject:IValueObject {
		/// <summary>
		/// Subclasses define the hash, which is used to inspect and compare content.
		/// </summary>
		public abstract Hash GetObjectHash();

		#region IValidatable methods
		/// <summary>
		/// Implementation of the <c>BusinessRules</c> property in the IValueObject interface.
		/// </summary>
		/// <remarks>
		/// This declaration can be overridden by derived classes in order to implement specific checks
		/// that should be performed in the IsValid and Validate methods. If this is not
		/// overridden the IsValid method will report all items as valid.
		/// </remarks>
		public virtual IList<IBusinessRule> BusinessRules {
			get {
				return new List<IBusinessRule>();
			}
		}

		/// <summary>
		/// Implementation of the <c>IsValid</c> method in the IValueObject interface.
		/// </summary>
		/// <param name="brokenRules">A list to fill with all the rules that failed the test.</param>
		/// <returns>True if data was valid (no errors found), false otherwise.</returns>
		public virtual bool IsValid( IList<IBusinessRule> brokenRules ) {
			// Entries already in brokenRules count against the result, so an empty list must be
			// passed to get a meaningful answer.
			Contract.Requires( brokenRules != null );

			foreach ( IBusinessRule rule in this.BusinessRules ) {
				Contract.Assert( rule != null );
				if ( rule.IsBroken ) brokenRules.Add( rule );
			}
			return brokenRules.Count == 0;
		}

		/// <summary>
		/// Yields nothing when valid; otherwise yields each broken rule once, in rule order.
		/// </summary>
		public virtual System.Collections.IEnumerable Validate() {
			List<IBusinessRule> brokenRules = new List<IBusinessRule>();
			if ( this.IsValid( brokenRules ) ) {
				Contract.Assert( brokenRules.Count == 0 );
				yield break;
			}
			foreach ( IBusinessRule rule in brokenRules ) {
				yield return rule;
			}
		}

		#endregion
	}
}
