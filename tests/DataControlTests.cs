/*
 * Checks, for a simple expression and a regex expression from the data control service, the result
 * and offset that SetExpression reports, and that the text is kept even when the check fails.
 */
using Evtenia.Management.DataControl;
using Xunit;

namespace Evtenia.Tests
{
    /// <summary>
    /// Data control (Evtenia.Management.DataControl): expressions of a custom content condition checked as they are set.
    /// </summary>
    public class DataControlTests : IClassFixture<ApplicationFixture>
    {
        private readonly ApplicationFixture fixture;

        public DataControlTests(ApplicationFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// Offsets are zero-based positions of the fault: 0 for the unmatched '(' at the start, 6
        /// for the ')' after "secret", 2 for the '[' in "ab[c", 0 for empty text and -1 when the
        /// expression is Ok.
        /// </summary>
        [Theory]
        [InlineData(false, "confidential & (\"top secret\" | secr*) & !public", ExpressionCheckResult.Ok, -1)]
        [InlineData(true, @"\d{3}-\d{4}", ExpressionCheckResult.Ok, -1)]
        [InlineData(false, "(secret & confidential", ExpressionCheckResult.UnmatchedLeftBracket, 0)]
        [InlineData(false, "secret) | public", ExpressionCheckResult.UnmatchedRightBracket, 6)]
        [InlineData(false, "", ExpressionCheckResult.EmptyExpression, 0)]
        [InlineData(true, "ab[c", ExpressionCheckResult.InvalidRegex, 2)]
        public void SetExpressionGivesTheCheckersResultAndKeepsTheText(bool regex, string text, ExpressionCheckResult expected, int expectedOffset)
        {
            var service = (IDataControlService)fixture.Application.Services.GetService("DataControlService");
            // The regex flag picks which kind of expression is created, so the same text rules are
            // checked against both.
            IExpression expression = regex ? service.ContentConditionService.CreateRegexExpression() : service.ContentConditionService.CreateSimpleExpression();

            int offset;
            Assert.Equal(expected, expression.SetExpression(text, out offset));
            Assert.Equal(expectedOffset, offset);
            // The text is kept even for failing input, the empty string included.
            Assert.Equal(text, expression.Expression);
        }
    }
}
