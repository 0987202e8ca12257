using System;
using System.Runtime.InteropServices;

namespace Evtenia.Management.DataControl
{
    /// <summary>
    /// Sets the type of action which can be applied to match
    /// </summary>
    [Guid("B1A7AC19-09EE-4ca1-BEB1-CC2928DD12B3")]
    [ComVisible(true)]
    public enum ActionType
    {
        /// <summary>
        /// Hard block; OverridableBlock and AlertOnly are the weaker actions.
        /// </summary>
        Block,
        OverridableBlock,
        AlertOnly
    }

    /// <summary>
    /// Expression syntax check result code
    /// </summary>
    [ComVisible(true)]
    public enum ExpressionCheckResult
    {
        /// <summary>Expression Syntax OK</summary>
        Ok = 0,
        /// <summary>Invalid RegEx in SimpleExp' containing brackets</summary>
        InvalidRegex,
        /// <summary>Invalid character found (such as '&amp;' or '|')</summary>
        InvalidCharacter,
        /// <summary>Unrecognized escape sequence (only wildcard * can be escaped)</summary>
        UnrecognisedEscapeSequence,
        /// <summary>Unmatched quotation marks ("</summary>
        UnmatchedQuote,
        /// <summary>Incomplete subexpression ({})</summary>
        IncompleteSubexpression,
        /// <summary>Incomplete expression</summary>
        IncompleteExpression,
        /// <summary>Misplaced operator (such as | before &amp;)</summary>
        MisplacedOperator,
        /// <summary>Operator &amp; or | expected</summary>
        BinaryOperatorExpected,
        /// <summary>No content</summary>
        EmptyExpression,
        /// <summary>Unmatched left bracket</summary>
        UnmatchedLeftBracket,
        /// <summary>Unmatched right bracket</summary>
        UnmatchedRightBracket,
        /// <summary>Content conditions inside bracket must be defined.</summary>
        EmptyBrackets,
        /// <summary>Empty quoted expression</summary>
        EmptyDoubleQuotes
    }
}
