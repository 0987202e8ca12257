// Stand-in for the native COM expression syntax checker (ExpressionCheckerLib), written for this project from the
// calls that Evtenia.Management.DataControl data control makes: Check(type, expression) gives the error kind and the offset where the error
// starts (-1 when there is none). Simple expressions are checked by the grammar of Evtenia.Management.DataControl's IExpression comments,
// regular expressions by compiling them.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace ExpressionCheckerLib
{
    /// <summary>The kind of expression to check.</summary>
    public enum EExpressionType
    {
        IS_SIMPLEXP,
        IS_REGEXP
    }

    /// <summary>
    /// Syntax errors; the same names and numbers as data control's COM enum ExpressionCheckResult, which the caller
    /// casts this to by number.
    /// </summary>
    public enum ESyntaxError
    {
        Ok = 0,
        InvalidRegex,
        InvalidCharacter,
        UnrecognisedEscapeSequence,
        UnmatchedQuote,
        IncompleteSubexpression,
        IncompleteExpression,
        MisplacedOperator,
        BinaryOperatorExpected,
        EmptyExpression,
        UnmatchedLeftBracket,
        UnmatchedRightBracket,
        EmptyBrackets,
        EmptyDoubleQuotes
    }

    /// <summary>The outcome of one check.</summary>
    public interface ISyntaxCheckResult
    {
        ESyntaxError ErrorType { get; }

        /// <summary>Where the error starts, -1 if none.</summary>
        int ErrorOffset { get; }
    }

    /// <summary>Checks the syntax of an expression.</summary>
    public interface ISyntaxChecker
    {
        ISyntaxCheckResult Check(EExpressionType type, string expression);
    }

    /// <summary>The checker; stateless, so one instance may be shared.</summary>
    public class SyntaxCheckerClass : ISyntaxChecker
    {
        private sealed class Result : ISyntaxCheckResult
        {
            public Result(ESyntaxError errorType, int errorOffset)
            {
                ErrorType = errorType;
                ErrorOffset = errorOffset;
            }

            public ESyntaxError ErrorType { get; private set; }
            public int ErrorOffset { get; private set; }
        }

        private static readonly Result s_ok = new Result(ESyntaxError.Ok, -1);

        public ISyntaxCheckResult Check(EExpressionType type, string expression)
        {
            expression = expression ?? "";
            if ((type == EExpressionType.IS_REGEXP ? expression : expression.Trim()).Length == 0)
                return new Result(ESyntaxError.EmptyExpression, 0);
            return type == EExpressionType.IS_REGEXP ? CheckRegex(expression) : CheckSimple(expression);
        }

        /// <summary>
        /// A regular expression is valid when it compiles; the error starts after the longest beginning of it that
        /// compiles.
        /// </summary>
        private static Result CheckRegex(string expression)
        {
            if (Compiles(expression))
                return s_ok;
            int valid = expression.Length - 1;
            while (valid > 0 && !Compiles(expression.Substring(0, valid)))
                valid--;
            return new Result(ESyntaxError.InvalidRegex, valid);
        }

        private static bool Compiles(string pattern)
        {
            try
            {
                new Regex(pattern);
                return true;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        /// <summary>
        /// A simple expression: terms (text with an optional trailing *, where only * may be escaped), quoted phrases
        /// ("..." with an optional trailing *) and {regular expression} sub-expressions, joined by &amp; and |, each
        /// optionally negated by !, grouped by brackets that balance and are not empty.
        /// </summary>
        private static Result CheckSimple(string s)
        {
            Stack<int> brackets = new Stack<int>();
            bool operandExpected = true;
            bool negated = false;
            int operatorAt = -1;

            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (char.IsWhiteSpace(c))
                    continue;

                if (c == '&' || c == '|')
                {
                    if (operandExpected)
                        return new Result(ESyntaxError.MisplacedOperator, i);
                    operandExpected = true;
                    operatorAt = i;
                    continue;
                }
                if (c == ')')
                {
                    if (brackets.Count == 0)
                        return new Result(ESyntaxError.UnmatchedRightBracket, i);
                    int open = brackets.Pop();
                    if (operandExpected)
                        return operatorAt > open || negated
                            ? new Result(ESyntaxError.IncompleteExpression, i)
                            : new Result(ESyntaxError.EmptyBrackets, open);
                    continue;
                }

                // Everything else starts an operand.
                if (!operandExpected)
                    return new Result(ESyntaxError.BinaryOperatorExpected, i);
                if (c == '!')
                {
                    if (negated)
                        return new Result(ESyntaxError.MisplacedOperator, i);
                    negated = true;
                    continue;
                }
                negated = false;
                if (c == '(')
                {
                    brackets.Push(i);
                    continue;
                }

                operandExpected = false;
                if (c == '"')
                {
                    int close = s.IndexOf('"', i + 1);
                    if (close < 0)
                        return new Result(ESyntaxError.UnmatchedQuote, i);
                    if (close == i + 1)
                        return new Result(ESyntaxError.EmptyDoubleQuotes, i);
                    i = close;
                    if (i + 1 < s.Length && s[i + 1] == '*')
                        i++;
                }
                else if (c == '{')
                {
                    int close = s.IndexOf('}', i + 1);
                    if (close <= i + 1)
                        return new Result(ESyntaxError.IncompleteSubexpression, i);
                    if (!Compiles(s.Substring(i + 1, close - i - 1)))
                        return new Result(ESyntaxError.InvalidRegex, i);
                    i = close;
                }
                else
                {
                    int end = i;
                    while (end < s.Length && !char.IsWhiteSpace(s[end]) && "&|!()\"{}".IndexOf(s[end]) < 0)
                    {
                        if (s[end] == '\\')
                        {
                            if (end + 1 >= s.Length || s[end + 1] != '*')
                                return new Result(ESyntaxError.UnrecognisedEscapeSequence, end);
                            end++;
                        }
                        else if (s[end] == '*' && (end == i || IsTermChar(s, end + 1)))
                        {
                            return new Result(ESyntaxError.InvalidCharacter, end);
                        }
                        end++;
                    }
                    if (end == i)
                        return new Result(ESyntaxError.InvalidCharacter, i);
                    i = end - 1;
                }
            }

            if (operandExpected && (brackets.Count == 0 || operatorAt > brackets.Peek() || negated))
                return new Result(ESyntaxError.IncompleteExpression, s.Length);
            if (brackets.Count > 0)
                return new Result(ESyntaxError.UnmatchedLeftBracket, brackets.Peek());
            return s_ok;
        }

        private static bool IsTermChar(string s, int i)
        {
            return i < s.Length && !char.IsWhiteSpace(s[i]) && "&|!()\"{}".IndexOf(s[i]) < 0;
        }
    }
}
