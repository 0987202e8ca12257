/*
 * Holds the state shared by expressions that are validated by a syntax checker: the expression
 * text, which starts empty, and a count and a weight, which both start at 1. Subclasses implement
 * the public SetExpression by calling the protected overload with their own expression type. That
 * overload asks the checker, maps its error code to ExpressionCheckResult and stores the text
 * whatever the outcome. Copies made through the copy constructor share the original's checker
 * object.
 */
using System;
using log4net;
using System.Reflection;
using System.Diagnostics.Contracts;

namespace Evtenia.Management.DataControl
{
    abstract class ExpressionBase: IExpression
    {
        private static readonly ILog m_log =
            LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private uint m_count = 1;
        private string m_expression = "";
        private int m_weight = 1;

        private ExpressionCheckerLib.ISyntaxChecker m_syntaxChecker;

        protected ExpressionBase(ExpressionCheckerLib.ISyntaxChecker syntaxChecker)
        {
            m_syntaxChecker = syntaxChecker;
        }

        /// <summary>
        /// Copies count, text and weight as they stand, so a copy of an invalid expression keeps
        /// the invalid text; the checker reference is shared, not duplicated.
        /// </summary>
        protected ExpressionBase(ExpressionBase expression)
            : this(expression.SyntaxChecker)
        {
            m_count = expression.Count;
            m_expression = expression.Expression;
            m_weight = expression.Weight;
        }

        protected ExpressionCheckerLib.ISyntaxChecker SyntaxChecker
        {
            get { return m_syntaxChecker; }
        }

        /// <summary>
        /// The text is stored before the result is inspected, so Expression reflects the last
        /// attempt even when it failed; callers must look at the returned result. The offset is
        /// copied from the checker's result on every call, including Ok.
        /// </summary>
        protected ExpressionCheckResult SetExpression(ExpressionCheckerLib.EExpressionType expressionType, string expression, out int offset)
        {
            ExpressionCheckerLib.ISyntaxCheckResult result = SyntaxChecker.Check(expressionType, expression);
            ExpressionCheckResult checkError = ConvertErrorType(result.ErrorType);
            m_expression = expression;

            if (checkError != ExpressionCheckResult.Ok)
            {
                m_log.WarnFormat(
                        "Expression \"{0}\" of type \"{1}\" is invalid, syntax checker returned \"{2}\"",
                        expression,
                        expressionType,
                        checkError);
            }

            offset = result.ErrorOffset;
            
            return checkError;
        }

        /// <summary>
        /// The conversion is a plain numeric cast, so it is correct only while each ESyntaxError
        /// member has the same integer as its ExpressionCheckResult counterpart. Each Trace.Assert
        /// below checks one such pair every time this runs.
        /// </summary>
        protected static ExpressionCheckResult ConvertErrorType(ExpressionCheckerLib.ESyntaxError error)
        {
            // value must be the same between ExpressionCheckResultType and ESyntaxError
            System.Diagnostics.Trace.Assert((int)ExpressionCheckResult.Ok == (int)ExpressionCheckerLib.ESyntaxError.Ok);
            System.Diagnostics.Trace.Assert((int)ExpressionCheckResult.InvalidRegex == (int)ExpressionCheckerLib.ESyntaxError.InvalidRegex);
            System.Diagnostics.Trace.Assert((int)ExpressionCheckResult.InvalidCharacter == (int)ExpressionCheckerLib.ESyntaxError.InvalidCharacter);
            System.Diagnostics.Trace.Assert((int)ExpressionCheckResult.UnrecognisedEscapeSequence == (int)ExpressionCheckerLib.ESyntaxError.UnrecognisedEscapeSequence);
            System.Diagnostics.Trace.Assert((int)ExpressionCheckResult.UnmatchedQuote == (int)ExpressionCheckerLib.ESyntaxError.UnmatchedQuote);
            System.Diagnostics.Trace.Assert((int)ExpressionCheckResult.IncompleteSubexpression == (int)ExpressionCheckerLib.ESyntaxError.IncompleteSubexpression);
            System.Diagnostics.Trace.Assert((int)ExpressionCheckResult.IncompleteExpression == (int)ExpressionCheckerLib.ESyntaxError.IncompleteExpression);
            System.Diagnostics.Trace.Assert((int)ExpressionCheckResult.MisplacedOperator == (int)ExpressionCheckerLib.ESyntaxError.MisplacedOperator);
            System.Diagnostics.Trace.Assert((int)ExpressionCheckResult.BinaryOperatorExpected == (int)ExpressionCheckerLib.ESyntaxError.BinaryOperatorExpected);
            System.Diagnostics.Trace.Assert((int)ExpressionCheckResult.EmptyExpression == (int)ExpressionCheckerLib.ESyntaxError.EmptyExpression);
            System.Diagnostics.Trace.Assert((int)ExpressionCheckResult.UnmatchedLeftBracket == (int)ExpressionCheckerLib.ESyntaxError.UnmatchedLeftBracket);
            System.Diagnostics.Trace.Assert((int)ExpressionCheckResult.UnmatchedRightBracket == (int)ExpressionCheckerLib.ESyntaxError.UnmatchedRightBracket);
            System.Diagnostics.Trace.Assert((int)ExpressionCheckResult.EmptyBrackets == (int)ExpressionCheckerLib.ESyntaxError.EmptyBrackets);
            System.Diagnostics.Trace.Assert((int)ExpressionCheckResult.EmptyDoubleQuotes == (int)ExpressionCheckerLib.ESyntaxError.EmptyDoubleQuotes);

            // An ESyntaxError value with no counterpart still casts, yielding an
            // ExpressionCheckResult that holds the raw number.
            return (ExpressionCheckResult)error;
        }

        public abstract ExpressionCheckResult SetExpression(string expression, out int offset);

        public string Expression
        {
            get { return m_expression; }
        }

        public uint Count
        {
            get { return m_count; }
            set { m_count = value; }
        }

        public int Weight
        {
            get { return m_weight; }
            set { m_weight = value; }
        }

        #region ICloneable Members

        /// <summary>
        /// ExpressionCollection's copying constructor calls this to fill the new collection.
        /// </summary>
        public abstract object Clone();

        #endregion
    }
}
