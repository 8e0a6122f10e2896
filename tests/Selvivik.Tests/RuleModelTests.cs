/*
 * Checks that a PDF rule built from a condition and a condition value marks one text as passed or
 * failed, with each data row run through a fresh rule.
 */
using Selvivik.ArchitectedInterfaces;
using Selvivik.CommonControls.Model.Functional;
using Xunit;

namespace Selvivik.Tests
{
    public class RuleModelTests
    {
        private static RunStatus Evaluate(RuleCondition condition, string value, string text)
        {
            var rule = new PdfRuleModel { Condition = condition, ConditionValue = value };
            // The run status is only read after Evaluate has set it.
            rule.Evaluate(text);
            return rule.RunStatus;
        }

        /// <summary>
        /// The rows expect "12-34" to equal "12 34", Contains to match case, IsNumeric to reject
        /// "3.5" but accept " 42 ", and the date 30 February to fail.
        /// </summary>
        [Theory]
        [InlineData(RuleCondition.Equal, "12-34", "12 34", RunStatus.Passed)]
        [InlineData(RuleCondition.Equal, "1234", "1235", RunStatus.Failed)]
        [InlineData(RuleCondition.NotEqual, "12-34", "12 34", RunStatus.Failed)]
        [InlineData(RuleCondition.StartsWith, "Total", "Total sales", RunStatus.Passed)]
        [InlineData(RuleCondition.Contains, "Sales", "total sales", RunStatus.Failed)]
        [InlineData(RuleCondition.IsNumeric, "", "3.5", RunStatus.Failed)]
        [InlineData(RuleCondition.IsNumeric, "", " 42 ", RunStatus.Passed)]
        [InlineData(RuleCondition.Regex, "^\\d{4}$", "2024", RunStatus.Passed)]
        [InlineData(RuleCondition.Date, "yyyy-MM-dd", "2024-02-30", RunStatus.Failed)]
        [InlineData(RuleCondition.None, "x", "y", RunStatus.Passed)]
        public void PdfRuleMarksTheTextPassedOrFailed(RuleCondition condition, string value, string text, RunStatus expected)
        {
            Assert.Equal(expected, Evaluate(condition, value, text));
        }
    }
}
