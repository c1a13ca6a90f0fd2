/*
 * Unit tests for the date and type checks in GenralHelpers. They feed fixed date strings and the
 * `Day` offsets to each check and assert its answer or its exception.
 */
using System;
using WFCoreLib.HelpersandExtensions;
using Xunit;

namespace WFMobile.Tests
{
    public class GenralHelpersTests
    {
        /// <summary>
        /// Builds today's date plus `offset` days as yyyy/MM/dd. The min/max rules compare against
        /// the real clock, so their inputs must be relative to now too.
        /// </summary>
        private static string Day(int offset) => DateTime.Now.AddDays(offset).ToString("yyyy/MM/dd");

        [Fact]
        public void DoesDatesOverlapAnswersFalseForOverlapAndThrowsOnBadInput()
        {
            // True when the first range ends before the second begins.
            Assert.True(GenralHelpers.DoesDatesOverlap("2026/01/01", "2026/01/03", "2026/01/04", "2026/01/06"));
            // Ranges that touch on a shared end/start day count as overlapping and give false, as
            // does a range lying inside the other.
            Assert.False(GenralHelpers.DoesDatesOverlap("2026/01/01", "2026/01/04", "2026/01/04", "2026/01/06"));
            Assert.False(GenralHelpers.DoesDatesOverlap("2026/01/05", "2026/01/05", "2026/01/04", "2026/01/06"));

            // An empty start, a start after its end, and unparsable text all throw rather than
            // answering.
            Assert.Throws<Exception>(() => GenralHelpers.DoesDatesOverlap("", "2026/01/03", "2026/01/04", "2026/01/06"));
            Assert.Throws<Exception>(() => GenralHelpers.DoesDatesOverlap("2026/01/03", "2026/01/01", "2026/01/04", "2026/01/06"));
            Assert.Throws<Exception>(() => GenralHelpers.DoesDatesOverlap("soon", "2026/01/01", "2026/01/04", "2026/01/06"));
        }

        [Fact]
        public void ValidateFromDateB4EndDateIsStrictAndRejectsUnparsableDates()
        {
            Assert.True(GenralHelpers.ValidateFromDateB4EndDate("2026/01/01", "2026/01/02"));
            // Equal dates fail, so the start must be strictly before the end.
            Assert.False(GenralHelpers.ValidateFromDateB4EndDate("2026/01/02", "2026/01/02"));
            Assert.False(GenralHelpers.ValidateFromDateB4EndDate("2026/01/03", "2026/01/02"));
            Assert.False(GenralHelpers.ValidateFromDateB4EndDate("later", "2026/01/02"));
        }

        [Fact]
        public void MinAndMaxDateRulesReadTodayAndItsOffsets()
        {
            // An empty rule accepts anything, even text that is not a date.
            Assert.True(GenralHelpers.DoMinDateCalcValidation("", "not a date"));
            Assert.True(GenralHelpers.DoMinDateCalcValidation("[today]", Day(0)));
            Assert.True(GenralHelpers.DoMinDateCalcValidation("today", Day(1)));
            Assert.False(GenralHelpers.DoMinDateCalcValidation("today", Day(-1)));
            // With the rule today.AddDays(-7), today passes and ten days back fails. An unreadable
            // offset such as x fails outright.
            Assert.True(GenralHelpers.DoMinDateCalcValidation("today.AddDays(-7)", Day(0)));
            Assert.False(GenralHelpers.DoMinDateCalcValidation("today.AddDays(-7)", Day(-10)));
            Assert.False(GenralHelpers.DoMinDateCalcValidation("today.AddDays(x)", Day(0)));
            Assert.False(GenralHelpers.DoMinDateCalcValidation("2026/01/05", "2026/01/05"));
            Assert.False(GenralHelpers.DoMinDateCalcValidation("today", "not a date"));

            // The max rule today.AddDays(30) allows 10 days ahead and rejects 40. Plain today
            // allows yesterday but not tomorrow.
            Assert.True(GenralHelpers.DoMaxDateCalcValidation("today.AddDays(30)", Day(10)));
            Assert.False(GenralHelpers.DoMaxDateCalcValidation("today.AddDays(30)", Day(40)));
            Assert.True(GenralHelpers.DoMaxDateCalcValidation("today", Day(-1)));
            Assert.False(GenralHelpers.DoMaxDateCalcValidation("[today]", Day(1)));
            Assert.True(GenralHelpers.DoMaxDateCalcValidation("2026/01/05", "2026/01/04"));
        }

        [Fact]
        public void TypeChecksAcceptOnlyConvertibleText()
        {
            Assert.True(GenralHelpers.IsDouble("12.5"));
            Assert.False(GenralHelpers.IsDouble("12,5x"));
            Assert.True(GenralHelpers.IsInteger("42"));
            // 3000000000 is above 2,147,483,647, so it is rejected as an integer even though it is
            // whole.
            Assert.False(GenralHelpers.IsInteger("3000000000"));
            Assert.False(GenralHelpers.IsInteger("4.2"));
            Assert.True(GenralHelpers.IsDateTime("2026/12/14"));
            Assert.False(GenralHelpers.IsDateTime("the fourteenth"));
        }
    }
}
