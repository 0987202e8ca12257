using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

namespace Evtenia.Management.DataControl
{
    /// <summary>
    /// Expression class - exposes an abstract view of a on-wire expression block.  
    /// 
    /// Format when on-the-wire:
    /// [NearDistance | ExpressionType] [ExpressionToCheck]
    /// 
    /// NearDistance set only for a simple expression
    /// 
    /// ExpressionType can be
    ///   m_SIMPLEXP_PREFIX (for simple expression)
    ///   m_REGEXP_PREFIX (for regex expression)
    /// 
    /// ExpressionToCheck is Either:
    ///   i) a string containing at least one character,
    ///   ii) an RE  
    ///   iii) a quoted string containing at least one character inside a pair of double-quotes (")
    /// 
    /// A simple expression can have a trailing * (wildcard) which matches what proceeds.
    /// </summary>
    [ComVisible(true)]
    [Guid("C8B50124-46B5-499c-9329-39679971E925")]
    public interface IExpression : ICloneable
    {
        #region Properties

        /// <summary>
        /// Expression
        /// </summary>
        string Expression 
        {
            // Holds the text last accepted by SetExpression.
            get;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Sets the expression. When successfully set holds expression, expression type, 
        /// parsed expression, near distance for a simple expression.
        /// Needs to be called before we get an object contained in this class. 
        /// 
        /// If there was a syntax error when scanning or parsing expression, the value
        /// of the output argument offsetArg is the start point of the error.
        /// </summary>
        /// <param name="expressionArg">The string representation of the expression</param>
        /// <param name="offsetArg">The position where the error occured, -1 if none</param>
        /// <returns>Result of checking syntax of an expression</returns>
        [SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters")]
        ExpressionCheckResult SetExpression(string expressionArg, out int offsetArg);

        /// <summary>
        /// Count - how many times expression must occur to register as match.
        /// </summary>
        uint Count { get; set; }

        /// <summary>
        /// Expression weight in range: 1..100
        /// </summary>
        int Weight { get; set; }


        #endregion
    }
}
