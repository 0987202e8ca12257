using ExpressionCheckerLib;

namespace Evtenia.Management.DataControl
{
    /// <summary>
    /// Simple expression class - is a string with optional trailing '*' (match what proceeds) plus
    /// distance for checking 'near' proximity of two simple expressions.
    /// </summary>
    internal class SimpleExpression : ExpressionBase, ISimpleExpression
    {
        #region Private Members

        /// <summary> Near distance.</summary>
        private uint m_nearDistance = 100;

        #endregion

        #region Constructor

        public SimpleExpression(ISyntaxChecker syntaxChecker)
            : base(syntaxChecker)
        {
        }

        #endregion

        #region CopyConstructor
        public SimpleExpression(SimpleExpression expression)
            : base(expression)
        {
            m_nearDistance = expression.NearDistance;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Property for near searching.
        /// </summary>
        public uint NearDistance
        {
            get
            {
                return m_nearDistance;
            }

            set
            {
                m_nearDistance = value;
            }
        }

        #endregion

        #region IExpression Members

        /// <summary>
        /// Marks the text as a simple expression for the syntax checker; offset gives the position
        /// of any error.
        /// </summary>
        public override ExpressionCheckResult SetExpression(string expression, out int offset)
        {
            return SetExpression(EExpressionType.IS_SIMPLEXP, expression, out offset);
        }

        #endregion

        #region ICloneable Members

        public override object Clone()
        {
            return new SimpleExpression(this);
        }
        #endregion
    }
}
