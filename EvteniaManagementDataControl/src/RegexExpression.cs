/*
 * Marks an expression as a regular expression: SetExpression passes EExpressionType.IS_REGEXP to
 * the base class, which does the syntax check and reports the error offset.
 */
using ExpressionCheckerLib;

namespace Evtenia.Management.DataControl
{
    /// <summary>
    /// Regular expression class.
    /// </summary>
    internal class RegexExpression : ExpressionBase
    {
        #region Constructor

        public RegexExpression(ISyntaxChecker syntaxChecker)
            : base(syntaxChecker)
        {
        }

        #endregion

        #region CopyConstructor
        public RegexExpression(RegexExpression expression)
            : base(expression)
        {
        }
        #endregion

        #region IExpression Members

        public override ExpressionCheckResult SetExpression(string expression, out int offset)
        {
            return SetExpression(EExpressionType.IS_REGEXP, expression, out offset);
        }

        #endregion

        #region ICloneable Members

        public override object Clone()
        {
            // Builds the clone through the copy constructor, so the base class decides which state
            // the clone carries.
            return new RegexExpression(this);
        }

        #endregion

    }
}
