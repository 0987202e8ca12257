/////////////////////////////////////////////////////////////////////

/**
 *
 * \file "BusinessRule.cs"
 *
 * \brief Business Rule class
 *
 *    "A business rule is simply a statement of constraint(s) that can be described in the absolute propositional functions form:"
 *
 *       http://www.agilemodeling.com/artifacts/businessRule.htm 
 *
**/

using System.Collections.Generic;

namespace Evtenia.Management.BusinessRules {
	/// <summary>
	/// Base for single-field validation rules. Each test reads the current value through the
	/// supplied getter, so a rule sees later changes to the holder rather than a snapshot taken at
	/// construction.
	/// </summary>
	public abstract class BusinessRule : IBusinessRule, IIdentifiable {
		public BusinessRule( int id, string fieldName, object holder, ValueGetter valueGetter ) {
			Contract.Requires( ! string.IsNullOrEmpty( fieldName ) );
			Contract.Requires( valueGetter != null );
			Contract.Requires( holder != null );

			m_id = id;
			m_fieldName = fieldName;
			m_holder = holder;
			m_valueGetter = valueGetter;
		}

		/// <summary>
		/// Appends to brokenRules each rule whose IsBroken is true, in the order of rulesToTest.
		/// Existing entries in brokenRules are kept, so repeated calls on the same list can add
		/// duplicates.
		/// </summary>
		public static void CollectBrokenRules( IList<IBusinessRule> brokenRules, IList<IBusinessRule> rulesToTest ) {
			foreach( IBusinessRule rule in rulesToTest ) {
				if( rule.IsBroken )
					brokenRules.Add( rule );
			}
		}

		public delegate object ValueGetter();

		#region Abstract virtual method overrides
		/// <summary>
		/// Subclasses override this to return true when the value is acceptable. This default
		/// returns false, so a rule without an override always reports itself broken.
		/// </summary>
		protected virtual bool Test() { return false; }
		#endregion

		#region Public properties
		public int Id {
			get { return m_id; }
		}

		public bool IsBroken {
			get { return !Test(); }
		}

		public string FieldName {
			get {
				Contract.Ensures( ! string.IsNullOrEmpty( m_fieldName ) );
				return m_fieldName;
			}
		}

		public object Holder {
			get {
				Contract.Ensures( m_holder != null );
				return m_holder;
			}
		}

		public ValueGetter GetValue {
			get {
				Contract.Ensures( m_valueGetter != null );
				return m_valueGetter;
			}
		}
		#endregion

		#region Private properties
		private readonly int m_id;
		private readonly string m_fieldName;
		private readonly object m_holder;
		private readonly ValueGetter m_valueGetter;
		#endregion
	}
}
